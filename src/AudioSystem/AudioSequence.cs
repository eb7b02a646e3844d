/*
 * Plays three lists of audio events in order: the intro once, then the loop repeating, and the
 * extro when stopped. Each item is started by PlayAudio, which subscribes SoundEnded to its
 * m_AudioEnded. When the item ends, SoundEnded unsubscribes, HandleSequence picks the next item
 * from m_CurrentType and m_CurrentIndex, and m_SequenceClipEnded is raised for listeners.
 * IsPlaying depends only on m_CurrentType, which becomes NONE once the sequence has ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioSequence : AudioEventBase
    {
        [Serializable]
        public class SequenceItem
        {
            public AudioEventBase m_AudioEvent;
        }

        public enum SequenceType
        {
            NONE,
            INTRO,
            LOOP,
            EXTRO,
        }

        /// <summary>
        /// When set, the next item end does not advance the sequence; SoundEnded clears it after
        /// one use.
        /// </summary>
        public bool m_StopSequence;

        /// <summary>
        /// Raised after each item ends, once the next item has been chosen.
        /// </summary>
        public System.Action <AudioEventBase> m_SequenceClipEnded;

        public List<SequenceItem> m_SequenceIntro = new List<SequenceItem>();
        public List<SequenceItem> m_SequenceLoop = new List<SequenceItem>();
        public List<SequenceItem> m_SequenceExtro = new List<SequenceItem>();

        private SequenceItem m_CurrentSequenceItem;
        private SequenceType m_CurrentType;

        /// <summary>
        /// Position inside the list named by m_CurrentType.
        /// </summary>
        private int m_CurrentIndex;
        
        protected override void Awake()
        {
            base.Awake();

            m_CurrentSequenceItem = null;
            m_CurrentType = SequenceType.NONE;
            m_CurrentIndex = 0;
            enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_CurrentSequenceItem = null;
        }

        /// <summary>
        /// A paused sequence resumes its current item. Otherwise playback restarts at index 0 of
        /// the first non-empty list, intro before loop before extro; with all three empty,
        /// m_CurrentType becomes NONE.
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            if (Paused)
            {
                Paused = false;

                if (m_CurrentSequenceItem != null)
                {
                    m_CurrentSequenceItem.m_AudioEvent.Play();
                }

                return;
            }

            base.Play();

            m_CurrentIndex = 0;

            if (i_Transform != null)
            {
                transform.position = i_Transform.position;
            }

            if (m_CurrentSequenceItem != null)
            {
                m_CurrentType = SequenceType.INTRO;
                // Detaching before stopping keeps the old item's end from advancing the new run.
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= SoundEnded;
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            if (m_SequenceIntro.Count > 0)
            {
                m_CurrentType = SequenceType.INTRO;
                PlayAudio(m_SequenceIntro[m_CurrentIndex]);
            }
            else if (m_SequenceLoop.Count > 0)
            {
                m_CurrentType = SequenceType.LOOP;
                PlayAudio(m_SequenceLoop[m_CurrentIndex]);
            }
            else if (m_SequenceExtro.Count > 0)
            {
                m_CurrentType = SequenceType.EXTRO;
                PlayAudio(m_SequenceExtro[m_CurrentIndex]);
            }
            else
            {
                m_CurrentType = SequenceType.NONE;
            }
        }

        /// <summary>
        /// Stopping jumps to the first extro item if there is one, so IsPlaying stays true until
        /// the extro finishes; with no extro the sequence ends at once and SendAudioEnded is
        /// called.
        /// </summary>
        public override void Stop()
        {
            m_CurrentIndex = 0;
            Paused = false;
            base.Stop();

            if (m_CurrentSequenceItem != null)
            {
                m_CurrentType = SequenceType.NONE;
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            if (m_SequenceExtro.Count > 0)
            {
                m_CurrentType = SequenceType.EXTRO;
                m_CurrentSequenceItem = m_SequenceExtro[m_CurrentIndex];
                // Plays without a position, unlike PlayAudio, which passes this transform.
                m_CurrentSequenceItem.m_AudioEvent.Play();
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
            }
            else
            {
                m_CurrentType = SequenceType.NONE;
                SendAudioEnded();

                if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent.IsPlaying())
                {
                    m_CurrentSequenceItem.m_AudioEvent.Stop();
                }
            }
        }

        public override bool IsPlaying()
        {
            return (m_CurrentType != SequenceType.NONE);
        }

        public override void Pause()
        {
            base.Pause();

            if (IsPlaying())
            {
                m_CurrentSequenceItem.m_AudioEvent.Pause();
                Paused = true;
            }
        }

        /// <summary>
        /// Muting also sets the current item's volume to 0, and unmuting does not restore it here.
        /// Every item of all three lists is muted or unmuted, not only the current one.
        /// </summary>
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            if (i_Enable)
            {
                SetVolume(0);
            }

            foreach (List<SequenceItem> sequence in new[] { m_SequenceIntro, m_SequenceLoop, m_SequenceExtro })
            {
                foreach (SequenceItem item in sequence)
                {
                    item.m_AudioEvent.Mute(i_Enable);
                }
            }
        }

        /// <summary>
        /// Affects only the current item; with no current item this does nothing.
        /// </summary>
        public override void SetVolume(float i_Volume)
        {
            if (m_CurrentSequenceItem == null || m_CurrentSequenceItem.m_AudioEvent == null)
            {
                return;
            }

            m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
        }

        /// <summary>
        /// Unsubscribes first because each PlayAudio call subscribes again, which keeps one handler
        /// per item.
        /// </summary>
        private void SoundEnded(AudioEventBase i_Event)
        {
            i_Event.m_AudioEnded -= SoundEnded;

            if (m_StopSequence == false)
            {
                HandleSequence();
            }

            m_SequenceClipEnded?.Invoke(i_Event);
            m_StopSequence = false;
        }

        private void PlayAudio(SequenceItem i_SequenceItem)
        {
            m_CurrentSequenceItem =  i_SequenceItem;

            m_CurrentSequenceItem.m_AudioEvent.Play(transform);
            m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
        }

        private void HandleSequence()
        {
            switch (m_CurrentType)
            {
                case SequenceType.NONE:
                {
                    m_CurrentSequenceItem = null;
                    enabled = false;
                    break;
                }
                case SequenceType.INTRO:
                {
                    ++m_CurrentIndex;

                    // After the last intro item, with no loop items the sequence ends without
                    // playing the extro; otherwise the loop starts at index 0.
                    if (m_CurrentIndex >= m_SequenceIntro.Count)
                    {
                        if (m_SequenceLoop.Count == 0)
                        {
                            m_CurrentType = SequenceType.NONE;

                            SendAudioEnded();
                        }
                        else
                        {
                            m_CurrentIndex = 0;
                            PlayAudio(m_SequenceLoop[0]);
                            m_CurrentType = SequenceType.LOOP;
                        }
                    }
                    else
                    {
                        PlayAudio(m_SequenceIntro[m_CurrentIndex]);
                    }

                    break;
                }
                case SequenceType.LOOP:
                {
                    // The loop wraps: with three loop items, index 2 goes to 3 and back to 0, so
                    // it repeats until Stop.
                    ++m_CurrentIndex;
                    if (m_CurrentIndex >= m_SequenceLoop.Count)
                    {
                        m_CurrentIndex = 0;
                    }

                    PlayAudio(m_SequenceLoop[m_CurrentIndex]);

                    break;
                }
                case SequenceType.EXTRO:
                {
                    ++m_CurrentIndex;

                    // After the last extro item the sequence fully ends and releases the current
                    // item.
                    if (m_CurrentIndex >= m_SequenceExtro.Count)
                    {
                        m_CurrentIndex = 0;
                        m_CurrentSequenceItem = null;
                        m_CurrentType = SequenceType.NONE;

                        SendAudioEnded();
                    }
                    else
                    {
                        PlayAudio(m_SequenceExtro[m_CurrentIndex]);
                    }

                    break;
                }
            }
        }
    }
}
