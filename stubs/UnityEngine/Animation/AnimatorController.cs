// Stand-in for Unity's animator controller asset (RuntimeAnimatorController) and parameter types: the small state machine
// an Animator runs, given inline in the prefab ("runtimeAnimatorController": {...}) or as a Resources path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum AnimatorConditionMode
	{
		If,
		IfNot,
		Greater,
		Less,
		Equals,
		NotEqual
	}

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
	}

	// The JSON form, inline in the Animator's "runtimeAnimatorController" or a Resources asset of its own:
	// {"parameters":[{"name","type","defaultFloat","defaultInt","defaultBool"}], "defaultState":"Idle",
	//  "states":[{"name","tag","length","loop","speed","clip","behaviours","events","transitions"}], "anyStateTransitions":[...]}.
	// A state's behaviours are {"type":"AnimStateSpeed", "m_MinSpeed":0.9, ...}; its events are AnimationEvents whose time is normalised.
	public class RuntimeAnimatorController : Object
	{
		public List<AnimatorParameterDescription> parameters = new List<AnimatorParameterDescription>();
		public List<AnimatorStateDescription> states = new List<AnimatorStateDescription>();
		public List<AnimatorTransitionDescription> anyStateTransitions = new List<AnimatorTransitionDescription>();
		public string defaultState;

		private AnimationClip[] m_Clips;

		public AnimationClip[] animationClips
		{
			get
			{
				if (m_Clips == null)
				{
					List<AnimationClip> clips = new List<AnimationClip>();
					foreach (AnimatorStateDescription state in states ?? new List<AnimatorStateDescription>())
					{
						string clipName = state.clip ?? state.name;
						if (!string.IsNullOrEmpty(clipName))
						{
							AnimationClip clip = new AnimationClip();
							clip.name = clipName;
							clip.length = state.length;
							clip.wrapMode = state.loop ? WrapMode.Loop : WrapMode.Once;
							clips.Add(clip);
						}
					}
					m_Clips = clips.ToArray();
				}
				return m_Clips;
			}
		}
	}

	[Serializable]
	public class AnimatorParameterDescription
	{
		public string name;
		public AnimatorControllerParameterType type = AnimatorControllerParameterType.Trigger;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
	}

	[Serializable]
	public class AnimatorStateDescription
	{
		public string name;
		public string tag;
		public float length = 1f;
		public bool loop;
		public float speed = 1f;
		public string clip;
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		public List<AnimationEvent> events = new List<AnimationEvent>();
		public List<AnimatorTransitionDescription> transitions = new List<AnimatorTransitionDescription>();
	}

	// A transition fires when all its conditions hold: "trigger" (consumed), "bool" equal to "value", each of "conditions",
	// and, if "exitTime" > 0, once the state's normalised time has reached it. "duration" is in seconds (0: at once).
	[Serializable]
	public class AnimatorTransitionDescription
	{
		public string to;
		public string trigger;
		public string @bool;
		public bool value = true;
		public List<AnimatorConditionDescription> conditions = new List<AnimatorConditionDescription>();
		public float exitTime;
		public float duration;
		public float offset;
		public bool canTransitionToSelf = true;
	}

	[Serializable]
	public class AnimatorConditionDescription
	{
		public string parameter;
		public AnimatorConditionMode mode = AnimatorConditionMode.If;
		public float threshold;
	}
}
