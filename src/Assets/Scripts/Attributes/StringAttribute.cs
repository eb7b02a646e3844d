/*
 * Declares two Unity PropertyAttribute subclasses: one keeps the string given to its constructor
 * in a public field, the other carries no data.
 */
namespace TorlaVan
{
	using UnityEngine;
	using System;

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class StringAttribute : PropertyAttribute 
	{
		public string m_StringValue;
		public StringAttribute(string ao_StartingValue)
		{
            m_StringValue = ao_StartingValue;
		}
	}

	/// <summary>
	/// Unlike StringAttribute, this has no AttributeUsage, so the C# default targets apply.
	/// </summary>
	public sealed class RemoteAttribute : PropertyAttribute
	{
		public RemoteAttribute()
		{
		}
	}
}
