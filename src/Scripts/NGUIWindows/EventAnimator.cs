/*
 * Drives Animator parameters from serialized entries: a root instance plays its first entry
 * whenever it is enabled or when PoolOnStart runs, while PlayAnimator applies every listed entry
 * whose ID matches. Awake can hide all child renderers first, and it clears the first entry on
 * non-root instances so that only roots ever play it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventAnimator : MonoBehaviour 
{
	[System.Serializable]
	public class AnimatorData
	{
		/// <summary>
		/// IDs need not be unique, because PlayAnimator applies every entry that shares the
		/// requested ID.
		/// </summary>
		public int								m_DataID;
		public Animator							m_Animator;
		public string							m_Parameter;
		/// <summary>
		/// Selects which one of the three value fields PlaySubAnimator sends; a Trigger uses none
		/// of them.
		/// </summary>
		public AnimatorControllerParameterType	m_ParameterType;
		public float							m_FloatValue;
		public int								m_IntValue;
		public bool								m_BoolValue;
	}

	public bool						m_HideChildrenRendererAtStart;
	public bool						m_Root;
	
	public AnimatorData				m_FirstAnimator;
	public List<AnimatorData>		m_Animators = new List<AnimatorData>();

	void Awake () 
	{
		if(m_HideChildrenRendererAtStart)
		{
			Renderer [] ren = GetComponentsInChildren<Renderer>();
			foreach(Renderer rend in ren)
			{
				rend.enabled = false;
			}
		}

		// Unity runs Awake before OnEnable, so a non-root has already dropped this entry by the
		// time OnEnable checks m_Root.
		if(!m_Root)
		{
			m_FirstAnimator = null;
		}
	}
	
	void OnEnable() 
	{
		if(m_Root)
		{
			if(m_FirstAnimator.m_Animator != null)
			{
				PlaySubAnimator(m_FirstAnimator);
			}
		}
	}

	private void PoolOnStart()
	{
		if(m_Root)
		{
			if(m_FirstAnimator.m_Animator != null)
			{
				PlaySubAnimator(m_FirstAnimator);
			}
		}
	}

	private void PlayAnimator(int i_ID)
	{
		foreach(AnimatorData animator in m_Animators)
		{
			if(animator.m_DataID == i_ID)
			{
				PlaySubAnimator(animator);
			}
		}
	}

	private void PlaySubAnimator(AnimatorData i_Data)
	{
		// A null or empty parameter name turns the entry into a no-op.
		if(!string.IsNullOrEmpty(i_Data.m_Parameter))
		{
			switch(i_Data.m_ParameterType)
			{
			case AnimatorControllerParameterType.Float:
				i_Data.m_Animator.SetFloat(i_Data.m_Parameter, i_Data.m_FloatValue);
				break;
			case AnimatorControllerParameterType.Int:
				i_Data.m_Animator.SetInteger(i_Data.m_Parameter, i_Data.m_IntValue);
				break;
			case AnimatorControllerParameterType.Bool:
				i_Data.m_Animator.SetBool(i_Data.m_Parameter, i_Data.m_BoolValue);
				break;
			case AnimatorControllerParameterType.Trigger:
				i_Data.m_Animator.SetTrigger(i_Data.m_Parameter);
				break;
			}
		}
	}
}
