// Stand-in for Unity's AnimationClip, AnimationEvent and WrapMode: a clip is a name, a length and its events (no curves);
// its JSON (inline or an asset): {"name":"Open","length":1,"wrapMode":"Loop","events":[{"time":0.5,"functionName":"Opened"}]}.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		[SerializeField]
		private float m_Length = 1f;
		[SerializeField]
		private WrapMode m_WrapMode;
		private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		// Settable here (read-only in Unity) so a clip's JSON or the "clips" of an Animation can give its length.
		public float length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set
			{
				m_Events.Clear();
				if (value != null)
				{
					m_Events.AddRange(value);
				}
			}
		}
	}
}
