/*
 * Watches layer 0 of an Animator each frame and sends named messages to this GameObject when
 * configured states enter, exit, start, end or pass a chosen fraction of playback. UpdateStates
 * marks last frame's entries Stopped, UpdateStateInfo revives or adds entries for the current and
 * next state, and Update then matches each event to tracked states by full path hash.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
	public struct AnimatorCallbackEvent
	{
		public string				m_Method;
		public int					m_StateHash;
		public AnimatorCallbackType	m_EventType;
		[Range(0, 1)]
		public float				m_Percentage;

		/// <summary>
		/// DontRequireReceiver means a method name that no script on the object defines is silently
		/// ignored.
		/// </summary>
		public void SendMessage(GameObject i_Obj)
		{
			i_Obj.SendMessage(m_Method, SendMessageOptions.DontRequireReceiver);
		}
	}

public class AnimatorCallback : MonoBehaviour
{
	/// <summary>
	/// This is a value type, so every change must be written back into the list that holds it.
	/// </summary>
	public struct StateInfo
	{
		public enum State
		{
			Started,
			Playing,
			Ended,
			Stopped
		}
		
		public int	m_Hash;
		public float	m_NormalizedTime;
		public float	m_PrevNormalizedTime;
		public State	m_State;
		public bool m_Loop;
	}

	public Animator m_Animator;

	public List<AnimatorCallbackEvent> m_Events = new List<AnimatorCallbackEvent>();

	/// <summary>
	/// Holds the full path hashes seen on the previous frame, at most two.
	/// </summary>
	private List<int>	m_Hashes = new List<int>();

	private List<StateInfo> m_Pool = new List<StateInfo>();
	private List<StateInfo> m_CurrentAnims = new List<StateInfo>();

	private AnimatorStateInfo m_CurrentStateInfo;
	private AnimatorStateInfo m_NextStateInfo;

	void Update()
	{
		if(m_Animator.gameObject.activeInHierarchy && m_Animator.gameObject.activeSelf)
		{
			m_CurrentStateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
			m_NextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);
			int currentHash = m_CurrentStateInfo.fullPathHash;
			int nextHash = m_NextStateInfo.fullPathHash;
			
			UpdateStates(currentHash, nextHash);
			UpdateStateInfo(m_CurrentStateInfo);
			UpdateStateInfo(m_NextStateInfo);
			
			for(int i = 0; i < m_Events.Count; ++i)
			{
				AnimatorCallbackEvent ev = m_Events[i];
				for(int j = 0; j < m_CurrentAnims.Count; ++j)
				{
					StateInfo state = m_CurrentAnims[j];
					if(ev.m_StateHash == state.m_Hash)
					{
						switch(ev.m_EventType)
						{
						case AnimatorCallbackType.Percentage:
							if(ComparePercentage(ev.m_Percentage, state))
							{
								ev.SendMessage(this.gameObject);
							}
							break;
							
						case AnimatorCallbackType.StartAnim:
							if(ComparePercentage(0, state))
							{
								ev.SendMessage(this.gameObject);
							}
							break;
						case AnimatorCallbackType.EndAnim:
							// Fires on crossing 1. It also fires when a state has stopped or ended
							// and either loops or was cut short before reaching 1.
							if(ComparePercentage(1, state) || ((state.m_State == StateInfo.State.Stopped || state.m_State == StateInfo.State.Ended) && (state.m_Loop || state.m_NormalizedTime < 1)))
							{
								ev.SendMessage(this.gameObject);
							}
							break;
							
						case AnimatorCallbackType.EnterState:
							if(state.m_State == StateInfo.State.Started)
							{
								ev.SendMessage(this.gameObject);
							}
							break;
						case AnimatorCallbackType.ExitState:
							if(state.m_State == StateInfo.State.Stopped)
							{
								ev.SendMessage(this.gameObject);
							}
							break;
						}
					}
					m_CurrentAnims[j] = state;
				}
				m_Events[i] = ev;
			}
		}
	}
	
	private void UpdateStates(int i_CurrentHash, int i_NextHash)
	{
		// Walks backwards so RemoveAt does not skip entries. Entries seen last frame are marked
		// Stopped here, and UpdateStateInfo sets them back to Playing if the Animator still
		// reports them, so a vanished state stays Stopped for one frame.
		for(int i = m_CurrentAnims.Count - 1; i >= 0; --i)
		{
			if(m_CurrentAnims[i].m_State == StateInfo.State.Stopped || m_CurrentAnims[i].m_State == StateInfo.State.Ended)
			{
				m_CurrentAnims.RemoveAt(i);
			}
			else if(m_Hashes.Contains(m_CurrentAnims[i].m_Hash))
			{
				StateInfo state = m_CurrentAnims[i];
				state.m_State = StateInfo.State.Stopped;
				m_CurrentAnims[i] = state;
			}
		}
		
		m_Hashes.Clear();
		// GetNextAnimatorStateInfo gives hash 0 when no transition is running, so that hash is not
		// tracked.
		if(i_CurrentHash != 0)
		{
			m_Hashes.Add(i_CurrentHash);
		}
		if(i_NextHash != 0)
		{
			m_Hashes.Add(i_NextHash);
		}
	}
	
	private void UpdateStateInfo(AnimatorStateInfo i_Info)
	{
		int pos = -1;
		StateInfo info = new StateInfo();
		
		if(i_Info.fullPathHash != 0)
		{
			for(int i = 0; i < m_CurrentAnims.Count; ++i)
			{
				if(m_CurrentAnims[i].m_Hash == i_Info.fullPathHash)
				{
					info = m_CurrentAnims[i];
					pos = i;
					break;
				}
			}
			
			// A state that is not yet tracked is new this frame and is reported as Started once.
			if(pos == -1)
			{
				if(m_Pool.Count > 0)
				{
					info = m_Pool[0];
					m_Pool.RemoveAt(0);
				}
				else
				{
					info = new StateInfo();
				}
				info.m_Hash = i_Info.fullPathHash;
				info.m_State = StateInfo.State.Started;
				m_CurrentAnims.Add(info);
				pos = m_CurrentAnims.Count - 1;
			}
			else
			{
				info.m_State = StateInfo.State.Playing;
			}
			
			// A fresh start sets the previous time to -1, so ComparePercentage(0) finds 0 inside
			// (-1, 0] and StartAnim fires.
			if(i_Info.normalizedTime == 0)
			{
				info.m_PrevNormalizedTime = -1;
				info.m_NormalizedTime = 0;
			}
			else
			{
				info.m_PrevNormalizedTime = info.m_NormalizedTime;
				info.m_NormalizedTime = i_Info.normalizedTime;
			}
			info.m_Loop = i_Info.loop;
			m_CurrentAnims[pos] = info;
		}
	}
	
	/// <summary>
	/// Returns true when the target lies between the previous and current normalized time. For
	/// looping states the time keeps growing, so the loop count is added: target 0.25, prev 1.2 and
	/// now 1.3 give 1.25, which is inside. Targets that round to 1 take the loop count from prev
	/// instead, so target 1 with prev 0.95 and now 1.02 stays 1 and fires.
	/// </summary>
	private bool ComparePercentage(float i_Percentage, StateInfo i_Info)
	{
		float percentageCopy = i_Percentage;
		
		if(i_Info.m_Loop && i_Info.m_PrevNormalizedTime > 0)
		{
			if(Mathf.Round(i_Percentage) >= 1)
			{
				percentageCopy += Mathf.Floor(i_Info.m_PrevNormalizedTime);
			}
			else
			{
				percentageCopy += Mathf.Floor(i_Info.m_NormalizedTime);
			}
		}
		
		// The clauses differ only in which end is inclusive, so a frame where time did not move
		// never matches.
		return (percentageCopy <= i_Info.m_NormalizedTime && percentageCopy > i_Info.m_PrevNormalizedTime) ||
			(percentageCopy < i_Info.m_NormalizedTime && percentageCopy >= i_Info.m_PrevNormalizedTime);
	}
}
