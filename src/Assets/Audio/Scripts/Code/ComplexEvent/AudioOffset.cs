/*
 * Plays a list of child audio events on a timeline. Play resets the timer and enables the
 * component so that Update runs. Update starts each entry once the timer reaches its offset and,
 * after all entries have fired and m_TimeMax has passed, either restarts the sequence or stops it.
 * Entries are checked in list order and the scan halts at the first entry whose offset is still
 * ahead, so the list must be sorted by ascending offset for later entries to fire on time. Pause,
 * Stop, SetVolume and Mute are passed on to the children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioOffset : AudioEventBase
    {
        [Serializable]
        public class AudioEventCollection
        {
            public AudioEventBase m_AudioEvent;
            public float m_TimeOffset;
        }

        public bool m_Looping;

        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();

        /// <summary>
        /// Total length in seconds. If it is shorter than the largest offset, the end still waits
        /// until every entry has been reached.
        /// </summary>
        public float m_TimeMax = 10.0f;

        /// <summary>
        /// Index of the next entry not yet triggered.
        /// </summary>
        private int m_CurrentIndex;

        private float m_Timer;

        public float Timer
        {
            get { return m_Timer; }
        }
       
        protected override void Awake()
        {
            base.Awake();
            m_CurrentIndex = 0;
            // Disabled so Update does not advance the timer until Play is called.
            this.enabled = false;
        }

        void Update()
        {
            m_Timer += Time.deltaTime;
            // Example: offsets [0, 0.5, 2] with the timer at 0.6 fire the first two entries and
            // break at the third. A child that is already playing is skipped but still passed, so
            // it is not retried later.
            while (m_CurrentIndex < m_AudioEventList.Count)
            {
                AudioEventCollection nextAudioEvent = m_AudioEventList[m_CurrentIndex];
                if (nextAudioEvent.m_TimeOffset <= m_Timer)
                {
                    if (nextAudioEvent.m_AudioEvent != null && !nextAudioEvent.m_AudioEvent.IsPlaying())
                    {
                        nextAudioEvent.m_AudioEvent.Play();
                    }
                }
                else
                {
                    break;
                }

                ++m_CurrentIndex;
            }
            // Both conditions are needed: every entry fired, and the timer past m_TimeMax.
            if (m_CurrentIndex >= m_AudioEventList.Count && m_TimeMax <= m_Timer)
            {
                if (m_Looping)
                {
                    // The reset drops any overshoot past m_TimeMax, so each loop starts from
                    // exactly zero.
                    m_Timer = 0.0f;
                    m_CurrentIndex = 0;
                }
                else
                {
                    Stop();
                    this.enabled = false;
                }
            }
        }

        /// <summary>
        /// Resuming keeps the timer and index. Only children whose IsPlaying reports true are
        /// played again; a fresh start resets both counters.
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            base.Play();

            if (Paused)
            {
                for (int i = 0; i < m_AudioEventList.Count; ++i)
                {
                    if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    {
                        m_AudioEventList[i].m_AudioEvent.Play();
                    }
                }
                this.enabled = true;
                return;
            }
       
            m_Timer = 0.0f;
            m_CurrentIndex = 0;
            this.enabled = true;
        }

        /// <summary>
        /// Stops children that report playing, clears Paused, disables Update and raises the ended
        /// event, in that order.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            for (int i = 0; i < m_AudioEventList.Count; ++i)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                {
                    m_AudioEventList[i].m_AudioEvent.Stop();
                }
            }
            Paused = false;
            this.enabled = false;
            SendAudioEnded();
        }

        /// <summary>
        /// A paused offset event still counts as playing.
        /// </summary>
        public override bool IsPlaying()
        {
            return enabled || Paused;
        }

        public override void Pause()
        {
            base.Pause();

            for (int i = 0; i < m_AudioEventList.Count; ++i)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                {
                    m_AudioEventList[i].m_AudioEvent.Pause();
                }
            }
            this.enabled = false;
        }

        /// <summary>
        /// Only children that report playing get the new volume; the others keep their previous
        /// value.
        /// </summary>
        public override void SetVolume(float i_Volume)
        {
            for (int i = 0; i < m_AudioEventList.Count; ++i)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                {
                    m_AudioEventList[i].m_AudioEvent.SetVolume(i_Volume);
                }
            }
        }

        /// <summary>
        /// Unlike SetVolume, this reaches every child, playing or not.
        /// </summary>
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            for (int i = 0; i < m_AudioEventList.Count; ++i)
            {
                m_AudioEventList[i].m_AudioEvent.Mute(i_Enable);
            }
        }
    }
}
