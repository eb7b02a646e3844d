// Stand-in for Unity's small shared types: SendMessageOptions, HideFlags, Space, UnityException.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInInspector = 2,
		/// <summary>
		/// Unity also names HideInHierarchy (1) and other flags; 61 is their union.
		/// </summary>
		HideAndDontSave = 61,
	}

	public enum Space
	{
		World = 0,
		Self = 1,
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}
}
