// Stand-in for Unity's Animator: keeps its parameters and runs the small controller its prefab gives (one layer, see
// RuntimeAnimatorController): states with a length, transitions on triggers, bools, numbers or exit time, animation events
// (sent at their normalised time) and StateMachineBehaviours (enter, update, exit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private const string k_LayerName = "Base Layer";

		private class Parameter
		{
			public string Name;
			public AnimatorControllerParameterType Type;
			public float Float;
			public int Int;
			public bool Bool;
		}

		private class State
		{
			public AnimatorStateDescription Description;
			public int FullPathHash;
			public int ShortNameHash;
			public int TagHash;
			public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();

			public float Length
			{
				get { return Description.length > 0f ? Description.length : 1f; }
			}
		}

		[SerializeField]
		private RuntimeAnimatorController m_Controller;
		[SerializeField]
		private float m_Speed = 1f;
		[SerializeField]
		private bool m_KeepAnimatorControllerStateOnDisable;

		private RuntimeAnimatorController m_Built;
		private bool m_IsBuilt;
		private readonly Dictionary<int, Parameter> m_Parameters = new Dictionary<int, Parameter>();
		private readonly List<State> m_States = new List<State>();
		private State m_Current;
		private float m_CurrentTime;
		private bool m_CurrentFresh;
		private bool m_EnterPending;
		private State m_Next;
		private float m_NextTime;
		private bool m_NextFresh;
		private float m_TransitionElapsed;
		private float m_TransitionDuration;
		private State m_PlayState;
		private float m_PlayTime;
		private bool m_PlayFixedTime;
		private float m_PlayDuration;
		private bool m_HasPlay;

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				Build();
			}
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				Build();
				List<AnimatorControllerParameter> result = new List<AnimatorControllerParameter>();
				foreach (Parameter parameter in m_Parameters.Values)
				{
					// This reports current values in the default fields and includes parameters
					// made by setters, while Unity lists only the controller's declared parameters
					// with their declared defaults.
					AnimatorControllerParameter copy = new AnimatorControllerParameter();
					copy.name = parameter.Name;
					copy.type = parameter.Type;
					copy.defaultFloat = parameter.Float;
					copy.defaultInt = parameter.Int;
					copy.defaultBool = parameter.Bool;
					result.Add(copy);
				}
				return result.ToArray();
			}
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (char c in name ?? "")
			{
				crc ^= (byte)c;
				for (int i = 0; i < 8; i++)
				{
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return (int)~crc;
		}

		// ---------------------------------------------------------------- parameters

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
			NameParameter(name);
		}

		public void SetTrigger(int id)
		{
			Param(id, AnimatorControllerParameterType.Trigger).Bool = true;
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			Param(id, AnimatorControllerParameterType.Trigger).Bool = false;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
			NameParameter(name);
		}

		public void SetBool(int id, bool value)
		{
			Param(id, AnimatorControllerParameterType.Bool).Bool = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			return Param(id, AnimatorControllerParameterType.Bool).Bool;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
			NameParameter(name);
		}

		public void SetFloat(int id, float value)
		{
			Param(id, AnimatorControllerParameterType.Float).Float = value;
		}

		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			SetFloat(StringToHash(name), value, dampTime, deltaTime);
			NameParameter(name);
		}

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			Parameter parameter = Param(id, AnimatorControllerParameterType.Float);
			if (dampTime <= 0f)
			{
				parameter.Float = value;
				return;
			}
			float blend = 1f - (float)Math.Exp(-deltaTime / dampTime);
			parameter.Float += (value - parameter.Float) * blend;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			return Param(id, AnimatorControllerParameterType.Float).Float;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
			NameParameter(name);
		}

		public void SetInteger(int id, int value)
		{
			Param(id, AnimatorControllerParameterType.Int).Int = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			return Param(id, AnimatorControllerParameterType.Int).Int;
		}

		/// <summary>
		/// An unknown hash here creates a new parameter of the asked type, named by its hash until
		/// a string setter renames it, while Unity warns that the parameter does not exist and
		/// changes nothing.
		/// </summary>
		private Parameter Param(int i_Hash, AnimatorControllerParameterType i_Type)
		{
			Build();
			if (!m_Parameters.TryGetValue(i_Hash, out Parameter parameter))
			{
				parameter = new Parameter();
				parameter.Name = i_Hash.ToString();
				parameter.Type = i_Type;
				m_Parameters[i_Hash] = parameter;
			}
			return parameter;
		}

		private void NameParameter(string i_Name)
		{
			if (m_Parameters.TryGetValue(StringToHash(i_Name), out Parameter parameter))
			{
				parameter.Name = i_Name;
			}
		}

		private Parameter FindParameter(string i_Name)
		{
			if (string.IsNullOrEmpty(i_Name))
			{
				return null;
			}
			m_Parameters.TryGetValue(StringToHash(i_Name), out Parameter parameter);
			return parameter;
		}

		// ---------------------------------------------------------------- states

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Build();
			return layerIndex == 0 ? Info(m_Current, m_CurrentTime) : default(AnimatorStateInfo);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Build();
			return layerIndex == 0 ? Info(m_Next, m_NextTime) : default(AnimatorStateInfo);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			RequestPlay(stateNameHash, normalizedTime, false, 0f);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Build();
			float length = m_Current != null ? m_Current.Length : 0f;
			RequestPlay(stateHashName, normalizedTimeOffset, false, normalizedTransitionDuration * length);
		}

		private void RequestPlay(int i_Hash, float i_Time, bool i_FixedTime, float i_Duration)
		{
			Build();
			State state = FindState(i_Hash);
			if (state == null)
			{
				Debug.LogWarning("Animator.Play: state " + i_Hash + " could not be found (" + name + ")");
				return;
			}
			m_PlayState = state;
			m_PlayTime = i_Time;
			m_PlayFixedTime = i_FixedTime;
			m_PlayDuration = i_Duration;
			m_HasPlay = true;
		}

		private State FindState(int i_Hash)
		{
			foreach (State state in m_States)
			{
				if (state.FullPathHash == i_Hash || state.ShortNameHash == i_Hash)
				{
					return state;
				}
			}
			return null;
		}

		private State FindState(string i_Name)
		{
			return string.IsNullOrEmpty(i_Name) ? null : FindState(StringToHash(i_Name));
		}

		private AnimatorStateInfo Info(State i_State, float i_Time)
		{
			if (i_State == null)
			{
				return default(AnimatorStateInfo);
			}
			float stateSpeed = i_State.Description.speed;
			float length = stateSpeed != 0f ? i_State.Length / Math.Abs(stateSpeed) : i_State.Length;
			return new AnimatorStateInfo(i_State.FullPathHash, i_State.ShortNameHash, i_State.TagHash, i_Time, length, stateSpeed, 1f, i_State.Description.loop);
		}

		// ---------------------------------------------------------------- building from the description

		private void Build()
		{
			if (m_IsBuilt && m_Built == m_Controller)
			{
				return;
			}
			m_IsBuilt = true;
			m_Built = m_Controller;
			m_States.Clear();
			m_Parameters.Clear();
			m_Current = null;
			m_Next = null;
			m_HasPlay = false;
			if (m_Controller == null)
			{
				return;
			}
			ResetParameters();
			foreach (AnimatorStateDescription description in m_Controller.states ?? new List<AnimatorStateDescription>())
			{
				State state = new State();
				state.Description = description;
				state.FullPathHash = StringToHash(k_LayerName + "." + description.name);
				state.ShortNameHash = StringToHash(description.name);
				state.TagHash = StringToHash(description.tag ?? "");
				foreach (StateMachineBehaviour behaviour in description.behaviours ?? new List<StateMachineBehaviour>())
				{
					if (behaviour != null)
					{
						// Each Animator has its own instances of its states' behaviours, as in Unity.
						StateMachineBehaviour instance = (StateMachineBehaviour)ScriptableObject.CreateInstance(behaviour.GetType());
						SerializedFields.Copy(behaviour, instance, i_Reference => i_Reference);
						state.Behaviours.Add(instance);
					}
				}
				m_States.Add(state);
			}
			EnterDefaultState();
		}

		private void ResetParameters()
		{
			m_Parameters.Clear();
			if (m_Controller == null || m_Controller.parameters == null)
			{
				return;
			}
			foreach (AnimatorParameterDescription description in m_Controller.parameters)
			{
				Parameter parameter = new Parameter();
				parameter.Name = description.name;
				parameter.Type = description.type;
				parameter.Float = description.defaultFloat;
				parameter.Int = description.defaultInt;
				parameter.Bool = description.type != AnimatorControllerParameterType.Trigger && description.defaultBool;
				m_Parameters[StringToHash(description.name)] = parameter;
			}
		}

		private void EnterDefaultState()
		{
			m_Current = FindState(m_Controller != null ? m_Controller.defaultState : null);
			if (m_Current == null && m_States.Count > 0)
			{
				m_Current = m_States[0];
			}
			m_CurrentTime = 0f;
			m_CurrentFresh = true;
			m_EnterPending = m_Current != null;
			m_Next = null;
			m_HasPlay = false;
		}

		private void OnDisable()
		{
			if (!m_KeepAnimatorControllerStateOnDisable && m_Built != null)
			{
				ResetParameters();
				EnterDefaultState();
			}
		}

		// ---------------------------------------------------------------- the update (after the scripts' Update, as Unity)

		private void LateUpdate()
		{
			Build();
			if (m_Current == null)
			{
				return;
			}
			if (m_HasPlay)
			{
				ApplyPlay();
			}
			if (m_EnterPending)
			{
				m_EnterPending = false;
				CallEnter(m_Current, m_CurrentTime);
			}
			float deltaTime = Time.deltaTime * m_Speed;

			float previous = m_CurrentTime;
			Advance(m_Current, ref m_CurrentTime, ref m_CurrentFresh, deltaTime);
			if (m_Next != null)
			{
				Advance(m_Next, ref m_NextTime, ref m_NextFresh, deltaTime);
				m_TransitionElapsed += Math.Abs(deltaTime);
				if (m_TransitionElapsed >= m_TransitionDuration)
				{
					FinishTransition();
				}
			}
			else
			{
				TakeTransition(previous);
			}

			if (m_Current != null)
			{
				CallUpdate(m_Current, m_CurrentTime);
			}
			if (m_Next != null)
			{
				CallUpdate(m_Next, m_NextTime);
			}
		}

		private void ApplyPlay()
		{
			m_HasPlay = false;
			State target = m_PlayState;
			float time = m_PlayTime;
			if (m_PlayFixedTime)
			{
				time = time / target.Length;
			}
			if (float.IsNegativeInfinity(time))
			{
				time = target == m_Current ? m_CurrentTime : 0f;
			}
			if (m_Next != null)
			{
				FinishTransition();
			}
			StartTransition(target, time, m_PlayDuration);
		}

		private void TakeTransition(float i_Previous)
		{
			AnimatorTransitionDescription chosen = null;
			if (m_Built.anyStateTransitions != null)
			{
				foreach (AnimatorTransitionDescription transition in m_Built.anyStateTransitions)
				{
					State target = FindState(transition.to);
					if (target != null && (transition.canTransitionToSelf || target != m_Current) && Holds(transition, i_Previous))
					{
						chosen = transition;
						break;
					}
				}
			}
			if (chosen == null && m_Current.Description.transitions != null)
			{
				foreach (AnimatorTransitionDescription transition in m_Current.Description.transitions)
				{
					if (FindState(transition.to) != null && Holds(transition, i_Previous))
					{
						chosen = transition;
						break;
					}
				}
			}
			if (chosen == null)
			{
				return;
			}
			ConsumeTriggers(chosen);
			StartTransition(FindState(chosen.to), chosen.offset, chosen.duration);
		}

		private bool Holds(AnimatorTransitionDescription i_Transition, float i_Previous)
		{
			bool conditioned = false;
			if (!string.IsNullOrEmpty(i_Transition.trigger))
			{
				conditioned = true;
				Parameter trigger = FindParameter(i_Transition.trigger);
				if (trigger == null || !trigger.Bool)
				{
					return false;
				}
			}
			if (!string.IsNullOrEmpty(i_Transition.@bool))
			{
				conditioned = true;
				Parameter flag = FindParameter(i_Transition.@bool);
				if ((flag != null && flag.Bool) != i_Transition.value)
				{
					return false;
				}
			}
			if (i_Transition.conditions != null)
			{
				foreach (AnimatorConditionDescription condition in i_Transition.conditions)
				{
					conditioned = true;
					if (!Holds(condition))
					{
						return false;
					}
				}
			}
			if (i_Transition.exitTime > 0f)
			{
				return ExitTimeReached(i_Transition.exitTime, i_Previous, conditioned);
			}
			return conditioned;
		}

		private bool Holds(AnimatorConditionDescription i_Condition)
		{
			Parameter parameter = FindParameter(i_Condition.parameter);
			float number = 0f;
			bool flag = false;
			if (parameter != null)
			{
				flag = parameter.Bool;
				number = parameter.Type == AnimatorControllerParameterType.Int ? parameter.Int : parameter.Float;
			}
			switch (i_Condition.mode)
			{
				case AnimatorConditionMode.If:
					return flag;
				case AnimatorConditionMode.IfNot:
					return !flag;
				case AnimatorConditionMode.Greater:
					return number > i_Condition.threshold;
				case AnimatorConditionMode.Less:
					return number < i_Condition.threshold;
				case AnimatorConditionMode.Equals:
					return number == i_Condition.threshold;
				default:
					return number != i_Condition.threshold;
			}
		}

		private bool ExitTimeReached(float i_ExitTime, float i_Previous, bool i_Conditioned)
		{
			float current = m_CurrentTime;
			if (i_ExitTime >= 1f || !m_Current.Description.loop)
			{
				return current >= i_ExitTime;
			}
			float cycle = (float)Math.Floor(current);
			bool crossed = i_Previous < cycle + i_ExitTime && current >= cycle + i_ExitTime;
			return crossed || (i_Conditioned && current - cycle >= i_ExitTime);
		}

		private void ConsumeTriggers(AnimatorTransitionDescription i_Transition)
		{
			Parameter trigger = FindParameter(i_Transition.trigger);
			if (trigger != null && trigger.Type == AnimatorControllerParameterType.Trigger)
			{
				trigger.Bool = false;
			}
			if (i_Transition.conditions != null)
			{
				foreach (AnimatorConditionDescription condition in i_Transition.conditions)
				{
					Parameter parameter = FindParameter(condition.parameter);
					if (parameter != null && parameter.Type == AnimatorControllerParameterType.Trigger)
					{
						parameter.Bool = false;
					}
				}
			}
		}

		private void StartTransition(State i_Target, float i_Time, float i_Duration)
		{
			if (i_Duration <= 0f)
			{
				State previous = m_Current;
				float previousTime = m_CurrentTime;
				m_Current = i_Target;
				m_CurrentTime = i_Time;
				m_CurrentFresh = true;
				CallExit(previous, previousTime);
				CallEnter(m_Current, m_CurrentTime);
				return;
			}
			m_Next = i_Target;
			m_NextTime = i_Time;
			m_NextFresh = true;
			m_TransitionElapsed = 0f;
			m_TransitionDuration = i_Duration;
			CallEnter(m_Next, m_NextTime);
		}

		private void FinishTransition()
		{
			State previous = m_Current;
			float previousTime = m_CurrentTime;
			m_Current = m_Next;
			m_CurrentTime = m_NextTime;
			m_CurrentFresh = m_NextFresh;
			m_Next = null;
			CallExit(previous, previousTime);
		}

		// Moves a state's normalised time on and sends the animation events it passes (those at the start too on a fresh state).
		private void Advance(State i_State, ref float r_Time, ref bool r_Fresh, float i_DeltaTime)
		{
			float from = r_Time;
			float to = from + i_DeltaTime * i_State.Description.speed / i_State.Length;
			bool fresh = r_Fresh;
			r_Time = to;
			r_Fresh = false;
			if (i_State.Description.events == null || i_State.Description.events.Count == 0 || (to <= from && !fresh))
			{
				return;
			}
			foreach (AnimationEvent animationEvent in i_State.Description.events.ToArray())
			{
				if (Passes(animationEvent.time, from, to, fresh, i_State.Description.loop))
				{
					AnimationEvents.Send(gameObject, animationEvent.functionName, animationEvent.stringParameter, animationEvent.floatParameter, animationEvent.intParameter, animationEvent.objectReferenceParameter);
					if (this == null)
					{
						return;
					}
				}
			}
		}

		internal static bool Passes(float i_At, float i_From, float i_To, bool i_IncludeFrom, bool i_Loop)
		{
			if (!i_Loop)
			{
				return (i_From < i_At || (i_IncludeFrom && i_From == i_At)) && i_At <= i_To;
			}
			float first = (float)Math.Floor(i_From);
			for (float cycle = first; cycle + i_At <= i_To; cycle += 1f)
			{
				float at = cycle + i_At;
				if (i_From < at || (i_IncludeFrom && i_From == at))
				{
					return true;
				}
			}
			return false;
		}

		private void CallEnter(State i_State, float i_Time)
		{
			AnimatorStateInfo info = Info(i_State, i_Time);
			foreach (StateMachineBehaviour behaviour in i_State.Behaviours.ToArray())
			{
				behaviour.OnStateEnter(this, info, 0);
			}
		}

		private void CallUpdate(State i_State, float i_Time)
		{
			AnimatorStateInfo info = Info(i_State, i_Time);
			foreach (StateMachineBehaviour behaviour in i_State.Behaviours.ToArray())
			{
				behaviour.OnStateUpdate(this, info, 0);
			}
		}

		private void CallExit(State i_State, float i_Time)
		{
			if (i_State == null)
			{
				return;
			}
			AnimatorStateInfo info = Info(i_State, i_Time);
			foreach (StateMachineBehaviour behaviour in i_State.Behaviours.ToArray())
			{
				behaviour.OnStateExit(this, info, 0);
			}
		}
	}
}
