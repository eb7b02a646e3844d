/*
 * Plays a multi-track audio timeline built from serialized editor data. Awake decodes the parallel
 * arrays m_BufferInt, m_BufferFloat, m_BufferString and m_BufferAudioEvent into audio buffers,
 * segments and per-track segment references. It then flattens each track into a list of
 * PlayingAudioData that holds timeline start and end, and discards the intermediate objects. A
 * private timer driven by Time.realtimeSinceStartup advances in Update, and each track keeps an
 * index to its current entry, starting, stopping, relinking or re-timing that entry's AudioEvent
 * as the timer crosses its window. Play, Stop, Pause and SetAudioAtTime all act on that timer and
 * on the current entry of every track.
 */
using System.Collections.Generic;
using UnityEngine;


namespace RenneVan
{
    public class AudioTracker : AudioEventBase
    {
        /// <summary>
        /// Pairs one AudioEvent and its path with the clip ranges cut from it; it is used only
        /// while Awake decodes the buffers.
        /// </summary>
        class AudioBuffer
        {
            public List <Segment> m_ListSegment;
            public AudioEvent m_AudioEvent;
            public string m_PathAudio;

            public AudioBuffer(string i_PathAudio, AudioEvent i_AudioEvent)
            {
                m_PathAudio = i_PathAudio;
                m_AudioEvent = i_AudioEvent;
                m_ListSegment = new List<Segment>();
            }
        }

        /// <summary>
        /// A range inside an audio clip, read as two consecutive floats; end minus start becomes
        /// the length of every timeline entry that refers to it.
        /// </summary>
        class Segment
        {
            public float m_StartAudioClip;
            public float m_EndAudioClip;

            public Segment(float i_StartAudioClip, float i_EndAudioClip)
            {
                m_StartAudioClip = i_StartAudioClip;
                m_EndAudioClip = i_EndAudioClip;
            }
        }

        /// <summary>
        /// One timeline lane. m_ListRefSegment is filled and then cleared during Awake;
        /// m_ListPlayingAudioData is what playback uses, and m_indexPlaying points at its current
        /// entry. Update and SetAudioAtTime only move that index forward from zero, so entries are
        /// expected in timeline order.
        /// </summary>
        class Track
        {
            public List <RefSegment> m_ListRefSegment;
            public List <PlayingAudioData> m_ListPlayingAudioData;
            public int m_indexPlaying;

            public Track()
            {
                m_ListPlayingAudioData = new List<PlayingAudioData>();
                m_ListRefSegment = new List<RefSegment>();
                m_indexPlaying = 0;
            }
        }

        /// <summary>
        /// Places a Segment of an AudioBuffer at m_StartTrack on a track; m_IsLinkRight decides the
        /// link type of the entry built from it in Awake.
        /// </summary>
        class RefSegment
        {
            public AudioBuffer m_RefAudioBuffer;
            public Segment m_RefSegment;
            public float m_StartTrack;
            public bool m_IsLinkRight;

            public RefSegment(AudioBuffer i_RefAudioBuffer, Segment i_RefSegment, float i_StartTrack, bool i_IsLinkRight)
            {
                m_RefAudioBuffer = i_RefAudioBuffer;
                m_RefSegment = i_RefSegment;
                m_StartTrack = i_StartTrack;
                m_IsLinkRight = i_IsLinkRight;
            }
        }

        /// <summary>
        /// A flattened timeline entry: play m_AudioEvent from clip position m_TimeClip while the
        /// timer is between m_TimeTrack and m_EndTimeTrack. m_TypeLinkRight is 0 (stop at the end),
        /// 1 (stop and start the next entry) or 2 (the next entry uses the same AudioEvent, so only
        /// its time is moved).
        /// </summary>
        class PlayingAudioData
        {
            public AudioEvent m_AudioEvent;
            public float m_TimeClip;
            //info de la timeline
            public float m_TimeTrack;
            public float m_EndTimeTrack;
            public int m_TypeLinkRight;

            public PlayingAudioData(AudioEvent i_AudioEvent, float i_TimeClip, float i_TimeTrack, float i_EndTimeTrack, int i_TypeLinkRight)
            {
                m_AudioEvent = i_AudioEvent;
                m_TimeClip = i_TimeClip;
                m_TimeTrack = i_TimeTrack;
                m_EndTimeTrack = i_EndTimeTrack;
                m_TypeLinkRight = i_TypeLinkRight;
            }
        }

