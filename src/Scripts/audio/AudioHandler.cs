/*
 * Gives scripts one entry point to an AudioController and registers that controller with
 * AudioManager under its bank name. The controller is either found among this object's children or
 * instantiated from a resource asset and parented here. Awake picks the source and sets the loaded
 * flag. Start registers the handler and then disables itself, since it needs no Update, and
 * OnDestroy unregisters it. Every play, stop, pause or query call comes in a string form and an
 * AudioID_Global form: strings are parsed to the enum, and calls do nothing, or return false,
 * unless a controller was loaded.
 */
using System;
using UnityEngine;

using RenneVan;

namespace RenneVan
{	
	public class AudioHandler : MonoBehaviour
	{
		public enum AudioType
		{
			Resource = 0,
			Object = 1,
		}

		public ResourcesAsset m_Resource;
		public string m_BundleName;
		public bool m_RegisterBank = true;
		public AudioType m_AudioType;

		[HideInInspector]
		public AudioController m_controller = null;

		bool m_RessourcesLoaded = false;

		// ---

		void Awake()
		{
			switch (m_AudioType)
			{
				case AudioType.Object:
				{
					m_controller = GetComponentInChildren<AudioController>();
					m_RessourcesLoaded = true;
					break;
				}

				case AudioType.Resource:
				{
					if (m_Resource != null)
					{
						m_controller = m_Resource.Instantiate().GetComponent<AudioController>();
						// Parenting it under the handler ties the controller's lifetime to this
						// object.
						m_controller.transform.parent = transform;
						m_RessourcesLoaded = true;
					}
					else
					{
						// Without a resource no controller exists, so registration is turned off
						// and Start and OnDestroy never read a bank name from it.
						m_RegisterBank = false;
					}
					break;
				}
			}
		}

		void Start()
		{
			if (m_RegisterBank)
			{
				AudioManager.Instance.Register(m_controller.m_BankName, this);
			}

			enabled = false;
		}

		void OnDestroy()
		{
			// Exists is checked first so Instance is not reached when no manager is present, for
			// example during teardown.
			if (AudioManager.Exists() && m_RegisterBank)
				AudioManager.Instance.Unregister(m_controller.m_BankName);
		}

		public void Play(string i_ID, Transform i_Transform = null )
		{
			Play(GetID(i_ID), i_Transform);
		}

		public void Play(AudioID_Global i_Event, Transform i_Transform = null )
		{
			// Calls made before Awake loads a controller, or when loading was skipped, are
			// silently ignored.
			if (m_RessourcesLoaded)
				m_controller.Play(i_Event, i_Transform);
		}

		public void PlayAtTime(string i_ID, Transform i_Transform = null, float i_StartTime = 0.0f)
		{
			PlayAtTime(GetID(i_ID), i_Transform, i_StartTime);
		}

		public void PlayAtTime(AudioID_Global i_Event, Transform i_Transform = null, float i_StartTime = 0.0f)
		{
			if (m_RessourcesLoaded)
				m_controller.PlayAtTime(i_Event, i_Transform, i_StartTime);
		}

		public void Stop(string i_ID)
		{
			Stop(GetID(i_ID));
		}

		public void Stop(AudioID_Global i_Event)
		{
			if (m_RessourcesLoaded)
				m_controller.Stop(i_Event);
		}

		public void Pause(string i_ID)
		{
			Pause(GetID(i_ID));
		}

		public void Pause(AudioID_Global i_Event)
		{
            if (m_RessourcesLoaded)
                m_controller.Pause(i_Event);
		}

		public bool IsPlaying(string i_ID)
		{
			return IsPlaying(GetID(i_ID));
		}

		public bool IsPlaying(AudioID_Global i_Event)
		{
            if (m_RessourcesLoaded)
                return m_controller.IsPlaying(i_Event);

            return false;
		}

        public bool IsLooping(string i_ID)
        {
            return IsLooping(GetID(i_ID));
        }

        public bool IsLooping(AudioID_Global i_Event)
        {
            if (m_RessourcesLoaded)
                return m_controller.IsLooping(i_Event);

            return false;
        }
		
		// ---

		AudioID_Global GetID(string i_ID)
		{
			try
			{
				// Enum.Parse is case-sensitive here and also accepts numeric strings, returning
				// that value even if no member defines it.
				return (AudioID_Global)Enum.Parse(typeof(AudioID_Global), i_ID);
			}
			catch (Exception)
			{
				Debug.Log("AUDIO ID IS MISSING Bank -> "+ m_controller.m_BankName + " ID -> " + i_ID + " is not in AudioID_Global. Export events id");
				// A missing ID turns into NONE, which is still passed on to the controller rather
				// than aborting the call.
				return AudioID_Global.NONE;
			}
		}

		// ---
	}
}
