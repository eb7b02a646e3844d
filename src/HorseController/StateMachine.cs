using System.Collections.Generic;

namespace DRAVATRO_StateMachine
{
	// States by int, each with optional callbacks. SetState runs UNLOAD of the current state, then LOAD of the new one;
	// OnUpdate, OnFixedUpdate and OnLateUpdate run the current state's UPDATE, FIXED_UPDATE and LATE_UPDATE callbacks.
	public class StateMachine
	{
		public enum CallbackType
		{
			LOAD,
			UNLOAD,
			UPDATE,
			FIXED_UPDATE,
			LATE_UPDATE,
		}

		public delegate void StateMachineCallback();

		private Dictionary<int, StateMachineCallback[]> m_States = new Dictionary<int, StateMachineCallback[]>();
		private int m_CurrentState = -1;

		public int CurrentState
		{
			get
			{
				return m_CurrentState;
			}
		}

		public void AddState(int i_State)
		{
			if (!m_States.ContainsKey(i_State))
			{
				m_States.Add(i_State, new StateMachineCallback[5]);
			}
		}

		public void AddCallback(int i_State, CallbackType i_Type, StateMachineCallback i_Callback)
		{
			AddState(i_State);
			m_States[i_State][(int)i_Type] += i_Callback;
		}

		public void SetState(int i_State)
		{
			Run(m_CurrentState, CallbackType.UNLOAD);
			m_CurrentState = i_State;
			Run(m_CurrentState, CallbackType.LOAD);
		}

		public void OnUpdate()
		{
			Run(m_CurrentState, CallbackType.UPDATE);
		}

		public void OnFixedUpdate()
		{
			Run(m_CurrentState, CallbackType.FIXED_UPDATE);
		}

		public void OnLateUpdate()
		{
			Run(m_CurrentState, CallbackType.LATE_UPDATE);
		}

		private void Run(int i_State, CallbackType i_Type)
		{
			StateMachineCallback[] l_Callbacks;
			if (m_States.TryGetValue(i_State, out l_Callbacks) && l_Callbacks[(int)i_Type] != null)
			{
				l_Callbacks[(int)i_Type]();
			}
		}
	}
}
