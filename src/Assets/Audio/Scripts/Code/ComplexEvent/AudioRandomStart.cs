/*
 * Plays one child event after a random delay of m_StartTime plus 0 to m_RandomPart seconds, and
 * can repeat with a new delay each time the child ends. Play stores the position and delay and
 * enables the component. Update counts down, starts the child, subscribes to its end and disables
 * itself. CallbackAudioEnded re-enables the countdown when looping and not stopped, so being
 * enabled means the event is waiting to start.
 */
using System;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioRandomStart : AudioEventBase
    {

        public float m_SliderWeightMaxTime = 5.0f;
        /// <summary>
        /// Upper bound, in seconds, of the random extra delay.
        /// </summary>
        public float m_RandomPart = 5.0f;

        public bool m_Loop;
        
        public AudioEventBase m_AudioEvent;

        public float m_StartTime;

        private Transform m_PlayPosition;

        private float m_TimeToStart;

        /// <summary>
        /// Set by Stop so that a later end callback does not restart the countdown.
        /// </summary>
        private bool m_SoundStopped;

        protected override void Awake()
        {
            base.Awake();
            this.enabled = false;
            m_SoundStopped = false;
        }

        protected void Update()
        {
            m_TimeToStart -= Time.deltaTime;
            if (m_TimeToStart <= 0)
            {
                // The delay for the next loop is rolled here because CallbackAudioEnded only
                // re-enables the countdown without setting a time.
                m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0.0f, m_RandomPart);
                m_AudioEvent.Play(m_PlayPosition);
                m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                this.enabled = false;
            }
        }

        public override void Play(Transform i_Transform = null)
        {

            // Checked before base.Play. A resume plays the child again if it reports playing and
            // re-enables the countdown with the time it had left.
            if (Paused)
            {
                Paused = false;
                if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
                {
                    m_AudioEvent.Play();
                }
                this.enabled = true;
                return;
            }

            base.Play();

            // With no transform given, the child plays at this component's own transform.
            if (i_Transform == null)
            {
                m_PlayPosition = transform;
            }
            else
            {
                m_PlayPosition = i_Transform;
            }
            m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0.0f, m_RandomPart);
            this.enabled = true;
            m_SoundStopped = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void Stop()
        {
            Paused = false;
            base.Stop();
            if (m_AudioEvent != null)
            {
                // Acts whether the child is sounding or the countdown is still pending.
                if (m_AudioEvent.IsPlaying() || this.enabled)
                {
                    m_AudioEvent.Stop();
                    this.enabled = false;
                    m_SoundStopped = true;
                }
            }
        }

        public override bool IsPlaying()
        {
            // True while waiting, while the child plays, or while paused.
            return this.enabled || m_AudioEvent.IsPlaying() || Paused;
        }

        public override void Pause()
        {
            base.Pause();
            if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
            {
                m_AudioEvent.Pause();
            }
            Paused = true;
            this.enabled = false;
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
            {
                m_AudioEvent.Mute(i_Enable);
            }
        }

        /// <summary>
        /// Unlike Mute's check-free base call ordering elsewhere, the base volume is set first and
        /// the child only gets the new volume if it is playing.
        /// </summary>
        public override void SetVolume(float i_Volume)
        {
            base.SetVolume(i_Volume);
            if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
            {
                m_AudioEvent.SetVolume(i_Volume);
            }
        }

        private void CallbackAudioEnded(AudioEventBase i_Event)
        {
            i_Event.m_AudioEnded -= CallbackAudioEnded;
            // A loop restarts only if Stop has not run since the last Play.
            if (m_Loop && !m_SoundStopped)
            {
                this.enabled = true;
            }
        }
    }
}
