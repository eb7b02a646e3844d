/*
 * Fades an audio event out and then stops it; the fade starts from the event's stop hook rather
 * than from play. The first hook call resets the timer and turns Update on. Update then scales the
 * volume factor captured in Awake by the curve, reading it at normalized time, and calls
 * StopFromFX once the fade time runs out. A second hook call during a fade stops at once. Playing
 * again cancels the fade, and pause turns Update off or back on without losing m_FxEnable.
 */
using UnityEngine;

namespace RenneVan
{
	public class AudioFXFadeOut : AudioFXBase
	{
		public float m_FadingTime = 1.0f;
		public AnimationCurve m_Curve = AnimationCurve.Linear(0, 1, 1, 0);
		
		float m_Timer = 0.0f;

		bool m_FxEnable = false;

        float m_InitialVolume = 1.0f;

		// ---

		protected override void Reset()
		{
			base.Reset();
			m_Curve = AnimationCurve.Linear(0, 1, 1, 0);
		}

		// ---

		void Awake()
		{
			m_AudioEvent.m_AudioEffectHookStop += EffectHookStopEvent;
			m_AudioEvent.m_AudioPlay += PlayEvent;
            m_AudioEvent.m_AudioPause += PauseEvent;
			m_AudioEvent.m_AudioStop += StopEvent;
			

			m_FxEnable = false;
			enabled = false;

            // Captured once, so later changes to m_VolumeFactor do not change the fade's starting
            // level.
            m_InitialVolume = m_AudioEvent.m_VolumeFactor;
		}

		// ---

		void Update()
		{
			if (!m_AudioEvent.IsPlaying())
			{
				m_FxEnable = false;
				enabled = false;
				return;
			}

			m_Timer += Time.deltaTime;

			// The m_FxEnable check keeps StopFromFX from being called when no fade was started.
			if (m_Timer >= m_FadingTime && m_FxEnable)
			{
				m_AudioEvent.StopFromFX();

				m_FxEnable = false;
				enabled = false;
				return;
			}

            // Worked example: fading time 2, timer 0.5, linear curve and initial volume 0.8 give a
            // curve value of 0.75 and a volume of 0.6.
            m_AudioEvent.SetVolume((Mathf.Clamp01(m_Curve.Evaluate(m_Timer / m_FadingTime)) * m_InitialVolume));

		}

		void OnDestroy()
		{
		}

		/// <summary>
		/// A repeated stop request during a fade skips the rest of the fade and stops immediately.
		/// </summary>
		void EffectHookStopEvent(AudioEventBase i_Audio)
		{
			if (m_FxEnable)
			{
				m_FxEnable = false;
				enabled = false;

				m_AudioEvent.StopFromFX();
				return;
			}

			m_Timer = 0.0f;

			m_FxEnable = true;

            // A fade requested while paused stays pending and starts when PauseEvent sees the
            // event unpaused.
            if (m_AudioEvent.Paused)
            {
                this.enabled = false;
            }
            else
            {
                this.enabled = true;
            }
			
		}

		void PlayEvent(AudioEventBase i_Audio)
		{
			m_FxEnable = false;
			enabled = false;
		}

        void StopEvent(AudioEventBase i_Audio)
        {
            
        }

        void PauseEvent(AudioEventBase i_Audio)
        {
            if (i_Audio.Paused)
            {
                this.enabled = false;
            }
            else if (m_FxEnable)
            {
                this.enabled = true;
            }
        }

		
	}
}
