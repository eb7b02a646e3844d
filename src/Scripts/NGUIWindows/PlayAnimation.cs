/*
 * Plays intro, idle and outro clips on a list of legacy Animation components, either all together
 * or by group number. PlayIn starts each intro and, when an idle clip exists, a coroutine that
 * switches to it once the intro's length has passed. The group variants and PlayOut each play one
 * clip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayAnimation : MonoBehaviour
{
	[Serializable]
	public class AnimInfo
	{
		public Animation	m_Anim;
		public AnimationClip m_AnimIn;
		public AnimationClip m_AnimIdle;
		public AnimationClip m_AnimOut;
		public int		m_GroupNumber;

		/// <summary>
		/// Clips are taken in the component's state order. One clip fills only the intro, two give
		/// intro and outro, and three or more give intro, idle and outro. With no Animation or no
		/// clips, the clip fields are left as they were.
		/// </summary>
		public void FeedClips(Animation i_Anim)
		{
			m_Anim = i_Anim;

			if(m_Anim != null)
			{
				var clips = new List<AnimationClip>();
				
				foreach (AnimationState state in m_Anim)
					clips.Add(state.clip);
				
				if(clips.Count < 1)
				{
					return;
				}

				m_AnimIn = clips[0];
				
				if(clips.Count >= 3)
				{
					m_AnimIdle = clips[1];
					m_AnimOut = clips[2];
				}
				else if(clips.Count == 2)
				{
					m_AnimOut = clips[1];
				}
			}
		}
	}

	public bool		m_PlayOnEnable;

	private Transform m_Transform;

	public List<AnimInfo>	m_Anims = new List<AnimInfo>();

	void Awake()
	{
		m_Transform = transform;
	}

	void OnEnable()
	{
		// With m_PlayOnEnable set, the intro replays every time the object is enabled.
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
				Debug.LogError("PlayAnimation.PlayIn : Animation is null");
				continue;
			}
			info.m_Anim.Play(info.m_AnimIn.name);
			
			if(info.m_AnimIdle != null)
			{
				StartCoroutine(PlayIdle(info));
			}
		}
	}

	public void PlayIn_Group(int i_Group)
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimation.PlayIn : Animation is null");
				continue;
			}

			// Unlike PlayIn, this method starts no idle clip afterward.
			if(info.m_GroupNumber == i_Group)
			{
				info.m_Anim.Play(info.m_AnimIn.name);
			}
		}
	}

	public void PlayOut()
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimation.PlayOut : Animation is null");
				continue;
			}
			if(info.m_Anim != null)
			{
				info.m_Anim.Play(info.m_AnimOut.name);
			}
		}
	}
	
	public void PlayOut_Group(int i_Group)
	{
		foreach(AnimInfo info in m_Anims)
		{
			if(info.m_Anim == null)
			{
				Debug.LogWarning("PlayAnimation.PlayOut : Animation is null");
				continue;
			}

			if(info.m_GroupNumber == i_Group && info.m_Anim != null)
			{
				info.m_Anim.Play(info.m_AnimOut.name);
			}
		}
	}

	IEnumerator PlayIdle(AnimInfo i_Info)
	{
		// Waits the intro clip's length in scaled time.
		yield return new WaitForSeconds(i_Info.m_AnimIn.length);
		i_Info.m_Anim.Play(i_Info.m_AnimIdle);
	}
}
