/*
 * Plays one child event picked from a list, using weighted random, weighted random without an
 * immediate repeat, or a pre-shuffled order, and can replay after a random delay. Play picks and
 * starts a child and subscribes CallbackAudioEnded to its m_AudioEnded. When that child ends, the
 * callback passes on the ended signal and unsubscribes. If looping and not stopped, it also sets a
 * random timer and enables the component, so Update calls Play again when the timer runs out. The
 * weight total and the shuffle buffer are built only in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioRandom : AudioEventBase
    {
        [Serializable]
        public class AudioEventCollection
        {
            public AudioEventBase m_AudioEvent;
            /// <summary>
            /// New entries start at the slider maximum weight.
            /// </summary>
            public float m_Weight = m_SliderWeightMax;
        }

        public enum RandomType
        {
            FullRandom,
            NoRepeat,
            Shuffle
        }

        public const float m_SliderWeightMax = 100.0f;
        public const float m_SliderTimerMax = 30.0f;
        /// <summary>
        /// Number of shuffled passes over the list stored back to back in the shuffle buffer.
        /// </summary>
        public const int m_ShuffleLoopMax = 4;

        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();

        public RandomType m_RandomType;
        public bool m_Loop;
        public float m_TimerMin;
        public float m_TimerMax = 2.0f;
        /// <summary>
        /// Countdown in seconds until the next looped Play; it only runs while the component is
        /// enabled.
        /// </summary>
        private float m_Timer;

        /// <summary>
        /// Sum of all weights; the upper bound for the weighted pick.
        /// </summary>
        private float m_WeightMax;
        private AudioEventCollection m_CurrentPlayedAudio;
        /// <summary>
        /// List indexes stored as bytes, so only lists of up to 256 entries map one to one.
        /// </summary>
        private byte[] m_RandomShuffle;
        private int m_RandomShuffleIndex;
       
        private Transform m_Transform;

        /// <summary>
        /// Set by Stop so that an ended callback arriving afterwards does not schedule a replay.
        /// </summary>
        private bool m_Stop;

        protected override void Awake()
        {
            base.Awake();
            m_CurrentPlayedAudio = null;
            CalculateWeight();
            this.enabled = false;
            // Runs after CalculateWeight; it builds the buffer only when m_RandomType is Shuffle.
            PrepareShufflebuffer();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurrentPlayedAudio = null;
        }

        public override void Play(Transform i_Transform = null)
        {
            // Disabling here halts the loop countdown while the next child plays.
            this.enabled = false;
            m_Stop = false;
            // Resuming replays the current child and returns without picking a new one.
            if (Paused)
            {
                Paused = false;
                if ( m_CurrentPlayedAudio != null)
                {
                    m_CurrentPlayedAudio.m_AudioEvent.Play();
                    return;
                }
            }

            base.Play();
            if (i_Transform == null)
            {
                m_Transform = transform;
            }
            else
            {
                m_Transform = i_Transform;
            }
            switch (m_RandomType)
            {
                case RandomType.FullRandom:
                    PlayFullRandom(m_Transform);
                    break;
                // NoRepeat shares the weighted picker; the repeat check is inside PlayFullRandom.
                case RandomType.NoRepeat:
                    PlayFullRandom(m_Transform);
                    break;
                case RandomType.Shuffle:
                    if (m_RandomShuffle != null)
                    {
                        // The index is post-incremented and wrapped. Example: with 3 events the
                        // buffer holds 12 entries, so a counter of 13 reads slot 1.
                        m_CurrentPlayedAudio = m_AudioEventList[m_RandomShuffle[(m_RandomShuffleIndex++) % m_RandomShuffle.Length]];
                        m_CurrentPlayedAudio.m_AudioEvent.Play(m_Transform);
                        // Subscribed on every play; the callback unsubscribes, so each
                        // subscription lasts one playthrough.
                        m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    }
                    break;
            }
        }

        public void Update()
        {
            m_Timer -= Time.deltaTime;

            if (m_Timer <= 0)
            {
                Play(m_Transform);
            }
        }

        public override void Stop()
        {
            Paused = false;
            m_Stop = true;
            this.enabled = false;
            base.Stop();
            if (m_CurrentPlayedAudio != null)
            {
                m_CurrentPlayedAudio.m_AudioEvent.Stop();
                m_CurrentPlayedAudio = null;
            }
        }

        /// <summary>
        /// Reflects only the current child, so it is false during the delay between looped plays.
        /// </summary>
        public override bool IsPlaying()
        {
            if (m_CurrentPlayedAudio != null)
            {
                return m_CurrentPlayedAudio.m_AudioEvent.IsPlaying();
            }
            return false;
        }

        public override void Pause()
        {
            base.Pause();
            // Paused is set only if a child was actually playing, so pausing between loops leaves
            // a fresh pick for the next Play.
            if (m_CurrentPlayedAudio != null && m_CurrentPlayedAudio.m_AudioEvent.IsPlaying())
            {
                m_CurrentPlayedAudio.m_AudioEvent.Pause();
                Paused = true;
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            // Muting also sets the current child's volume to 0; unmuting does not restore it.
            if (i_Enable)
            {
                SetVolume(0.0f);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            if (m_CurrentPlayedAudio == null || m_CurrentPlayedAudio.m_AudioEvent == null)
                return;

            m_CurrentPlayedAudio.m_AudioEvent.SetVolume(i_Volume);
        }

        /// <summary>
        /// Example: weights [100, 50, 50] give a total of 200. A roll of 120 passes 100, then
        /// reaches 150 at index 1, so index 1 is picked. With NoRepeat, a pick equal to the
        /// previous child moves to the next index, wrapping to 0; with one entry it picks the same
        /// child again. An empty list plays nothing.
        /// </summary>
        private void PlayFullRandom(Transform i_Transform)
        {
            float weightCount = 0.0f;
            float randomWeight = UnityEngine.Random.Range(0.0f, m_WeightMax);
            for (int index = 0; index < m_AudioEventList.Count; index++)
            {
                weightCount += m_AudioEventList[index].m_Weight;
                if (weightCount >= randomWeight)
                {
                    if (m_RandomType == RandomType.NoRepeat && m_CurrentPlayedAudio == m_AudioEventList[index])
                    {
                        index = (index + 1) % m_AudioEventList.Count;
                    }

                    m_CurrentPlayedAudio = m_AudioEventList[index];
                    m_CurrentPlayedAudio.m_AudioEvent.Play(i_Transform);
                    m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    break;
                }
            }
        }

        /// <summary>
        /// Fills each pass with 0..n-1 and shuffles each pass on its own. Then at every pass
        /// boundary, including the wrap from the last pass to the first, it swaps the first two
        /// slots when the first equals the previous pass's last, so the same child never plays
        /// twice in a row across a boundary.
        /// </summary>
        private void PrepareShufflebuffer()
        {
            if (m_RandomType != RandomType.Shuffle)
                return;

            m_RandomShuffle = new byte[m_AudioEventList.Count * m_ShuffleLoopMax];
            for (int shuffleLoop = 0; shuffleLoop < m_ShuffleLoopMax; ++shuffleLoop)
            {
                for (int index = 0; index < m_AudioEventList.Count; ++index)
                {
                    m_RandomShuffle[shuffleLoop * m_AudioEventList.Count + index] = (byte)index;
                }
            }

            for (int shuffleLoop = 0; shuffleLoop < m_ShuffleLoopMax; ++shuffleLoop)
            {
                Shuffle(m_RandomShuffle, shuffleLoop * m_AudioEventList.Count, m_AudioEventList.Count);    
            }

            for (int shuffleLoop = 0; shuffleLoop < m_ShuffleLoopMax; ++shuffleLoop)
            {
                int start = ((shuffleLoop + 1) * m_AudioEventList.Count) % m_RandomShuffle.Length;
                int next = (start + 1) % m_RandomShuffle.Length;
                if (m_RandomShuffle[(start + m_RandomShuffle.Length - 1) % m_RandomShuffle.Length] == m_RandomShuffle[start])
                {
                    byte tempindex = m_RandomShuffle[start];
                    m_RandomShuffle[start] = m_RandomShuffle[next];
                    m_RandomShuffle[next] = tempindex;
                }
            }
            m_RandomShuffleIndex = 0;
        }

        /// <summary>
        /// Fisher–Yates over the slice [i_StartIndex, i_StartIndex + i_Size). The integer
        /// Random.Range excludes its maximum, so n + 1 allows any slot from 0 to n.
        /// </summary>
        private void Shuffle(byte[] list, int i_StartIndex, int i_Size)
        {
            byte tmp;
            int randomIndex;
            for (int n = i_Size - 1; n > 0; n--)
            {
                randomIndex = UnityEngine.Random.Range(0, n + 1);
                tmp = list[randomIndex + i_StartIndex];
                list[randomIndex + i_StartIndex] = list[n + i_StartIndex];
                list[n + i_StartIndex] = tmp;
            }
        }

        /// <summary>
        /// Passes the end on to listeners of this event before unsubscribing from the child.
        /// </summary>
        void CallbackAudioEnded(AudioEventBase i_Event)
        {
            SendAudioEnded();
            i_Event.m_AudioEnded -= CallbackAudioEnded;
            if (m_Loop && !m_Stop)
            {
                m_Timer = UnityEngine.Random.Range(m_TimerMin, m_TimerMax);
                this.enabled = true;
            }
        }

        /// <summary>
        /// Recomputed only in Awake, so changing weights later does not change the range of the
        /// roll.
        /// </summary>
        private void CalculateWeight()
        {
            m_WeightMax = 0;
            for (int index = 0; index < m_AudioEventList.Count; index++)
            {
                m_WeightMax += m_AudioEventList[index].m_Weight;
            }
        }
    }
}
