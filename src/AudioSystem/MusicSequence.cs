/*
 * Chooses which of several music sequences plays, with transitions between them. Each
 * MusicSequence registers in the static MusicSequenceHandler, which tracks the playing and the
 * requested sequence by index in its list. Play asks the handler: with nothing playing, the
 * sequence starts; otherwise the playing one gets m_Stop and finishes its current AudioSequence
 * run, or with m_StopInstantly stops at once. It then plays the transition it lists for the
 * requested sequence, and when that ends the handler makes the requested sequence current and
 * calls its PlaySequence. Between transitions a sequence keeps starting AudioSequences from
 * m_Sequences, at random or in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class MusicSequence : AudioEventBase
    {
        [Serializable]
        public class Transition
        {
            /// <summary>
            /// The sequence this transition leads to; GetTransition matches it against the
            /// requested sequence.
            /// </summary>
            public MusicSequence m_AudioSequenceOut;
            public AudioEvent m_Transition;
        }

        [Serializable]
        public class SequenceItem
        {
            public AudioSequence m_AudioSequence;
        }

        /// <summary>
        /// When set on the playing sequence, a request for another sequence stops it through
        /// StopEarly instead of waiting for its current AudioSequence to end.
        /// </summary>
        public bool m_StopInstantly;

        public Transform m_TransformPosition;

        public List<Transition> m_Transition = new List<Transition>();
        public List<SequenceItem> m_Sequences = new List<SequenceItem>();
        public bool m_Randomized = true;

        public AudioEvent m_CurrentTransition;

        /// <summary>
        /// Index into m_Sequences of the playing AudioSequence, or -1 while a transition plays or
        /// nothing does.
        /// </summary>
        public int m_CurrentSequence = -1;

        /// <summary>
        /// Set by the handler when another sequence was requested; checked each time a sub-clip
        /// ends.
        /// </summary>
        public bool m_Stop;

        protected override void Awake()
        {
            base.Awake();

            MusicSequenceHandler.RegisterSequence(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            MusicSequenceHandler.UnregisterSequence(this);
        }

        /// <summary>
        /// A paused sequence resumes whichever of its AudioSequence or transition was active, at
        /// m_TransformPosition. Otherwise the transform is kept for later plays and the handler
        /// decides whether to start now.
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            if (Paused)
            {
                Paused = false;

                if (m_CurrentSequence != -1 && m_CurrentTransition == null)
                {
                    m_Sequences[m_CurrentSequence].m_AudioSequence.Play(m_TransformPosition);
                }
                else if (m_CurrentTransition != null)
                {
                    m_CurrentTransition.Play(m_TransformPosition);
                }

                return;
            }

            base.Play(i_Transform);
            m_TransformPosition = i_Transform;
            MusicSequenceHandler.PlaySequence(this);
        }

        public override bool IsPlaying()
        {
            return Paused == false && (m_CurrentTransition != null || m_CurrentSequence != -1);
        }

        /// <summary>
        /// Stops whichever part is active and clears both handler indices.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            Paused = false;

            if (m_CurrentSequence != -1 && m_CurrentTransition == null)
            {
                m_Sequences[m_CurrentSequence].m_AudioSequence.m_SequenceClipEnded -= SubClipEnded;
                m_Sequences[m_CurrentSequence].m_AudioSequence.Stop();
                m_CurrentSequence = -1;
                MusicSequenceHandler.Reset();
            }
            else if (m_CurrentTransition != null)
            {
                m_CurrentTransition.m_AudioEnded -= TransitionEnded;
                m_CurrentTransition.Stop();
                m_CurrentTransition = null;
                MusicSequenceHandler.Reset();
            }
        }

        public override void Pause()
        {
            base.Pause();

            if (IsPlaying())
            {
                if (m_CurrentSequence != -1 && m_CurrentTransition == null)
                {
                    m_Sequences[m_CurrentSequence].m_AudioSequence.Pause();
                }
                else if (m_CurrentTransition != null)
                {
                    m_CurrentTransition.Pause();
                }

                Paused = true;
            }
        }

        /// <summary>
        /// Picks the next AudioSequence and starts it. In order mode the index wraps: with three
        /// sequences, 2 becomes 0, and -1 also becomes 0. m_CurrentTransition is cleared first so
        /// IsPlaying and Stop treat the AudioSequence as the active part.
        /// </summary>
        public void PlaySequence()
        {
            m_Stop = false;

            m_CurrentTransition = null;

            if (m_Randomized == true)
            {
                m_CurrentSequence = RandomizeSequence();
            }
            else if (m_CurrentSequence == -1 || m_CurrentSequence >= (m_Sequences.Count - 1))
            {
                m_CurrentSequence = 0;
            }
            else
            {
                ++m_CurrentSequence;
            }

            m_Sequences[m_CurrentSequence].m_AudioSequence.Play(m_TransformPosition);
            m_Sequences[m_CurrentSequence].m_AudioSequence.m_SequenceClipEnded += SubClipEnded;

            enabled = true;

            return;
        }
    
        /// <summary>
        /// With no transition asset, the handler switches to the requested sequence immediately.
        /// </summary>
        public void PlayTransition(AudioEvent i_Transition)
        {
            m_CurrentSequence = -1;
            m_Stop = false;

            if (i_Transition != null)
            {
                i_Transition.m_AudioEnded += TransitionEnded;
                i_Transition.Play(m_TransformPosition);
                m_CurrentTransition = i_Transition;
            }
            else
            {
                MusicSequenceHandler.TransitionEnded();
            }
        }

        /// <summary>
        /// Returns true when an AudioSequence was stopped and its transition started, so the
        /// handler waits for it. A playing transition is stopped without finishing and false is
        /// returned, so the handler starts the requested sequence directly; false is also returned
        /// when nothing is active.
        /// </summary>
        public bool StopEarly()
        {
            if (m_CurrentSequence != -1 && m_CurrentTransition == null)
            {
                m_Sequences[m_CurrentSequence].m_AudioSequence.m_SequenceClipEnded -= SubClipEnded;
                m_Sequences[m_CurrentSequence].m_AudioSequence.Stop();
                enabled = false;
                PlayTransition(MusicSequenceHandler.GetTransition());
                return true;
            }
            else if (m_CurrentTransition != null)
            {
                m_CurrentTransition.m_AudioEnded -= TransitionEnded;
                enabled = false;
                m_CurrentTransition.Stop();
                m_CurrentTransition = null;
            }

            return false;
        }

        /// <summary>
        /// Draws until the result differs from the current index; with one or no sequences the
        /// first draw is kept. Random.Range with ints excludes the upper bound.
        /// </summary>
        private int RandomizeSequence()
        {
            int sequence = -1;

            while (sequence == -1 || sequence == m_CurrentSequence)
            {
                sequence = UnityEngine.Random.Range(0, m_Sequences.Count);

                if (m_Sequences.Count <= 1)
                {
                    break;
                }
            }

            return sequence;
        }

        /// <summary>
        /// The AudioSequence raises this after each of its clips. Only once it has fully ended does
        /// this sequence move on to another AudioSequence, and only when no stop was requested.
        /// </summary>
        private void SubClipEnded(AudioEventBase i_Event)
        {
            if (m_Sequences[m_CurrentSequence].m_AudioSequence.IsPlaying() == false)
            {
                m_Sequences[m_CurrentSequence].m_AudioSequence.m_SequenceClipEnded -= SubClipEnded;

                if (m_Stop == false)
                {
                    PlaySequence();
                }
            }

            // A pending request stops the current AudioSequence after the clip that just ended and
            // plays the transition to the requested sequence.
            if (m_Stop == true)
            {
                enabled = false;
                m_Sequences[m_CurrentSequence].m_AudioSequence.m_SequenceClipEnded -= SubClipEnded;
                if (m_Sequences[m_CurrentSequence].m_AudioSequence.IsPlaying())
                {
                    m_Sequences[m_CurrentSequence].m_AudioSequence.Stop();
                }
                PlayTransition(MusicSequenceHandler.GetTransition());
            }
        }

        /// <summary>
        /// Unsubscribes itself and hands control back to the handler, which starts the requested
        /// sequence.
        /// </summary>
        private void TransitionEnded(AudioEventBase i_Event)
        {
            m_CurrentTransition = null;
            i_Event.m_AudioEnded -= TransitionEnded;
            MusicSequenceHandler.TransitionEnded();
        }
    }

    /// <summary>
    /// Static state shared by all MusicSequence instances. The two indices point into
    /// m_RegisteredSequences, with -1 meaning none.
    /// </summary>
    public static class MusicSequenceHandler
    {
        public static List<MusicSequence> m_RegisteredSequences = new List<MusicSequence>();
        public static int m_CurrentPlayingSequence = -1;
        public static int m_NextPlayingSequence = -1;

        public static void RegisterSequence(MusicSequence i_Sequance)
        {
            m_RegisteredSequences.Add(i_Sequance);
        }

        /// <summary>
        /// Keeps indices valid after removal: with [A, B, C] and C current at 2, removing A moves
        /// the current index to 1. Removing the current or the requested sequence clears both
        /// indices.
        /// </summary>
        public static void UnregisterSequence(MusicSequence i_Sequance)
        {
            int index = m_RegisteredSequences.IndexOf(i_Sequance);
            if (index == m_CurrentPlayingSequence || index == m_NextPlayingSequence)
            {
                Reset();
            }
            if (index < m_CurrentPlayingSequence)
            {
                --m_CurrentPlayingSequence;
            }
            if (index < m_NextPlayingSequence)
            {
                --m_NextPlayingSequence;
            }
            m_RegisteredSequences.RemoveAt(index);
        }

        /// <summary>
        /// The sequence must be registered, because it is located with IndexOf.
        /// </summary>
        public static void PlaySequence(MusicSequence i_Sequance)
        {
            if (m_CurrentPlayingSequence != -1 && m_RegisteredSequences[m_CurrentPlayingSequence].m_StopInstantly == true)
            {
                m_NextPlayingSequence = m_RegisteredSequences.IndexOf(i_Sequance);

                // True means a transition now plays, and TransitionEnded will start the requested
                // sequence.
                if (m_RegisteredSequences[m_CurrentPlayingSequence].StopEarly() == true)
                {
                    return;
                }
                else
                {
                    m_CurrentPlayingSequence = -1;
                }
            }

            if (m_CurrentPlayingSequence == -1)
            {
                m_CurrentPlayingSequence = m_RegisteredSequences.IndexOf(i_Sequance);
                i_Sequance.PlaySequence();
            }
            else
            {
                // The playing sequence finishes its current AudioSequence first; SubClipEnded then
                // plays the transition.
                m_RegisteredSequences[m_CurrentPlayingSequence].m_Stop = true;
                m_NextPlayingSequence = m_RegisteredSequences.IndexOf(i_Sequance);
            }
        }

        /// <summary>
        /// Looks in the playing sequence's transitions for one leading to the requested sequence;
        /// null when none matches, so the switch happens without a transition.
        /// </summary>
        public static AudioEvent GetTransition()
        {
            for (int i = 0; i < m_RegisteredSequences[m_CurrentPlayingSequence].m_Transition.Count; ++i)
            {
                if (m_RegisteredSequences[m_CurrentPlayingSequence].m_Transition[i].m_AudioSequenceOut == m_RegisteredSequences[m_NextPlayingSequence])
                {
                    return m_RegisteredSequences[m_CurrentPlayingSequence].m_Transition[i].m_Transition;
                }
            }
            
            return null;
        }

        /// <summary>
        /// The requested index becomes current; m_NextPlayingSequence keeps its value.
        /// </summary>
        public static void TransitionEnded()
        {
            m_CurrentPlayingSequence = m_NextPlayingSequence;
            m_RegisteredSequences[m_CurrentPlayingSequence].PlaySequence();
        }

        public static void Reset()
        {
            m_CurrentPlayingSequence = -1;
            m_NextPlayingSequence = -1;
        }
    }
}
