/*
 * Plays a list of audio events in rising order. Each Play starts the item at m_CurrentIndex and
 * advances the index, holding it at the last item. An optional decrement timer steps the index
 * back after quiet intervals. An optional reset timer returns it to zero and stops a looping
 * current item. Update runs only while the component is enabled, which PlayAudio does when either
 * timer is on. Pause and Stop act on every item in the sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace RenneVan
{	
	[RequireComponent(typeof(AudioController))]
	public class AudioIncrementalPlay : AudioEventBase
	{
		[System.Serializable]
		public class SequenceItem
		{
            public AudioEventBase m_AudioEvent;
		}

		public List<SequenceItem> m_Sequence = new List<SequenceItem>();

		public bool m_UseDecrementTimer = false;
		public float m_TimeBeforeDecrement = 2.0f;

		public bool m_UseResetTimer = false;
		public float m_TimeBeforeReset = 10.0f;

		/// <summary>
		/// Null before the first Play and again after Stop or a timer reset.
		/// </summary>
		SequenceItem m_CurrentSequenceItem = null;
		/// <summary>
		/// Index of the next item to play, kept in 0..Count-1 by Play.
		/// </summary>
		Int32 m_CurrentIndex = 0;
		/// <summary>
		/// Countdowns reloaded from the configured times on every Play.
		/// </summary>
		float m_WorkTimeBeforeDecrement = 0.0f;
		float m_WorkTimeBeforeReset = 0.0f;

		// ---

		protected override void Awake()
		{
			base.Awake();

			m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
			m_WorkTimeBeforeReset = m_TimeBeforeReset;

			m_CurrentSequenceItem = null;

			m_CurrentIndex = 0;

			enabled = false;
		}

		// ---

		protected  void Update()
		{
			float deltaTime = Time.deltaTime;

			if (m_UseDecrementTimer)
			{
				m_WorkTimeBeforeDecrement -= deltaTime;

				// With index 3 and a 2 s decrement, the index drops to 2 at 2 s and 1 at 4 s. At 6
				// s it reaches 0 and the component disables itself.
				if (m_WorkTimeBeforeDecrement <= 0.0f)
				{
					--m_CurrentIndex;

					if (m_CurrentIndex <= 0)
					{
						m_CurrentIndex = 0;
						m_WorkTimeBeforeReset = m_TimeBeforeReset;
						enabled = false;
					}

					m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
				}
			}

			if (m_UseResetTimer)
			{
				m_WorkTimeBeforeReset -= deltaTime;

				if (m_WorkTimeBeforeReset <= 0.0f)
				{
					m_CurrentIndex = 0;
					m_WorkTimeBeforeReset = m_TimeBeforeReset;
					m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
					enabled = false;

					// Only a looping item is stopped here, because one-shot items end on their
					// own.
					if (m_CurrentSequenceItem.m_AudioEvent.IsPlaying() && m_CurrentSequenceItem.m_AudioEvent.IsLooping())
						m_CurrentSequenceItem.m_AudioEvent.Stop();

					m_CurrentSequenceItem = null;
				}
			}
		}

		// ---

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_CurrentSequenceItem = null;
		}

		// ---

		public override void Play(Transform i_Transform = null)
		{
            // Resuming from pause skips base.Play, so the Play rules do not fire and the index
            // does not advance.
            if (Paused)
            {
                for (int i = 0; i < m_Sequence.Count; ++i)
                {
                    if (m_Sequence[i].m_AudioEvent.IsPlaying())
                        m_Sequence[i].m_AudioEvent.Play();
                }

                Paused = false;
                enabled = true;

                return;
            }

			base.Play();

			if (i_Transform == null)
				i_Transform = transform;

			// Stopping a looping predecessor keeps loops from stacking, while a one-shot
			// predecessor finishes.
			if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent.IsLooping())
				m_CurrentSequenceItem.m_AudioEvent.Stop();

			// Requires a non-empty m_Sequence; an empty list throws here.
			m_CurrentSequenceItem = m_Sequence[m_CurrentIndex];
			PlayAudio(m_CurrentSequenceItem, i_Transform);

			// With 3 items, successive calls play items 0, 1, 2, 2, 2.
			++m_CurrentIndex;
			if (m_CurrentIndex >= m_Sequence.Count)
				m_CurrentIndex = m_Sequence.Count-1;

			m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
			m_WorkTimeBeforeReset = m_TimeBeforeReset;
		}



		public override void Stop()
		{
			// The state is reset before base.Stop runs the Stop rules.
			m_CurrentIndex = 0;
			Paused = false;
			enabled = false;

			base.Stop();

            if (m_CurrentSequenceItem != null)
            {
                for (int i = 0; i < m_Sequence.Count; ++i)
                {
                    if (m_Sequence[i].m_AudioEvent.IsPlaying())
                        m_Sequence[i].m_AudioEvent.Stop();
                }
            }

            m_CurrentSequenceItem = null;
			
		}

		public override bool IsPlaying()
		{
            for (int i = 0; i < m_Sequence.Count; ++i)
            {
                if (m_Sequence[i].m_AudioEvent.IsPlaying())
                    return true;
            }

            // A running timer or a pause counts as playing even when no item is audible.
            return enabled || Paused;
		}

        public override void Pause()
        {
            if (IsPlaying())
            {
                for (int i = 0; i < m_Sequence.Count; ++i)
                {
                    if (m_Sequence[i].m_AudioEvent.IsPlaying())
                        m_Sequence[i].m_AudioEvent.Pause();
                }

                Paused = true;
                enabled = false;
            }
            
        }

		public override void Mute(bool i_Enable)
		{
			base.Mute(i_Enable);

			// Unmuting only clears the flag; the current item's volume stays at 0.
			if (i_Enable) 
			{
				SetVolume(0.0f);
			}
		}


		public override void SetVolume(float i_Volume)
		{
            if (m_CurrentSequenceItem == null || m_CurrentSequenceItem.m_AudioEvent == null)
                return;

			m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
		}

		private void SoundEnded(AudioEventBase i_Event)
		{
			// Unsubscribes itself, so each subscription made by PlayAudio fires once. The
			// component is disabled only if no timer needs Update.
			i_Event.m_AudioEnded -= SoundEnded;

			if (!m_UseDecrementTimer && !m_UseResetTimer)
				enabled = false;
		}

		private void PlayAudio(SequenceItem i_SequenceItem, Transform i_Transform)
		{
			m_CurrentSequenceItem = i_SequenceItem;
            m_CurrentSequenceItem.m_AudioEvent.Play(i_Transform);
			m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;

			if (m_UseDecrementTimer || m_UseResetTimer)
				enabled = true;
		}

		// ---
	}

}
