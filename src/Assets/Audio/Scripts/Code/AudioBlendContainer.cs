/*
 * Crossfades a set of child audio events by a single blend power between 0 and 100. Each child
 * owns a power band with optional fade-in and fade-out curves. Whenever the power is applied,
 * every child inside its band is started and given a curve-scaled volume, and every child outside
 * it is silenced and stopped. Play sets the playing flag and applies the power, and Update
 * reapplies m_BlendPower every frame while playing. Pause, Stop, Mute and SetVolume pass the call
 * on to each non-null child, and m_ContainAudioSource, set once any group has children, gates
 * pausing, muting and how IsPlaying answers.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace RenneVan
{
[Serializable]
public class AudioBlendContainer : AudioEventBase
{
    [Serializable]
    public class AudioEventGroup
    {
        /// <summary>
        /// Upper end of the power scale, shared by every group; SetPower clamps to it and
        /// AjustBlendAudioEvents divides it into bands.
        /// </summary>
        public static float m_MaxPower = 100.0f;

        public string m_GroupName;
        public List<BlendAudioEvent> m_BlendAudioEvents = new List<BlendAudioEvent>();

        /// <summary>
        /// Splits 0..m_MaxPower into equal adjacent bands in list order, so with 4 events the bands
        /// are 0-25, 25-50, 50-75 and 75-100. Neighbouring bands share their edge value, and since
        /// the range test is inclusive both events are active at exactly that power. An empty list
        /// leaves nothing to divide, and the curves are not touched.
        /// </summary>
        public void AjustBlendAudioEvents()
        {
            //Anjust power value;
            for (int i = 0; i < m_BlendAudioEvents.Count; i++)
            {
                m_BlendAudioEvents[i].m_StartPower = Mathf.Clamp((((float)i) / ((float)m_BlendAudioEvents.Count)) * m_MaxPower, 0, m_MaxPower);
                m_BlendAudioEvents[i].m_EndPower = Mathf.Clamp((((float)(i + 1)) / ((float)m_BlendAudioEvents.Count)) * m_MaxPower, 0, m_MaxPower);
            }
        }
    }

    [Serializable]
    public class BlendAudioEvent
    {
        public AudioEventBase       m_AudioEvent;
        /// <summary>
        /// Band bounds in power units; the child plays only while the blend power lies within them,
        /// both ends included.
        /// </summary>
        public float                m_StartPower;
        public float                m_EndPower;
        /// <summary>
        /// A fade curve is used only when it has exactly two keys; its key times are read as power
        /// values, and the curve is evaluated at the current power to give a volume factor.
        /// </summary>
        public AnimationCurve       m_StartCurve = new AnimationCurve();
        public AnimationCurve       m_EndCurve = new AnimationCurve();
    }

    [SerializeField]
    public List<AudioEventGroup>    m_AudioEventGroupList = new List<AudioEventGroup>();
    /// <summary>
    /// Set true by CheckForAudioSource and never cleared in this class.
    /// </summary>
    private bool                    m_ContainAudioSource = false;

    private bool                    m_IsPlaying = false;
    /// <summary>
    /// Master volume multiplied into every curve value; -1 passed to SetVolume is stored as 1.
    /// </summary>
    private float                   m_Volume = 1.0f;
    /// <summary>
    /// Target power; it is public so it can be changed directly, and Update pushes it to the
    /// children on the next frame while playing.
    /// </summary>
    public float m_BlendPower;



    //*****************************************************************
    // Start FX by checking power value of content.
    //*****************************************************************
    protected override void Awake()
    {
        base.Awake();
        m_IsPlaying = false;
        // Scans the groups so m_ContainAudioSource is known before any Play, Pause or Mute.
        CheckForAudioSource();
    }

    protected override void OnDestroy()
    {

    }
    
    public override void Play(Transform i_Transform = null)
    {
        // A paused container only resumes its children and reapplies the power; base.Play is
        // skipped.
        if (Paused)
        {
            Paused = false;
            ResumeSound();
            return;
        }
        if (IsPlaying() == false)
        {
            if (m_IsPlaying == false)
            {
                // The flag must be true before SetPower, since SetPower returns early while
                // IsPlaying is false.
                m_IsPlaying = true;
            }
            SetPower(m_BlendPower);
        }
        base.Play(null);    // don't pass the transform
    }

    public void Update()
    {
          if( IsPlaying() ) {
            SetPower(m_BlendPower);
        }
    }

    public override void Stop()
    {
        // Clearing the flag first means a later Update no longer reapplies the power and restarts
        // children.
        m_IsPlaying = false;
        base.Stop();

        for (int i = 0; i < m_AudioEventGroupList.Count; i++)
        {
            for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
            {
                if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null && m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.IsPlaying())
                {
                    m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Stop();
                }
            }
        }
    }

    public override void Pause()
    {
        // Without any child events nothing is paused and Paused stays as it was.
        if (m_ContainAudioSource)
        {
            for (int i = 0; i < m_AudioEventGroupList.Count; i++)
            {
                for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                {
                    if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                    {
                        m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Pause();
                    }
                }
            }
            Paused = true;
        }
    }

    public override bool IsPlaying()
    {
        // A paused container counts as not playing, so Update stops reapplying the power until
        // Play resumes it.
        if (m_ContainAudioSource)
        {
            return !Paused && m_IsPlaying;
        }
        // Before any child has been found, this answers whether a group now has children, and sets
        // the flag when one does.
        return CheckForAudioSource();
    }

    public override void SetVolume(float i_Volume)
    {
        base.SetVolume(i_Volume);
        // -1 is taken as the default volume: it is stored as 1.0 but still forwarded unchanged to
        // the children.
        m_Volume = (i_Volume != -1f) ? i_Volume : 1.0f;
        // While muted only the stored volume changes; the children stay silent until unmuted.
        if (m_Mute == true)
        {
            return;
        }

        // These volumes are set directly; the next SetPower, at latest on the next Update while
        // playing, replaces them with curve value times m_Volume.
        for (int i = 0; i < m_AudioEventGroupList.Count; i++)
        {
            for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
            {
                if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                {
                    m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(i_Volume);
                }
            }
        }
    }

    //*****************************************************************
    // Set Power value to specifique BlendAudioEvent.
    //*****************************************************************
    public void    SetPower(float i_Power)
    {
        // The value is kept even when muted or not playing, so a later Play or unmute applies it;
        // for example 150 is stored as 100 and -5 as 0.
        m_BlendPower = Mathf.Clamp(i_Power, 0, AudioEventGroup.m_MaxPower);
        if (m_Mute == true || IsPlaying() == false)
        {
            return;
        }

        for (int i = 0; i < m_AudioEventGroupList.Count; i++)
        {
            for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
            {
                if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                {
                    UpdateBlendAudioEventVolume(m_AudioEventGroupList[i].m_BlendAudioEvents[j]);
                }
            }
        }
    }

    public override void Mute(bool i_Enable)
    {
        base.Mute(i_Enable);

        if (m_ContainAudioSource)
        {
            // Muting zeroes each child's volume; unmuting reapplies the blend power to rebuild the
            // volumes from the curves.
            if (i_Enable)
            {
                for (int i = 0; i < m_AudioEventGroupList.Count; i++)
                {
                    for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                    {
                        if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                        {
                            m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(0.0f);
                        }
                    }
                }
            }
            else
            {
                SetPower(m_BlendPower);
            }
        }
    }

    //*****************************************************************
    // Check connected current AudioEvent to AudioBlendContainer
    //*****************************************************************
    private bool CheckForAudioSource()
    {
        // True as soon as one group has at least one entry, even if that entry's event is null.
        for (int i = 0; i < m_AudioEventGroupList.Count; i++)
        {
            if( m_AudioEventGroupList[i].m_BlendAudioEvents.Count > 0 ) {
                m_ContainAudioSource = true;
                return true;
            }
        }
        return false;
    }

    //*****************************************************************
    // Update volume value for connected current AudioEvent
    //*****************************************************************
    private void UpdateBlendAudioEventVolume(BlendAudioEvent i_AudioEvent)
    {
        // Example: for band 25-50 with end curve keys at 40 and 50, power 45 sets the volume to
        // the end curve at 45 times m_Volume. At power 30, with no two-key start curve covering
        // it, the volume is m_Volume. At power 60 the child is silenced and stopped.
        if (IsInRange(m_BlendPower, i_AudioEvent.m_StartPower, i_AudioEvent.m_EndPower))
        {
            if (i_AudioEvent.m_AudioEvent.IsPlaying() == false)
            {
                i_AudioEvent.m_AudioEvent.Play(null);
            }

            // The end curve is tested first, so where both curves' key ranges cover the power the
            // end curve wins.
            if (i_AudioEvent.m_EndCurve.keys.Length == 2 && IsInRange(m_BlendPower, i_AudioEvent.m_EndCurve.keys[0].time, i_AudioEvent.m_EndCurve.keys[1].time))
            {
                i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_EndCurve.Evaluate(m_BlendPower) * m_Volume);
            }
            else if (i_AudioEvent.m_StartCurve.keys.Length == 2 && IsInRange(m_BlendPower, i_AudioEvent.m_StartCurve.keys[0].time, i_AudioEvent.m_StartCurve.keys[1].time))
            {
                i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_StartCurve.Evaluate(m_BlendPower) * m_Volume);
                Debug.Log(i_AudioEvent.m_AudioEvent.m_EventName + " | " + i_AudioEvent.m_StartCurve.Evaluate(m_BlendPower).ToString());
            }
            else
            {
                i_AudioEvent.m_AudioEvent.SetVolume(m_Volume);
            }
        }
        else
        {
            i_AudioEvent.m_AudioEvent.SetVolume(0.0f);
            if (i_AudioEvent.m_AudioEvent.IsPlaying())
            {
                i_AudioEvent.m_AudioEvent.Stop();
            }
        }
    }

    private bool IsInRange(float i_Value, float i_Min, float i_Max)
    {
        return i_Value >= i_Min && i_Value <= i_Max;
    }

    private void ResumeSound() {
        if (m_ContainAudioSource)
        {
            for (int i = 0; i < m_AudioEventGroupList.Count; i++)
            {
                for (int j = 0; j < m_AudioEventGroupList[i].m_BlendAudioEvents.Count; j++)
                {
                    if (m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
                    {
                        // Every non-null child is played, including those outside the current
                        // band; SetPower below then silences and stops those.
                        m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Play(null);
                    }
                }
            }
        }
        SetPower(m_BlendPower);
    }
}
}
