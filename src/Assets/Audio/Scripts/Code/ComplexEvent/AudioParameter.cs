/*
 * Animates exposed AudioMixer parameters over time instead of playing a clip. While the event is
 * playing, Update evaluates each parameter's curve, clamps the result to 0..1, maps it onto the
 * parameter's min..max range and writes it to the mixer by name. A parameter finishes once the
 * time passes its curve's last key. When all parameters have finished, the event disables itself
 * and raises the ended callback. m_ParameterTypes supplies default ranges keyed by the name
 * prefix, which GetParamMinMaxValues copies into a parameter.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace RenneVan
{
    [Serializable]
    public class AudioParameter : AudioEventBase
    {
        [Serializable]
        public class ModifiableAudioParameter
        {
            public string m_Name;
            public float m_MinValue;
            public float m_MaxValue;
            public bool m_IsOver = false;
            /// <summary>
            /// Default curve rises linearly from 0 to 1 over one second.
            /// </summary>
            public AnimationCurve m_Curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// Min and max pair for each name prefix, read only by GetParamMinMaxValues.
        /// </summary>
        public Dictionary<string, float[]> m_ParameterTypes = new Dictionary<string, float[]>()
        {
            {"pit", new float[2] {0.01f, 10f}},
            {"vol", new float[2] {-80f, 20f}},
            {"thr", new float[2] {-80f, 0f}},
            { "rat", new float[2] { 0.2f, 10f} },
        };
        public AudioMixerGroup m_AudioMixer;

        public List<ModifiableAudioParameter> m_ModifiableAudioParameters = new List<ModifiableAudioParameter>();

        /// <summary>
        /// Seconds since a fresh Play; it is kept across a pause.
        /// </summary>
        private float m_Time;
        private bool m_IsPlaying = false;

        protected override void Awake()
        {
            base.Awake();
        }

        protected void Update()
        {
            // IsPlaying is false while paused, so the component stays enabled but time stops
            // advancing.
            if (IsPlaying())
            {
                m_Time += Time.deltaTime;
                bool isOver = true;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; i++)
                {
                    if (!m_ModifiableAudioParameters[i].m_IsOver)
                    {
                        // The last key's time is the parameter's duration; keys[Length - 1]
                        // requires the curve to have at least one key.
                        if (m_Time < m_ModifiableAudioParameters[i].m_Curve.keys[m_ModifiableAudioParameters[i].m_Curve.keys.Length - 1].time)
                        {
                            try
                            {
                                Debug.Log(m_ModifiableAudioParameters[i].m_Name + " : " + ((Mathf.Clamp01(m_ModifiableAudioParameters[i].m_Curve.Evaluate(m_Time)) * (m_ModifiableAudioParameters[i].m_MaxValue - m_ModifiableAudioParameters[i].m_MinValue)) + m_ModifiableAudioParameters[i].m_MinValue).ToString());
                                // Example: min -80, max 0 and a curve value of 0.25 give 0.25 * 80
                                // - 80 = -60. SetFloat returns false when the mixer exposes no
                                // parameter with that name.
                                if (m_AudioMixer.audioMixer.SetFloat(m_ModifiableAudioParameters[i].m_Name, (Mathf.Clamp01(m_ModifiableAudioParameters[i].m_Curve.Evaluate(m_Time)) * (m_ModifiableAudioParameters[i].m_MaxValue - m_ModifiableAudioParameters[i].m_MinValue)) + m_ModifiableAudioParameters[i].m_MinValue) == false)
                                {
                                    Debug.LogError(m_EventName + " : " + m_ModifiableAudioParameters[i].m_Name + " is not exposed on the mixer.");
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(m_EventName + " : " + e.Message);
                            }
                        }
                        else
                        {
                            m_ModifiableAudioParameters[i].m_IsOver = true;
                        }
                    }
                    // isOver stays true only if every parameter has finished; an empty list ends
                    // the event on the first playing frame.
                    isOver &= m_ModifiableAudioParameters[i].m_IsOver;
                }

                if (isOver)
                {
                    m_IsPlaying = false;
                    this.enabled = false;
                    SendAudioEnded();
                }
            }
        }

        /// <summary>
        /// Left empty, so the base class's OnDestroy is not called for this event.
        /// </summary>
        protected override void OnDestroy()
        {

        }

        public override void Play(Transform i_Transform = null)
        {
            base.Play();

            m_IsPlaying = true;
            this.enabled = true;
            // A resume keeps m_Time and the finished flags; a fresh start rewinds time and marks
            // every parameter as unfinished.
            if (Paused)
            {
                Paused = false;
            }
            else
            {
                m_Time = 0.0f;

                for( int i = 0; i < m_ModifiableAudioParameters.Count; i++)
                {
                    m_ModifiableAudioParameters[i].m_IsOver = false;
                }
            }
        }

        public override void Stop()
        {
            this.enabled = false;
            base.Stop();
            m_IsPlaying = false;
        }

        public override void Pause()
        {
            base.Pause();
            // Setting Paused is enough to halt Update, because IsPlaying checks it.
            Paused = true;
        }

        public override bool IsPlaying()
        {
            return m_IsPlaying && !Paused;
        }
        /// <summary>
        /// Parameter animations never loop.
        /// </summary>
        public override bool IsLooping()
        {
            return false;
        }

        /// <summary>
        /// Example: the name "vol_1" splits to the prefix "vol", giving -80 and 20. A name without
        /// an underscore uses the whole name as the prefix. An unknown prefix leaves the current
        /// min and max unchanged.
        /// </summary>
        public void GetParamMinMaxValues( ModifiableAudioParameter i_Param )
        {
            float[] values;
            string[] typeAndTime = i_Param.m_Name.Split('_');

            if (m_ParameterTypes.TryGetValue(typeAndTime[0], out values))
            {
                i_Param.m_MinValue = values[0];
                i_Param.m_MaxValue = values[1];
            }
            else
            {
                Debug.Log("Can't find paramater type : " + typeAndTime[0] + ".");
            }
        }

    }
}