        /// <summary>
        /// Elapsed playback time in seconds based on real time, so it ignores Time.timeScale.
        /// m_LastTime is the real time at the last advance, and Update adds the difference to
        /// m_Time.
        /// </summary>
        class MyTimer
        {
            public float m_Time;
            public float m_LastTime;
            public bool m_IsActive;
            public bool m_IsPause;
            public float m_TimePause;

            /// <summary>
            /// Only sets the flag; Update checks it and stops advancing m_Time.
            /// </summary>
            public void Pause()
            {
                m_IsPause = true;
            }

            public void UnPause()
            {
                // Resetting m_LastTime on resume keeps the paused interval out of m_Time, because
                // Update adds the real-time difference since m_LastTime. Calling it when not
                // paused changes nothing.
                if (m_IsPause == true)
                {
                    m_IsPause = false;
                    m_LastTime = Time.realtimeSinceStartup;
                }
            }
        }

        /// <summary>
        /// Timeline length read from m_BufferFloat[1]; the timer stops or loops when it reaches
        /// this value.
        /// </summary>
        float m_TotalLenght;
        /// <summary>
        /// Filled and emptied within Awake; referenced only while the tracks are built.
        /// </summary>
        List<AudioBuffer> m_ListAudioBuffer = new List <AudioBuffer>();
        List<Track> m_ListTrack = new List<Track>();
        MyTimer m_Timer = new MyTimer();
        //la patch et outil d'edition en a besoin
        [HideInInspector]
        public AudioEvent[] m_BufferAudioEvent;
        [HideInInspector]
        public int[] m_BufferInt;
        [HideInInspector]
        public float[] m_BufferFloat;
        [HideInInspector]
        public string[] m_BufferString;

        /// <summary>
        /// Rewinds every track to its first entry; Play and the end-of-timeline branch of Update
        /// call it.
        /// </summary>
        void ResetAllIndexPlaying()
        {
            foreach (Track track in m_ListTrack)
            {
                track.m_indexPlaying = 0;
            }
        }

        /// <summary>
        /// Resumes from the paused time if the timer is paused; otherwise restarts from zero with
        /// every track back at its first entry. Entries are started by Update on the following
        /// frames, not here.
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            if (m_Timer.m_IsPause == true)
            {
                m_Timer.UnPause();
            }
            else
            {
                ResetAllIndexPlaying();
                m_Timer.m_IsActive = true;
                m_Timer.m_Time = 0;
                m_Timer.m_LastTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Stops the current entry of each track and sets the time to zero, but leaves
        /// m_indexPlaying untouched; the next Play resets it. Clearing the pause flag makes the
        /// following Play a fresh start instead of a resume.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            m_Timer.m_IsActive = false;
            m_Timer.m_Time = 0;

            if (m_Timer.m_IsPause == true)
            {
                m_Timer.UnPause();
            }

            foreach (Track track in m_ListTrack)
            {
                if (track.m_ListPlayingAudioData.Count > 0)
                {
                    track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
                }
            }
        }

        //jouer un time clip 
        public void SetAudioAtTime(float i_TimeSec)
        {
            // Seeks only inside the timeline; a time at or past m_TotalLenght is ignored.
            if (i_TimeSec < m_TotalLenght)
            {
                // The timer is held while the indices move. UnPause then resets m_LastTime, so the
                // call ends unpaused even if the tracker was paused before; m_IsActive is not
                // changed.
                m_Timer.Pause();
                foreach (Track track in m_ListTrack)
                {
                    if (track.m_ListPlayingAudioData.Count > 0)
                    {
                        track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
                    }

                    // Advance to the first entry whose end is at or after the target, stopping at
                    // the last entry. Example: entries ending at 2, 5 and 9 with a seek to 6 give
                    // index 2. Update then finds that entry not playing and starts it at the
                    // offset position.
                    track.m_indexPlaying = 0;
                    while (track.m_indexPlaying < track.m_ListPlayingAudioData.Count - 1 && track.m_ListPlayingAudioData[track.m_indexPlaying].m_EndTimeTrack < i_TimeSec)
                    {
                        track.m_indexPlaying++;
                    }
                }
                m_Timer.UnPause();
                m_Timer.m_Time = i_TimeSec;
            }
        }

