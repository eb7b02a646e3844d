// Stand-in for Unity's AudioSource: plays its (silent) clip for the clip's length: time advances by unscaled time × |pitch|
// while playing and not paused, then loops or stops. Disabling it stops it; a disabled source cannot play.
using UnityEngine.Audio;

namespace UnityEngine
{

	public class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip m_Clip;
		[SerializeField]
		private float m_Volume = 1f;
		[SerializeField]
		private float m_Pitch = 1f;
		[SerializeField]
		private bool m_Loop;
		[SerializeField]
		private bool m_Mute;
		[SerializeField]
		private bool m_PlayOnAwake = true;
		[SerializeField]
		private float m_PanStereo;
		[SerializeField]
		private float m_MaxDistance = 500f;
		[SerializeField]
		private AudioMixerGroup m_OutputAudioMixerGroup;

		private bool m_Playing;
		private bool m_Paused;
		private float m_Time;
		private float m_Delay;
		private float m_OneShot;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = value < 0f ? 0f : value > 1f ? 1f : value; }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value < -3f ? -3f : value > 3f ? 3f : value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		public float panStereo
		{
			get { return m_PanStereo; }
			set { m_PanStereo = value < -1f ? -1f : value > 1f ? 1f : value; }
		}

		public float maxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = value; }
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return m_OutputAudioMixerGroup; }
			set { m_OutputAudioMixerGroup = value; }
		}

		public bool isPlaying
		{
			get { return (m_Playing && !m_Paused) || m_OneShot > 0f; }
		}

		public float time
		{
			get { return m_Time; }
			set
			{
				float length = m_Clip != null ? m_Clip.length : 0f;
				m_Time = value < 0f ? 0f : value > length ? length : value;
			}
		}

		public int timeSamples
		{
			get { return m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0; }
			set { time = m_Clip != null ? (float)value / m_Clip.frequency : 0f; }
		}

		public void Play()
		{
			Start(0f);
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_Delay = 0f;
			m_OneShot = 0f;
		}

		public void Pause()
		{
			if (m_Playing)
			{
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			m_Paused = false;
		}

		// Play on a paused source resumes it; on a playing one restarts; on a stopped one starts from its time (0 unless set).
		private void Start(float i_Delay)
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source (" + name + ")");
				return;
			}
			if (m_Paused)
			{
				m_Paused = false;
				return;
			}
			if (m_Playing)
			{
				m_Time = 0f;
			}
			m_Playing = m_Clip != null;
			m_Delay = i_Delay > 0f ? i_Delay : 0f;
		}

		private void OnEnable()
		{
			if (m_PlayOnAwake)
			{
				Play();
			}
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			if (m_OneShot > 0f && !m_Paused)
			{
				m_OneShot -= Time.unscaledDeltaTime;
			}
			if (!m_Playing || m_Paused)
			{
				return;
			}
			if (m_Clip == null)
			{
				Stop();
				return;
			}
			// Nothing is decoded, so the position is only this per-frame count of unscaled
			// seconds; Unity's audio system moves it apart from frames.
			float step = Time.unscaledDeltaTime;
			if (m_Delay > 0f)
			{
				m_Delay -= step;
				if (m_Delay > 0f)
				{
					return;
				}
				step = -m_Delay;
				m_Delay = 0f;
			}
			float length = m_Clip.length;
			// Negative pitch still moves time forward here, by its absolute value; Unity plays the
			// clip backwards at negative pitch.
			m_Time += step * System.Math.Abs(m_Pitch);
			if (m_Time >= length)
			{
				if (m_Loop && length > 0f)
				{
					m_Time %= length;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
