// Stand-in for Unity's legacy Animation and AnimationState: plays the clips its JSON lists ("clips":[{"name":"Open","length":1}],
// inline or asset paths; "clip" is the default one) for their length, sends their events, loops, clamps or stops by wrap mode.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		private readonly AnimationClip m_Clip;
		private readonly string m_Name;
		internal bool Fresh;

		internal AnimationState(AnimationClip i_Clip, string i_Name)
		{
			m_Clip = i_Clip;
			m_Name = i_Name;
			speed = 1f;
			weight = 1f;
			wrapMode = i_Clip.wrapMode;
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
		}

		public string name
		{
			get { return m_Name; }
		}

		public float length
		{
			get { return m_Clip.length; }
		}

		public float time { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public List<AnimationClip> clips = new List<AnimationClip>();

		[SerializeField]
		private AnimationClip m_Clip;
		[SerializeField]
		private bool m_PlayAutomatically = true;
		[SerializeField]
		private WrapMode m_WrapMode;

		private List<AnimationState> m_States;
		private readonly List<string> m_Queue = new List<string>();

		public AnimationClip clip
		{
			get
			{
				Build();
				if (m_Clip != null)
				{
					AnimationState state = this[m_Clip.name];
					return state != null ? state.clip : m_Clip;
				}
				return m_States.Count > 0 ? m_States[0].clip : null;
			}
			set
			{
				m_Clip = value;
				m_States = null;
			}
		}

		public bool playAutomatically
		{
			get { return m_PlayAutomatically; }
			set { m_PlayAutomatically = value; }
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		public bool isPlaying
		{
			get
			{
				Build();
				return m_States.Exists(i_State => i_State.enabled);
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				Build();
				return m_States.Find(i_State => i_State.name == name);
			}
		}

		public IEnumerator GetEnumerator()
		{
			Build();
			return m_States.ToArray().GetEnumerator();
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public bool Play()
		{
			AnimationClip defaultClip = clip;
			return defaultClip != null && Play(defaultClip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found! (" + name + ")");
				return false;
			}
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			foreach (AnimationState other in m_States)
			{
				if (other != state && other.enabled)
				{
					other.enabled = false;
					other.time = 0f;
				}
			}
			if (!state.enabled)
			{
				state.enabled = true;
				state.time = state.speed < 0f ? state.length : 0f;
				state.Fresh = true;
			}
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			// The fadeLength argument is ignored: the clip starts at once and the others stop,
			// while Unity blends their weights over fadeLength seconds.
			Play(animation);
		}

		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return null;
			}
			if (isPlaying)
			{
				// This queues the name and returns the listed state itself, while Unity makes a
				// new copy of the state for each queued play and returns that copy.
				m_Queue.Add(animation);
			}
			else
			{
				Play(animation);
			}
			return state;
		}

		public void Stop()
		{
			Build();
			m_Queue.Clear();
			foreach (AnimationState state in m_States)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		private void Build()
		{
			if (m_States != null)
			{
				return;
			}
			m_States = new List<AnimationState>();
			foreach (AnimationClip listed in clips ?? new List<AnimationClip>())
			{
				if (listed != null)
				{
					m_States.Add(new AnimationState(listed, listed.name));
				}
			}
			if (m_Clip != null && !m_States.Exists(i_State => i_State.name == m_Clip.name))
			{
				m_States.Insert(0, new AnimationState(m_Clip, m_Clip.name));
			}
		}

		private void OnEnable()
		{
			AnimationClip defaultClip = clip;
			if (m_PlayAutomatically && defaultClip != null)
			{
				AnimationState state = this[defaultClip.name];
				if (state != null && !state.enabled)
				{
					foreach (AnimationState other in m_States)
					{
						other.enabled = false;
					}
					state.enabled = true;
					state.Fresh = true;
				}
			}
		}

		private void OnDisable()
		{
			Stop();
		}

		// After the scripts' Update, as Unity.
		private void LateUpdate()
		{
			Build();
			bool wasPlaying = false;
			foreach (AnimationState state in m_States.ToArray())
			{
				if (!state.enabled)
				{
					continue;
				}
				wasPlaying = true;
				float length = state.length > 0f ? state.length : 1f;
				float from = state.time;
				float to = from + Time.deltaTime * state.speed;
				WrapMode mode = state.wrapMode != WrapMode.Default ? state.wrapMode : m_WrapMode;
				// PingPong is treated as Loop, wrapping time back to the start each cycle, while
				// Unity's PingPong plays alternate cycles backwards.
				bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
				bool fresh = state.Fresh;
				state.Fresh = false;
				state.time = to;
				foreach (AnimationEvent animationEvent in state.clip.events)
				{
					if (Animator.Passes(animationEvent.time / length, from / length, to / length, fresh, loop))
					{
						AnimationEvents.Send(gameObject, animationEvent.functionName, animationEvent.stringParameter, animationEvent.floatParameter, animationEvent.intParameter, animationEvent.objectReferenceParameter);
						if (this == null)
						{
							return;
						}
					}
				}
				if (loop)
				{
					state.time = to % length;
				}
				else if (to >= length)
				{
					if (mode == WrapMode.ClampForever)
					{
						state.time = length;
					}
					else
					{
						state.enabled = false;
						state.time = 0f;
					}
				}
			}
			if (wasPlaying && !isPlaying && m_Queue.Count > 0)
			{
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				Play(next);
			}
		}
	}
}
