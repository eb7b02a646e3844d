/*
 * Adds a random offset to the AudioEvent's base pitch on each play event; with base 1.0 and the
 * defaults, pitch lands between 0.9 and 1.1.
 */
using System;
using UnityEngine;

namespace RenneVan
{
	public class AudioFXRandomPitch : AudioFXBase
	{
		public float m_RandomPichRangeMin = -0.1f;
		public float m_RandomPichRangeMax = 0.1f;

		// ---

		void Awake()
		{
			m_AudioEvent.m_AudioPlay += PlayEvent;

			enabled = false;
		}

		void PlayEvent(AudioEventBase i_Audio)
		{
			float randomPitch = UnityEngine.Random.Range(m_RandomPichRangeMin, m_RandomPichRangeMax);
			m_AudioEvent.m_MySource.pitch = m_AudioEvent.m_Pitch + randomPitch;
		}
		
	}
}
