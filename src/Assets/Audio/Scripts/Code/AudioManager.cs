/*
 * Routes play, stop, pause and status calls to per-bank AudioHandler objects. Each bank registers
 * by name. The name is parsed into an AudioBankID, and every AudioID_Global key of the handler's
 * controller events is mapped to that bank in m_UnifyAudioID, so callers can reach a sound without
 * knowing its bank. Most operations have four overloads: bank plus string id, bank plus enum id,
 * enum id alone, and string id alone. The id-only forms look up the bank through the unified map
 * and do nothing, or return false, when the id is not mapped. Volume and mute calls go through
 * each event of a handler, while MuteAll and the snapshot calls act on the mixer loaded in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace RenneVan
{
    public class AudioManager : Singleton<AudioManager>
    {
    	public string m_SFXVolumeParameter;
    	public string m_MusicVolumeParameter;

        /// <summary>
        /// When true, SetVolumeBank returns without changing any volume; SetVolumeAll does not
        /// check it.
        /// </summary>
        private bool m_AllSoundsModified;

        private AudioMixer m_MainMixer;

        /// <summary>
        /// Snapshot name that RemoveSnapshot transitions back to.
        /// </summary>
        private string m_MainSnapshot = "Main";

        /// <summary>
        /// One handler per bank; a later Register for a bank already present is ignored, so the
        /// first handler stays.
        /// </summary>
        private Dictionary<AudioBankID, AudioHandler> m_AudioHandler = new Dictionary<AudioBankID, AudioHandler>();

        /// <summary>
        /// Sound id to owning bank; an id belongs to the first bank that registered it, and later
        /// duplicates are only logged.
        /// </summary>
        private Dictionary<AudioID_Global, AudioBankID> m_UnifyAudioID = new Dictionary<AudioID_Global, AudioBankID>();

        /// <summary>
        /// Invoked with the new bank id before that bank's sound ids are added to m_UnifyAudioID,
        /// so a listener cannot yet reach the bank's sounds through the id-only overloads.
        /// </summary>
        public Action<AudioBankID> m_OnRegisterBank;

		public AudioMixer MainMixer
		{
			get { return m_MainMixer; }
		}

        public override void Awake()
        {
            // Set before base.Awake runs, so the flag is already in place when the base class's
            // Awake executes.
            m_DontDestroyOnLoad = true;

            base.Awake();

            // Resources.Load returns null when no AudioMixer asset exists at this path.
            m_MainMixer = Resources.Load<AudioMixer>("Audio/Master");
        }

        /// <summary>
        /// A name that does not parse becomes NONE and is dropped. A bank that is already
        /// registered is skipped entirely, including the callback and id mapping.
        /// </summary>
        public void Register(string i_BankName, AudioHandler i_AudioHandler)
        {
            AudioBankID bankId = GetBankID(i_BankName);
            if (bankId != AudioBankID.NONE)
            {
                if (!m_AudioHandler.ContainsKey(bankId))
                {
                    m_AudioHandler.Add(bankId, i_AudioHandler);

                    if (m_OnRegisterBank != null)
                    {
                        m_OnRegisterBank(bankId);
                    }
                    
                    foreach (AudioID_Global audioId in i_AudioHandler.m_controller.m_AudioEvents.Keys)
                    {
                        // Dictionary.Add throws on a duplicate key. The catch logs the bank that
                        // already owns the id and keeps that earlier mapping, so the new bank's
                        // event stays reachable only through the bank-specific overloads.
                        try
                        {
                            m_UnifyAudioID.Add(audioId, bankId);
                        }
                        catch
                        {
                            Debug.LogError("AudioID_Global " + audioId + " alreday exist in bank " + m_UnifyAudioID[audioId]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unparseable names give NONE, which Register never stores, so they fall through the
        /// ContainsKey check.
        /// </summary>
        public void Unregister(string i_BankName)
        {
            AudioBankID bankId = GetBankID(i_BankName);
            if (m_AudioHandler.ContainsKey(bankId))
            {
                foreach (AudioID_Global audioId in m_AudioHandler[bankId].m_controller.m_AudioEvents.Keys)
                {
                    AudioBankID owner;
                    // Only ids still owned by this bank are removed, so an id that another bank
                    // registered first keeps its mapping.
                    if (m_UnifyAudioID.TryGetValue(audioId, out owner) && owner == bankId)
                    {
                        m_UnifyAudioID.Remove(audioId);
                    }
                }
                m_AudioHandler.Remove(bankId);
            }
        }

        /// <summary>
        /// Bank-specific overloads bypass m_UnifyAudioID; an unregistered bank is a silent no-op.
        /// </summary>
        public void Play(AudioBankID i_BankName, string i_SoundEvent, Transform i_Transform = null)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].Play(i_SoundEvent, i_Transform);
            }
        }

        public void Play(AudioBankID i_BankName, AudioID_Global i_SoundEvent, Transform i_Transform = null)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].Play(i_SoundEvent, i_Transform);
            }
        }

        /// <summary>
        /// The owning bank is found through m_UnifyAudioID; an id no bank registered returns
        /// without action.
        /// </summary>
        public void Play(AudioID_Global i_SoundEvent, Transform i_Transform = null)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
            {
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].Play(i_SoundEvent, i_Transform);
            }
        }

        /// <summary>
        /// An unparseable string becomes NONE, which plays only if some bank registered NONE as an
        /// event key.
        /// </summary>
        public void Play(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global soundId = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(soundId))
            {
                m_AudioHandler[m_UnifyAudioID[soundId]].Play(soundId, i_Transform);
            }
        }

        /// <summary>
        /// Same routing as the matching Play overload, with i_StartTime passed on to the handler
        /// (default 0).
        /// </summary>
        public void PlayAtTime(AudioBankID i_BankName, string i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
            }
        }

        public void PlayAtTime(AudioBankID i_BankName, AudioID_Global i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
            }
        }

        public void PlayAtTime(AudioID_Global i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
            {
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
            }
        }

        public void PlayAtTime(string i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            AudioID_Global soundId = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(soundId))
            {
                m_AudioHandler[m_UnifyAudioID[soundId]].PlayAtTime(soundId, i_Transform, i_StartTime);
            }
        }

        public void Stop(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].Stop(i_SoundEvent);
            }
        }

        public void Stop(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].Stop(i_SoundEvent);
            }
        }

        public void Stop(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
            {
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].Stop(i_SoundEvent);
            }
        }

        public void Stop(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global soundId = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(soundId))
            {
                m_AudioHandler[m_UnifyAudioID[soundId]].Stop(soundId);
            }
        }

        public void Pause(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].Pause(i_SoundEvent);
            }
        }

        public void Pause(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                m_AudioHandler[i_BankName].Pause(i_SoundEvent);
            }
        }

        public void Pause(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
            {
                m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].Pause(i_SoundEvent);
            }
        }

        public void Pause(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global soundId = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(soundId))
            {
                m_AudioHandler[m_UnifyAudioID[soundId]].Pause(soundId);
            }
        }

        /// <summary>
        /// Returns false for an unregistered bank instead of throwing.
        /// </summary>
        public bool IsPlaying(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                return m_AudioHandler[i_BankName].IsPlaying(i_SoundEvent);
            }
            return false;
        }

        public bool IsPlaying(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                return m_AudioHandler[i_BankName].IsPlaying(i_SoundEvent);
            }
            return false;
        }

        /// <summary>
        /// False when no bank owns the id, so "not registered" and "not playing" look the same to
        /// the caller.
        /// </summary>
        public bool IsPlaying(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
            {
                return m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].IsPlaying(i_SoundEvent);
            }
            return false;
        }

        public bool IsPlaying(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global soundId = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(soundId))
            {
                return m_AudioHandler[m_UnifyAudioID[soundId]].IsPlaying(soundId);
            }
            return false;
        }

        /// <summary>
        /// Same lookup rules as IsPlaying; an unknown bank or id reports false.
        /// </summary>
        public bool IsLooping(AudioBankID i_BankName, string i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                return m_AudioHandler[i_BankName].IsLooping(i_SoundEvent);
            }
            return false;
        }

        public bool IsLooping(AudioBankID i_BankName, AudioID_Global i_SoundEvent)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                return m_AudioHandler[i_BankName].IsLooping(i_SoundEvent);
            }
            return false;
        }

        public bool IsLooping(AudioID_Global i_SoundEvent)
        {
            if (m_UnifyAudioID.ContainsKey(i_SoundEvent))
            {
                return m_AudioHandler[m_UnifyAudioID[i_SoundEvent]].IsLooping(i_SoundEvent);
            }
            return false;
        }

        public bool IsLooping(string i_SoundEvent, Transform i_Transform = null)
        {
            AudioID_Global soundId = GetSoundID(i_SoundEvent);
            if (m_UnifyAudioID.ContainsKey(soundId))
            {
                return m_AudioHandler[m_UnifyAudioID[soundId]].IsLooping(soundId);
            }
            return false;
        }

        public void MuteAll(bool i_Mute)
        {
            // Writes -80 or 0 to the exposed mixer parameter "volume" for every bank at once.
            // AudioMixer.SetFloat returns false and changes nothing when no parameter by that name
            // is exposed.
            Instance.m_MainMixer.SetFloat("volume", i_Mute ? -80.0f : 0.0f);
        }

        /// <summary>
        /// Passes the flag to Mute on each event in the bank's controller; an unknown bank is
        /// ignored.
        /// </summary>
        public void MuteBank(AudioBankID i_BankName, bool i_Mute)
        {
            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                MuteHandler(m_AudioHandler[i_BankName], i_Mute);
            }
        }

        /// <summary>
        /// Passes the fixed value -1.0 to SetVolume on each event of each registered bank, through
        /// the one-argument SetVolumeHandler.
        /// </summary>
        public void SetVolumeAll()
        {
            foreach (KeyValuePair<AudioBankID, AudioHandler> keyValue in m_AudioHandler)
            {
                SetVolumeHandler(keyValue.Value);
            }
        }

        /// <summary>
        /// Unlike SetVolumeBank, this ignores m_AllSoundsModified.
        /// </summary>
        public void SetVolumeAll(float i_Volume)
        {
            foreach (KeyValuePair<AudioBankID, AudioHandler> keyValue in m_AudioHandler)
            {
                SetVolumeHandler(keyValue.Value, i_Volume);
            }
        }

        public void SetVolumeBank(AudioBankID i_BankName, float i_Volume)
        {
            // Checked first, so while the flag is set even a registered bank keeps its volume.
            if (m_AllSoundsModified)
                return;

            if (m_AudioHandler.ContainsKey(i_BankName))
            {
                SetVolumeHandler(m_AudioHandler[i_BankName], i_Volume);
            }
        }

        private void SetVolumeHandler(AudioHandler i_Handler, float i_Volume)
        {
            // Visits each value of the controller's m_AudioEvents dictionary; the keys are the
            // same ids that Register mapped.
            foreach (KeyValuePair<AudioID_Global, AudioEventBase> keyValue in i_Handler.m_controller.m_AudioEvents)
            {
                keyValue.Value.SetVolume(i_Volume);
            }
        }

        private void MuteHandler(AudioHandler i_Handler, bool i_Mute)
        {
            foreach (KeyValuePair<AudioID_Global, AudioEventBase> keyValue in i_Handler.m_controller.m_AudioEvents)
            {
                keyValue.Value.Mute(i_Mute);
            }
        }

        private void SetVolumeHandler(AudioHandler i_Handler)
        {
            foreach (KeyValuePair<AudioID_Global, AudioEventBase> keyValue in i_Handler.m_controller.m_AudioEvents)
            {
                keyValue.Value.SetVolume(-1.0f);
            }
        }

        /// <summary>
        /// Parses the text as case-sensitive enum text. Enum.Parse also accepts numeric text, which
        /// maps to that underlying value even if no member is defined for it. On failure audioId
        /// stays NONE, so the result is NONE unless some bank registered NONE. Null or empty input
        /// skips the log message.
        /// </summary>
        public AudioBankID GetBankIDFromAudio(string i_ID)
        {
            AudioID_Global audioId = AudioID_Global.NONE;
            try
            {
                audioId = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), i_ID);
            }
            catch
            {
                if (!string.IsNullOrEmpty(i_ID))
                {
                    Debug.Log("AUDIO IS MISSING ->" + i_ID + " is not in AudioID_Global. Export events id");
                }
            }

            if (m_UnifyAudioID.ContainsKey(audioId))
            {
                return m_UnifyAudioID[audioId];
            }
            return AudioBankID.NONE;
        }

        public void SetSnapshot(string i_Snapshot, float i_Transition)
        {
            // Blends the main mixer to the named snapshot over i_Transition seconds, going through
            // Instance rather than this object.
            Instance.m_MainMixer.FindSnapshot(i_Snapshot).TransitionTo(i_Transition);
        }

        public void RemoveSnapshot( float i_Transition)
        {
            // Transitions back to the snapshot named by m_MainSnapshot.
            Instance.m_MainMixer.FindSnapshot(m_MainSnapshot).TransitionTo(i_Transition);
        }

        /// <summary>
        /// Enum.Parse throws for null, empty or unknown text; the catch logs only non-empty input
        /// and returns NONE.
        /// </summary>
        private AudioBankID GetBankID(string i_ID)
        {
            try
            {
                return (AudioBankID)Enum.Parse(typeof(AudioBankID), i_ID);
            }
            catch
            {
                if (!string.IsNullOrEmpty(i_ID))
                {
                    Debug.Log("BANK ID IS MISSING ->" + i_ID + " is not in AudioBankID. Export events id");
                }

                return AudioBankID.NONE;
            }
        }

        /// <summary>
        /// Same parsing rules as GetBankID but for sound ids; the fallback NONE makes the id-only
        /// string overloads act as no-ops.
        /// </summary>
        private AudioID_Global GetSoundID(string i_ID)
        {
            try
            {
                return (AudioID_Global)Enum.Parse(typeof(AudioID_Global), i_ID);
            }
            catch
            {
                if (!string.IsNullOrEmpty(i_ID))
                {
                    Debug.Log("AUDIO ID IS MISSING -> " + i_ID + " is not in AudioID_Global. Export events id");
                }

                return AudioID_Global.NONE;
            }
        }
    }
}
