/*
 * Fires 'in' or 'out' triggers on a list of Animators, either on every entry or only on entries
 * whose group number matches. An entry with no Animator logs a warning and is skipped, so the
 * remaining entries still play. When m_PlayOnEnable is set, each enable plays the 'in' triggers.
 * The position and rotation properties forward to the Transform cached in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayAnimator : MonoBehaviour 
{
	[Serializable]
	public class AnimInfo
	{
		public Animator		m_Anim;
		[AnimatorParameter("m_Anim")]
		public string		m_AnimIn;
		[AnimatorParameter("m_Anim")]
		public string		m_AnimOut;
		public int			m_GroupNumber;
		
	}

	public bool		m_PlayOnEnable;

	private Transform m_Transform;

	public List<AnimInfo>	m_Anims = new List<AnimInfo>();

	void Awake()
	{
		// The position and rotation properties read this cache, so they work only after Awake has
		// run.
		m_Transform = transform;
	}

	void OnEnable()
	{
		if(m_PlayOnEnable)
		{
			PlayIn();
		}
	}
	
	public Vector3 position
	{
		get { return m_Transform.position; }
		set{ m_Transform.position = value; }
	}
	
	public Quaternion rotation
	{
		get { return m_Transform.rotation; }
		set { m_Transform.rotation = value; }
	}

	public void PlayIn()
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimator.PlayIn : Animator is null");
				continue;
			}
			info.m_Anim.SetTrigger(info.m_AnimIn);	
		}
	}

	public void PlayIn_Group(int i_Group)
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimator.PlayIn_Group : Animator is null");
				continue;
			}

			// The null check comes before the group test, so a null entry in any group still logs
			// a warning.
			if(info.m_GroupNumber == i_Group)
			{
				info.m_Anim.SetTrigger(info.m_AnimIn);
			}
		}
	}

	public void PlayOut()
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimator.PlayOut : Animator is null");
				continue;
			}
			info.m_Anim.SetTrigger(info.m_AnimOut);
		}
	}
	
	public void PlayOut_Group(int i_Group)
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimator.PlayOut_Group : Animator is null");
				continue;
			}

			if(info.m_GroupNumber == i_Group)
			{
				info.m_Anim.SetTrigger(info.m_AnimOut);
			}
		}
	}
}