        /// <summary>
        /// Stops the current entry of each track through the isPause setter and sets the base
        /// Paused flag. Resuming goes through Play.
        /// </summary>
        public override void Pause()
        {
            isPause = true;
            Paused = true;
        }

        public bool isPause
        {
            get { return m_Timer.m_IsPause; }

            // Only true has an effect: it holds the timer and stops each track's current entry.
            // Assigning false does nothing.
            set
            {
                if (value == true)
                {
                    m_Timer.Pause();
                    foreach (Track track in m_ListTrack)
                    {
                        if (track.m_ListPlayingAudioData.Count > 0)
                        {
                            track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True while the timer runs and is not paused; paused and stopped both read as false.
        /// </summary>
        public override bool IsPlaying()
        {
            return m_Timer.m_IsActive == true && m_Timer.m_IsPause == false;
        }

        public override bool IsLooping()
        {
            return m_IsPlayLoop;
        }

        bool m_IsPlayLoop;
        public bool isPlayLoop
        {
            get { return m_IsPlayLoop; }
            set { m_IsPlayLoop = value; }
        }

        public float GetAudioTrackerTime()
        {
            return m_Timer.m_Time;
        }

        /// <summary>
        /// Returns a track's current entry only if its AudioEvent is playing and the timer lies in
        /// its timeline window, inclusive at both ends. An index past the last track, or a track
        /// with no entries, gives null.
        /// </summary>
        public AudioEvent GetAudioEventfFromTrack(int i_Index)
        {
            if (i_Index >= m_ListTrack.Count || m_ListTrack[i_Index].m_ListPlayingAudioData.Count == 0)
            {
                return null;
            }

            float timeAudioEventStartInTimeLine = m_ListTrack[i_Index].m_ListPlayingAudioData[m_ListTrack[i_Index].m_indexPlaying].m_TimeTrack;
            float timeAudioEventEndInTimeLine = m_ListTrack[i_Index].m_ListPlayingAudioData[m_ListTrack[i_Index].m_indexPlaying].m_EndTimeTrack;
            AudioEvent audioEvent = m_ListTrack[i_Index].m_ListPlayingAudioData[m_ListTrack[i_Index].m_indexPlaying].m_AudioEvent;
            
            //si l'audio est entrain de jouer et on est situer dans son temps de "track" alors on a trouvé        
            if (audioEvent.IsPlaying() && timeAudioEventStartInTimeLine <= m_Timer.m_Time && timeAudioEventEndInTimeLine >= m_Timer.m_Time)
            {
                return audioEvent;
            }

            return null;
        }

        /// <summary>
        /// Walks backwards from the entry before i_Index to the start of the list and returns the
        /// AudioEvent of the nearest earlier entry whose source plays the same clip, or null if
        /// there is none.
        /// </summary>
        AudioEvent FindSameAudioEvent (List <PlayingAudioData> i_ListData, int i_Index)
        {
            PlayingAudioData filterPlayingAudio = i_ListData[i_Index];

            for (int i = i_Index - 1; i >= 0; --i)
            {
                if (filterPlayingAudio.m_AudioEvent.m_MySource.clip == i_ListData[i].m_AudioEvent.m_MySource.clip)
                {
                    return i_ListData[i].m_AudioEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives separate AudioEvent objects to entries on different tracks that overlap in time
        /// but share one AudioEvent, so one track stopping or seeking it does not cut the other.
        /// Each track is compared only with later tracks, and only the later track's entry is
        /// changed.
        /// </summary>
        void ChangeOverlapAudioEvent()
        {
            Track track1, track2;
            PlayingAudioData playingAudioData1, playingAudioData2;
            float timeAudioEvent1 = 0, timeAudioEventEnd1 = 0, timeAudioEvent2 = 0, timeAudioEventEnd2 = 0;

            for (int i = 0; i < m_ListTrack.Count; i++)
            {
                track1 = m_ListTrack[i];

                for (int j = 0; j < track1.m_ListPlayingAudioData.Count; j++)
                {
                    playingAudioData1 = track1.m_ListPlayingAudioData[j];
                    timeAudioEvent1 = playingAudioData1.m_TimeTrack;
                    timeAudioEventEnd1 = playingAudioData1.m_EndTimeTrack;

                    for (int k = i + 1; k < m_ListTrack.Count; k++)
                    {
                        track2 = m_ListTrack[k];
                        for (int l = 0; l < track2.m_ListPlayingAudioData.Count; l++)
                        {
                            playingAudioData2 = track2.m_ListPlayingAudioData[l];
                            timeAudioEvent2 = playingAudioData2.m_TimeTrack;
                            timeAudioEventEnd2 = playingAudioData2.m_EndTimeTrack;

                            // Ranges count as overlapping only when they share some time: [0,4]
                            // and [3,6] match the first clause, while [0,3] and [3,5], which only
                            // touch, match none.
                            if (
                                 (timeAudioEvent1 <= timeAudioEvent2 && timeAudioEventEnd1 > timeAudioEvent2)
                                ||
                                 (timeAudioEvent1 < timeAudioEventEnd2 && timeAudioEventEnd1 >= timeAudioEventEnd2)
                                ||
                                 (timeAudioEvent1 >= timeAudioEvent2 && timeAudioEventEnd1 <= timeAudioEventEnd2)
                                ||
                                 (timeAudioEvent1 <= timeAudioEvent2 && timeAudioEventEnd1 >= timeAudioEventEnd2)
                            )
                            {
                                if (playingAudioData1.m_AudioEvent.m_MySource.clip == playingAudioData2.m_AudioEvent.m_MySource.clip &&                
                                    playingAudioData1.m_AudioEvent == playingAudioData2.m_AudioEvent )
                                {
                                    // Prefer reusing an earlier entry on the same track with the
                                    // same clip; otherwise clone the event and parent the clone
                                    // under this object.
                                    AudioEvent audioEvent = FindSameAudioEvent(track2.m_ListPlayingAudioData, l);
                                    if (audioEvent != null)  //utiliser l'audio precedeant 
                                    {
                                        playingAudioData2.m_AudioEvent = audioEvent;
                                    }
                                    else
                                    {
                                        playingAudioData2.m_AudioEvent = Instantiate(playingAudioData1.m_AudioEvent);
                                        playingAudioData2.m_AudioEvent.gameObject.transform.parent = transform;
                                        playingAudioData2.m_AudioEvent.m_Clone = false;                 
                                    }                  
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the editor buffers into tracks. Ints are read from index 13 and floats from
        /// index 7 with running cursors, and every increment without a read skips a value, so the
        /// order of reads must match the data layout exactly. m_BufferInt[0] gives the track count
        /// and m_BufferInt[6] the audio buffer count.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Update drives playback, so the component must be enabled.
            enabled = true;

            // Without serialized data no tracks are built and playback produces no sound.
            if (m_BufferInt == null)
            {
                return;
            }

            // A value of 1 here aborts decoding after logging the count held in m_BufferInt[11];
            // no tracks are built.
            if (m_BufferInt [12] == 1)
            {
                Debug.LogError("You must correct " + m_BufferInt [11] + " Resize-Error.");
                return;
            }

            m_TotalLenght = m_BufferFloat[1];

            int indexString = 0;
            int indexAudioEditor = 0;          
            int indexInt = 13;
            int indexFloat = 7;
            int nbAudioBuffer = m_BufferInt [6];
            int nbTracks = m_BufferInt [0];
            int nbSegment = 0;
            int nbRefSegment = 0;

            AudioEvent audioEvent;
            string path; 

            // Per audio buffer: one path string, one skipped float, one AudioEvent, the segment
            // count and one skipped int, then per segment a skipped string, two floats for start
            // and end, and a skipped int.
            for (int i = 0; i < nbAudioBuffer; ++i)
            {
                path  = m_BufferString[indexString++];
                ++indexFloat;
                audioEvent = m_BufferAudioEvent[indexAudioEditor++];

                // A missing AudioEvent aborts decoding; buffers read so far are dropped and no
                // tracks are built.
                if (audioEvent == null)
                {
                    Debug.LogError("The AudioEvent in AudioEventBuffer not find.");
                    m_ListAudioBuffer.Clear();
                    return;
                }

                m_ListAudioBuffer.Add(new AudioBuffer(path, audioEvent));
                int indexAudioBuffer = m_ListAudioBuffer.Count - 1;

                nbSegment = m_BufferInt[indexInt++];
                ++indexFloat;
                ++indexInt; //connected
            
                float startTimeClip;
                float endTimeClip;

                for (int j = 0; j < nbSegment; ++j)
                {
                    ++indexString;

                    startTimeClip = m_BufferFloat[indexFloat++];
                    endTimeClip = m_BufferFloat[indexFloat++];

                    ++indexInt;

                    m_ListAudioBuffer[indexAudioBuffer].m_ListSegment.Add(new Segment(startTimeClip, endTimeClip));
                }
            }

            // Per track: the reference count and two skipped ints, then per reference the buffer
            // index, the segment index, the start float, a skipped float, the link flag (1 means
            // linked) and a skipped int. The indices refer to the buffers and segments decoded
            // above.
            for (int k = 0; k < nbTracks; ++k)
            {
                m_ListTrack.Add(new Track());
                int indexTrack = m_ListTrack.Count - 1;

                nbRefSegment = m_BufferInt[indexInt++];
                ++indexInt;
                ++indexInt;

                int refIndexAudioBuffer;
                int refIndexSegment;
                float refStartTrack;
                bool isLinkRight;

                for (int l = 0; l < nbRefSegment; ++l)
                {
                    refIndexAudioBuffer = m_BufferInt[indexInt++];
                    refIndexSegment = m_BufferInt[indexInt++];

                    refStartTrack = m_BufferFloat[indexFloat++];
                    ++indexFloat;
                    isLinkRight = m_BufferInt[indexInt++] == 1;

                    ++indexInt;

                    m_ListTrack[indexTrack].m_ListRefSegment.Add(new RefSegment(m_ListAudioBuffer[refIndexAudioBuffer], m_ListAudioBuffer[refIndexAudioBuffer].m_ListSegment[refIndexSegment], refStartTrack, isLinkRight));
                }
            }

            float startAudioClip = 0;
            float startTrack = 0;
            float endTrack = 0;
            int typeLinkRight = 0;

            // Flattens references into timeline entries. The end is the start plus the segment
            // length: a segment from 2 to 5 placed at 10 ends at 13, and the entry starts the clip
            // at 2.
            foreach (Track track in m_ListTrack)
            {
                for (int i = 0; i < track.m_ListRefSegment.Count; ++i )
                {
                    audioEvent = track.m_ListRefSegment[i].m_RefAudioBuffer.m_AudioEvent;

                    startAudioClip = track.m_ListRefSegment[i].m_RefSegment.m_StartAudioClip;

                    startTrack = track.m_ListRefSegment[i].m_StartTrack;

                    endTrack = startTrack + (track.m_ListRefSegment[i].m_RefSegment.m_EndAudioClip - startAudioClip);

                    // A linked entry gets type 2 when the next reference on the track uses the
                    // same AudioEvent, and type 1 otherwise.
                    if (track.m_ListRefSegment[i].m_IsLinkRight)
                    {
                        if (audioEvent == track.m_ListRefSegment[i + 1].m_RefAudioBuffer.m_AudioEvent)
                        {
                            typeLinkRight = 2; // a la prochaine fin d'audio event (raz du time clip) + link
                        }
                        else
                        {
                            typeLinkRight = 1; // fin du m_TimeClip + link
                        }
                    }
                    else
                    {
                        typeLinkRight = 0; // fin du m_TimeClip
                    }

                    track.m_ListPlayingAudioData.Add(new PlayingAudioData(audioEvent, startAudioClip, startTrack, endTrack, typeLinkRight));

                }
            }

            // After flattening, playback needs only m_ListPlayingAudioData, so the intermediate
            // buffers and references are released.
            foreach (AudioBuffer audioBuffer in m_ListAudioBuffer)
            {
                audioBuffer.m_ListSegment.Clear();
            }

            m_ListAudioBuffer.Clear();

            foreach (Track track in m_ListTrack)
            {
                track.m_ListRefSegment.Clear();
            }

            // Runs after every track is built, because it compares entries across tracks.
            ChangeOverlapAudioEvent();

        }

        void Update()
        {
            // While paused the timer is frozen and nothing is started or stopped.
            if (m_Timer.m_IsActive == true && m_Timer.m_IsPause == true)
            {
            }
            else if (m_Timer.m_IsActive == true)
            {
                // Advance by the real time elapsed since the last frame.
                m_Timer.m_Time += Time.realtimeSinceStartup - m_Timer.m_LastTime;
                m_Timer.m_LastTime = Time.realtimeSinceStartup;

                // At the end of the timeline the timer keeps running only when looping. It
                // restarts at zero, stops each track's current entry and rewinds every track.
                if (m_Timer.m_Time >= m_TotalLenght)
                {
                    m_Timer.m_IsActive = m_IsPlayLoop;
                    m_Timer.m_Time = 0;

                    if (m_Timer.m_IsPause == true)
                    {
                        m_Timer.UnPause();
                    }

                    foreach (Track track in m_ListTrack)
                    {
                        if (track.m_ListPlayingAudioData.Count > 0)
                        {
                            track.m_ListPlayingAudioData[track.m_indexPlaying].m_AudioEvent.Stop();
                        }
                    }

                    ResetAllIndexPlaying();
                }
                else
                {
                    float recalibTimeClip = 0;

                    foreach (Track track in m_ListTrack)
                    {
                        if (track.m_ListPlayingAudioData.Count > 0)
                        {
                            PlayingAudioData playingAudioData = track.m_ListPlayingAudioData[track.m_indexPlaying];

                            // Inside the entry's window, start its event if it is not playing,
                            // offset by how far the timer is past the entry start. Example: an
                            // entry at 10 with clip start 2 and the timer at 10.3 plays from 2.3.
                            // The same check restarts an event that stopped early.
                            if (m_Timer.m_Time >= playingAudioData.m_TimeTrack && m_Timer.m_Time <= playingAudioData.m_EndTimeTrack)
                            {
                                if (playingAudioData.m_AudioEvent.IsPlaying() == false)
                                {
                                    recalibTimeClip = Mathf.Abs(playingAudioData.m_TimeTrack - m_Timer.m_Time);
                                    playingAudioData.m_AudioEvent.PlayAtTime(null, playingAudioData.m_TimeClip + recalibTimeClip);
                                }
                            }
                            else if (m_Timer.m_Time > playingAudioData.m_EndTimeTrack)
                            {
                                switch (track.m_ListPlayingAudioData[track.m_indexPlaying].m_TypeLinkRight)
                                {
                                    case 0: //apres le time clip on ne fait rien
                                        {
                                            // On the last entry the index stays, so the stop
                                            // repeats on later frames until the timeline ends.
                                            if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count - 1)
                                            {
                                                track.m_indexPlaying++;
                                            }

                                            playingAudioData.m_AudioEvent.Stop();

                                            break;
                                        }
                                    case 1: //link a droite normal on stop audioEvent de gauche et Play audioEvent de droite
                                        {
                                            // Type 1 advances, stops the finished event and starts
                                            // the next entry at the offset that matches the
                                            // current time.
                                            if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count)
                                            {
                                                track.m_indexPlaying++;
                                            }

                                            playingAudioData.m_AudioEvent.Stop();

                                            playingAudioData = track.m_ListPlayingAudioData[track.m_indexPlaying];

                                            recalibTimeClip = Mathf.Abs(playingAudioData.m_TimeTrack - m_Timer.m_Time);
                                            playingAudioData.m_AudioEvent.PlayAtTime(null, playingAudioData.m_TimeClip + recalibTimeClip);

                                            break;
                                        }
                                    case 2: //link et audioEvent identique on change juste le time clip sans Stop pour avoir la transition.
                                        {
                                            if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count)
                                            {
                                                track.m_indexPlaying++;
                                            }

                                            // The offset is taken from the next entry's own start,
                                            // as in type 1.
                                            playingAudioData = track.m_ListPlayingAudioData[track.m_indexPlaying];
                                            recalibTimeClip = Mathf.Abs(playingAudioData.m_TimeTrack - m_Timer.m_Time);
                                            playingAudioData.m_AudioEvent.SetTime(playingAudioData.m_TimeClip + recalibTimeClip);

                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            } 
        }
    }
}
