/*
 * Fades an audio event's volume up from silence each time it starts playing, reading the curve
 * with its horizontal axis in seconds. Awake subscribes to the event's play, stop and pause
 * callbacks and switches the component off. PlayEvent then turns Update on, and Update sets the
 * volume every frame until the curve's last key time is reached or playback ends. m_FxEnable marks
 * a fade in progress, so unpausing resumes Update only when a fade was running.
 */
using UnityEngine;

namespace RenneVan
{	
	public class AudioFXFadeIn : AudioFXBase
	{
		public float m_FadingTime = 1.0f;
		public AnimationCurve m_Curve = AnimationCurve.Linear(0, 0, 1, 1);
		
		float m_Timer = 0.0f;

		bool m_FxEnable = false;
		
		

		// ---

		protected override void Reset()
		{
			base.Reset();
			m_Curve = AnimationCurve.Linear(0, 0, 1, 1);
		}

		// ---

		void Awake()
		{
			m_AudioEvent.m_AudioPlay += PlayEvent;
			m_AudioEvent.m_AudioStop += StopEvent;
			m_AudioEvent.m_AudioPause += PauseEvent;
            

			m_FxEnable = false;
			enabled = false;

			// The fade length is taken from the curve's last key, overriding the inspector value,
			// so the curve needs at least one key.
			m_FadingTime = m_Curve.keys[(m_Curve.length - 1)].time;
		}

		void Update()
		{
			if (!m_AudioEvent.IsPlaying())
			{
				m_FxEnable = false;
				enabled = false;
				return;
			}

			m_Timer += Time.deltaTime;

			// Volume is forced to exactly 1 at the end, since the last frame may fall between
			// curve samples.
			if (m_Timer >= m_FadingTime)
			{
                m_AudioEvent.SetVolume(1);
				m_FxEnable = false;
				enabled = false;
				return;
			}

            // The timer is used unnormalized, e.g. 0.5 seconds reads the curve at 0.5.
            m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_Timer)));
		}

		void OnDestroy()
		{
			
		}

		void PlayEvent(AudioEventBase i_Audio)
		{
			m_Timer = 0.0f;
			// Starting at zero stops a loud first frame before Update runs.
			m_AudioEvent.SetVolume(0.0f);

			m_FxEnable = true;
			enabled = true;
		}

		void StopEvent(AudioEventBase i_Audio)
		{
			m_FxEnable = false;
			enabled = false;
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
