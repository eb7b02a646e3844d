/*
 * Base component for an audio event. Its Play, PlayAtTime and Stop calls run a list of conditional
 * rules, and each rule can forward Play, PlayAtTime, Stop or Pause for another audio ID to the
 * AudioManager singleton. Subclasses override the public calls to do the real playback and report
 * to listeners through the protected Send helpers. Awake turns each rule's stored target name into
 * an AudioID_Global value before any call runs. AudioFXBase is the base for effect components that
 * sit next to an AudioEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using RenneVan;

namespace RenneVan
{	
	[ExecuteInEditMode]
	public class AudioEventBase : MonoBehaviour
	{

		public delegate void AudioUpdate(AudioEventBase i_Event, float i_deltaTime);
		public delegate void AudioEnded(AudioEventBase i_Event);
		public delegate void AudioEffect(AudioEventBase i_Event);
        
		/// <summary>
		/// Raised by SendAudioEnded; AudioIncrementalPlay subscribes here to learn when one of its
		/// items finishes.
		/// </summary>
		public event AudioEnded         m_AudioEnded;
		/// <summary>
		/// The three Hook events are separate from the plain events below. The Send helpers return
		/// true only when a hook listener was present.
		/// </summary>
		public event AudioEffect        m_AudioEffectHookStop;
		public event AudioEffect        m_AudioEffectHookPlay;
		public event AudioEffect        m_AudioEffectHookPlayAtTime;
		public event AudioEffect        m_AudioStop;
		public event AudioEffect        m_AudioPlay;
		public event AudioEffect        m_AudioPlayAtTime;
		public event AudioEffect        m_AudioPause;

		protected static float m_EditorDeltatime = 0.0f;
		public string m_EventName = string.Empty;

		#region Next_Event

		/// <summary>
		/// Selects which public call on the owner makes a rule fire.
		/// </summary>
		public enum ActionIf
		{
		    NONE = 0,
            Play,
			PlayAtTime,
			Stop,
			Pause
		};

		/// <summary>
		/// Selects what a fired rule does to its target audio ID.
		/// </summary>
		public enum ActionThen
		{
			NONE = 0,
            Play,
			PlayAtTime,
			Stop,
			Pause,
		};

        [System.Serializable]
		public class ActionInfo
		{
			public ActionIf m_If;
			public ActionThen m_Then;
			/// <summary>
			/// Overwritten in Awake from m_sAudioEvent, so the string is the value that counts at
			/// runtime.
			/// </summary>
			public AudioID_Global m_AudioEvent;

			[Enum(typeof(AudioID_Global), false, "")]
			public string m_sAudioEvent = "NONE";

			/// <summary>
			/// Does nothing unless i_Action equals m_If. For example, with m_If = Stop and m_Then =
			/// Play, calling Stop on the owner plays m_AudioEvent through AudioManager. i_StartTime
			/// is used only by PlayAtTime.
			/// </summary>
			public void Action(ActionIf i_Action, float i_StartTime = 0.0f)
			{
				if (i_Action != m_If)
					return;

				switch (m_Then)
				{
					case ActionThen.NONE: break;

					case ActionThen.PlayAtTime: Singleton<AudioManager>.Instance.PlayAtTime(m_AudioEvent, null, i_StartTime); break;
					case ActionThen.Play: Singleton<AudioManager>.Instance.Play(m_AudioEvent); break;
					case ActionThen.Stop: Singleton<AudioManager>.Instance.Stop(m_AudioEvent); break;
					case ActionThen.Pause: Singleton<AudioManager>.Instance.Pause(m_AudioEvent); break;
				}
			}
		};

		/// <summary>
		/// May be null; both loops over it check for that first.
		/// </summary>
		public List<ActionInfo> m_ActionList;

		#endregion

		// ---

		#region Property

		private Boolean m_Pause = false;

		/// <summary>
		/// The setter raises m_AudioPause on every assignment, including false and unchanged
		/// values.
		/// </summary>
		public bool Paused
		{
			get { return m_Pause; }
			set
			{
				m_Pause = value;

				if (m_AudioPause != null)
					m_AudioPause(this);
			}
		}

		public bool m_Mute = false;

		#endregion

		// ---

		#region Unity

		protected virtual void Awake() 
		{
			// Rule targets are resolved here, before any Play or Stop can run them. Disabling
			// keeps Update off until a subclass enables it.
			ReplaceActionTargetID();
			enabled = false;
		}

		protected virtual void OnDestroy() { }

		#endregion

		// ---

		#region Public Function

		public virtual void Play(Transform i_Transform = null)
		{
			UpdateAction(ActionIf.Play);
		}

		public virtual void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0.0f)
		{
			UpdateAction(ActionIf.PlayAtTime, i_StartTime);
		}

		public virtual void Stop() 
		{
			UpdateAction(ActionIf.Stop);
		}

		public virtual void Pause() 
		{

		}

		/// <summary>
		/// The base reports not playing and not looping; subclasses that play audio override these.
		/// </summary>
		public virtual bool IsPlaying() { return false; }

		public virtual bool IsLooping() { return false; }

		public virtual void Mute(bool i_Enable)
		{
			m_Mute = i_Enable;
		}

		public virtual void SetVolume(float i_Volume) { }

		public virtual void SetTime(float i_Time) { }

		#endregion

		#region Protected Function

		protected bool SendAudioEnded()
		{
			if (m_AudioEnded == null)
				return false;

			m_AudioEnded(this);

			return true;
		}

		/// <summary>
		/// m_AudioStop is raised whether or not a hook exists, but the return value reflects only
		/// the hook.
		/// </summary>
		protected bool SendAudioStop()
		{
			if (m_AudioStop != null)
				m_AudioStop(this);

			if (m_AudioEffectHookStop == null)
				return false;

			m_AudioEffectHookStop(this);

			return true;
		}

		protected bool SendAudioHookPlay()
		{
			if (m_AudioEffectHookPlay == null)
				return false;
			
			m_AudioEffectHookPlay(this);
			
			return true;
		}

		protected bool SendAudioHookPlayAtTime()
		{
			if (m_AudioEffectHookPlayAtTime == null)
				return false;

			m_AudioEffectHookPlayAtTime(this);

			return true;
		}

		protected void SendAudioPlay()
		{
            if (m_AudioPlay != null)
                m_AudioPlay(this);
		}

		protected void SendAudioPlayAtTime()
		{
			if (m_AudioPlayAtTime != null)
				m_AudioPlayAtTime(this);
		}

		#endregion

		// ---

		#region Private Function

		private void UpdateAction(ActionIf i_Action, float i_StartTime = 0.0f)
		{
			// Walks from last to first, so matching rules fire in reverse list order.
			if (m_ActionList != null)
				for (int i = m_ActionList.Count-1; i >= 0; --i)
					m_ActionList[i].Action(i_Action, i_StartTime);
		}

		private void ReplaceActionTargetID()
		{
			if (m_ActionList != null)
				foreach (ActionInfo action in m_ActionList)
				{
					try
					{
						// Enum.Parse throws on a null or unknown name; the catch maps those to
						// NONE and logs the owning event name.
						action.m_AudioEvent = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), action.m_sAudioEvent);
					}
					catch
					{
						action.m_AudioEvent = AudioID_Global.NONE;
						Debug.LogWarning("From " + m_EventName + " AudioEventBase Action Target AudioEvent " + action.m_sAudioEvent +" not found in Enum AudioID_Global reset to NONE");
					}
				}
		}

		#endregion

		// ---
	}

	// ---

	[RequireComponent(typeof(AudioSource), typeof(AudioEvent))]
	public class AudioFXBase : MonoBehaviour
	{
		public AudioEvent m_AudioEvent;

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor. RequireComponent
		/// guarantees there is an AudioEvent to cache.
		/// </summary>
		protected virtual void Reset()
		{
			m_AudioEvent = GetComponent<AudioEvent>();
			enabled = false;
		}
	}
}
