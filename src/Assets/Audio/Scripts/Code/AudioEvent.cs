/*
 * Plays a single AudioSource clip as an audio event, tracking when it ends and following a target
 * transform while it plays. Play and PlayAtTime first resume a paused source. Otherwise, an
 * original whose sound is already playing and which allows multiple instances starts a clone taken
 * from the PoolManager pool registered in Start. Failing that, the base hook gets a chance, with
 * ForcePlay or ForcePlayAtTime as fallback. Update disables the component and source when the clip
 * finishes, sends the ended notice and hands clones back to the pool. Clones are recognised by
 * "Clone" in the GameObject name and are parented under their original, which mutes them with
 * itself and, when looping, stops them too.
 */
using UnityEngine;
using System;

namespace RenneVan
{
[RequireComponent( typeof( AudioSource ) )]
public class AudioEvent : AudioEventBase
{
    public AudioSource          m_MySource;
    private bool                m_ContainAudioSource = false;
    private bool                m_CreatePool = false;
    private Transform           m_TargetTransform;
    private Transform           m_MyTransform;

    /// <summary>
    /// Set in Awake when the GameObject name contains "Clone", as Unity's Instantiate names copies;
    /// clones return to the pool when they end and never create pools or spawn clones.
    /// </summary>
    [HideInInspector]
    public bool m_Clone;
    public bool m_AllowMultipleAudio;
    /// <summary>
    /// Pool size for clones; Start raises a value of 0 or less to 1.
    /// </summary>
    public int m_AudioInstanceMax;
    [HideInInspector]
    public float m_VolumeFactor = 1.0f;
    public float m_Volume = 1.0f;
    public float m_Pitch = 1.0f;
    public float m_Pan;

    private float m_SampleSecond;

    /// <summary>
    /// Muting forces the base volume to 0, so every volume computed from it is silent.
    /// </summary>
    public float Volume
    {
        get {                
            if(m_Mute ) {
                return 0;
            } else {
                return m_Volume;
            }
        }
    }


    protected override void Awake()
    {
        base.Awake();
        m_MyTransform = transform;
        // The source stays disabled until a play call enables it.
        if ( (m_MySource = GetComponent<AudioSource>()) != null)
        {
            m_ContainAudioSource = true;
            enabled = true;
            m_MySource.enabled = false;
        }
        if(gameObject.name.Contains("Clone"))
        {
            m_Clone = true;
        }

        // Samples per second of the clip, e.g. 441000 samples over 10 s gives 44100; Awake needs a
        // clip on the source for this.
        m_SampleSecond = m_MySource.clip.samples / m_MySource.clip.length;
    }

    void Start()
    {
        // The component stays enabled only if the source is already playing, so Update runs only
        // while sound plays.
        if (m_MySource != null && m_MySource.isPlaying == false)
        {
            enabled = false;
        }

        if ( !m_Clone && m_AllowMultipleAudio ) {
			if( m_AudioInstanceMax <= 0) {
				m_AudioInstanceMax = 1;
			}
			// Registers this original GameObject as the prefab for a pool keyed by m_EventName.
			Singleton<PoolManager>.Instance.AddLoadedPrefabToPool(gameObject, m_EventName, null, m_AudioInstanceMax);
			m_CreatePool = true;
        }
    }

    protected void Update()
    {
        if (m_ContainAudioSource)
        {
            // Treats the clip as ended when the source stops or the playhead is within about
            // 0.0333 s of the end, one frame at 30 fps; at 44100 samples per second that is 1468
            // samples.
            if (m_MySource.isPlaying == false || m_MySource.timeSamples + (int)(m_SampleSecond * 0.0333f) >= m_MySource.clip.samples)
            {
                // Paused sources and looping clips are left running.
                if (Paused == false && IsLooping() == false)
                {
                    enabled = false;
                    m_MySource.enabled = false;
                    SendAudioEnded();
                    StopAndReturnToPool();
                }
            }

            if (m_MyTransform != null && m_TargetTransform != null)
            {
                // Keeps the emitter on the target each frame, so the sound follows a moving
                // transform.
                m_MyTransform.position = m_TargetTransform.position;
            }
        }
    }

    private void PoolOnStart()
    {
        enabled = false;
        m_MySource.enabled = false;
    }

    protected override void OnDestroy()
    {
        // Only an original that registered the pool removes it, and not once the PoolManager
        // singleton is already gone.
        if (m_Clone == false && m_AllowMultipleAudio && m_AudioInstanceMax > 0 && m_CreatePool == true && !Singleton<PoolManager>.IsDestroyed())
        {
            Singleton<PoolManager>.Instance.RemovePrefabFromPool(m_EventName, gameObject);
        }
    }

    /*
     * Play, PlayAtTime and Stop methodes are public. This mean that you can call them from outside and have the sound parameters (m_Volume, m_Pitch and m_Pan) updated in the Audio source.
     * Do not use ForcePlay() and ForceStop() if you are not sute.
     */
    public override void Play(Transform i_Transform = null)
    {
        // Resuming skips the transform update and the pool, so the sound continues where it was.
        if (Paused == true)
        {
            Paused = false;
            ResumeSound();
            return;
        }

        m_TargetTransform = ( i_Transform != null )?i_Transform : m_MyTransform;

        transform.position = m_TargetTransform.position;

        // If this original is already playing, a pooled clone takes the new play and the original
        // is left as it is.
        if (PlayFromPool(m_TargetTransform))
        {
            return;
        }

        base.Play(m_TargetTransform);

        // A false hook result means nothing handled the play, so the source is started here.
        if (SendAudioHookPlay() == false)
        {
            ForcePlay();
        }
    }

    /* This methode is forcibly play the audio attach to the AudioSource
        * Do not call it directly, you must use the Play function instead!
        */
    public void ForcePlay()
    {
        if (m_ContainAudioSource)
        {
            m_VolumeFactor = 1.0f;
            // Applies the stored volume, pitch and pan before playing, discarding any earlier
            // SetVolume factor.
            m_MySource.volume = Volume;
            m_MySource.pitch = m_Pitch;
            m_MySource.panStereo = m_Pan;
            enabled = true;
            m_MySource.enabled = true;
            // Listeners are notified before the source actually starts.
            SendAudioPlay();
            m_MySource.Play();
        }
    }


    public override void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0.0f)
    {
        if (Paused == true)
        {
            Paused = false;
            ResumeSound();
            return;
        }

        m_TargetTransform = (i_Transform != null) ? i_Transform : m_MyTransform;

        transform.position = m_TargetTransform.position;

        if (PlayFromPool(m_TargetTransform, i_StartTime))
        {
            return;
        }

        base.PlayAtTime(m_TargetTransform, i_StartTime);

        if (SendAudioHookPlayAtTime() == false)
        {
            ForcePlayAtTime(i_StartTime);
        }
    }

    /* This methode is forcibly play the audio attach to the AudioSource
        * Do not call it directly, you must use the Play function instead!
        */
    public void ForcePlayAtTime(float i_StartTime = 0.0f)
    {
        if (m_ContainAudioSource)
        {
            m_VolumeFactor = 1.0f;
            m_MySource.volume = Volume;
            m_MySource.pitch = m_Pitch;
            m_MySource.panStereo = m_Pan;
            enabled = true;
            m_MySource.enabled = true;
            SendAudioPlayAtTime();
            m_MySource.Play();
            // The start time is set after Play has started the source.
            m_MySource.time = i_StartTime;
        }
    }

    public override void Stop()
    {
        base.Stop();

        // Stopping a looping original also stops each of its in-use clones.
        if (m_Clone == false && m_ContainAudioSource && m_MySource.loop)
        {
            StopAllSounds();
        }

        if (SendAudioStop() == false)
        {
            ForceStop();
        }
    }

    public override void Pause()
    {
        base.Pause();

        // Only a source that is actually playing is paused; otherwise Paused is left as it was.
        if (m_ContainAudioSource && m_MySource.isPlaying)
        {
            m_MySource.Pause();
            Paused = true;
        }
    }

    /// <summary>
    /// Same teardown as ForceStop, without stopping the clones of a looping original.
    /// </summary>
    public void StopFromFX()
    {
        if (m_ContainAudioSource)
        {
            m_MySource.Stop();
            Paused = false;
            enabled = false;
            m_MySource.enabled = false;
            SendAudioEnded();
        }      
        StopAndReturnToPool();
    }

    /* This methode is forcibly stop the audio attach to the AudioSource
     * Do not call it directly, you must you the Stop function instead!
     */
    public void ForceStop()
    {
        if (m_ContainAudioSource)
        {
            m_MySource.Stop();
            Paused = false;
            enabled = false;
            m_MySource.enabled = false;        
            SendAudioEnded();
        }
        StopAndReturnToPool();
        if (m_Clone == false && m_ContainAudioSource && m_MySource.loop)
        {
            StopAllSounds();
        }
    }

    /*
     * Return true if the audio is current playing sound.
     */
    public override bool IsPlaying()
    {
        if (m_ContainAudioSource)
        {
            // A paused source still counts as playing, so PlayFromPool and the blend container
            // treat it as active.
            return m_MySource.isPlaying || Paused;
        }
        return false;
    }

    public override bool IsLooping()
    {
        if (m_ContainAudioSource)
        {
            return m_MySource.loop;
        }
        return false;
    }

    public override void SetVolume(float i_Volume)
    {
        m_VolumeFactor = i_Volume;
        base.SetVolume(i_Volume);

        if (m_ContainAudioSource)
        {
            // -1 means no factor, and the source gets Volume as is. Otherwise, for example,
            // m_Volume 0.8 with factor 0.5 gives 0.4; while muted both cases give 0.
            if (i_Volume != -1f)
            {
                m_MySource.volume = i_Volume * Volume;
            }
            else
            {
                m_MySource.volume = Volume;
            }
        }
    }

    public override void SetTime(float i_Time)
    {
        base.SetTime(i_Time);

        if (m_ContainAudioSource)
        {
            m_MySource.time = i_Time;
        }
    }

    public override void Mute(bool i_Enable)
    {
        base.Mute(i_Enable);
        if (m_ContainAudioSource)
        {
            m_MySource.mute = i_Enable;

            if (i_Enable)
            {
                SetVolume(0.0f);
            }else
            {
                SetVolume(1.0f);
            }
            // Propagates to each direct child, which assumes every child carries an AudioEvent, as
            // the clones parented by PlayFromPool do.
            if (m_Clone == false)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).GetComponent<AudioEvent>().Mute(i_Enable);
                }
            }
        }
    }

    private void ResumeSound() {
        if (m_ContainAudioSource)
        {
            m_MySource.Play();
        }
    }

    private void StopAndReturnToPool()
    {
        // Originals are never pooled; only clones go back.
        if (m_Clone == true)
        {
            Singleton<PoolManager>.Instance.PoolObject(gameObject);
        }
    }

    private bool PlayFromPool(Transform i_Transform = null, float? i_StartTime = null)
    {
        // Only an original that is already sounding and allows multiple instances spawns a clone.
        if (m_Clone == false && IsPlaying() && m_AllowMultipleAudio)
        {
            

            GameObject clone = Singleton<PoolManager>.Instance.GetObjectForType(m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);

            if (clone == null) {
                // With no free pooled object, the first in-use clone the pool reports is
                // force-stopped to free a slot, and the request is retried.
                clone = Singleton<PoolManager>.Instance.GetUsePoolFirstObject(m_EventName);
                if (clone != null) {
                    clone.GetComponent<AudioEvent>().ForceStop();
                }
                clone = Singleton<PoolManager>.Instance.GetObjectForType(m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);
            }
            
            if ( clone != null ) {
                AudioEvent audioClone = clone.GetComponent<AudioEvent>();
                // The clone copies the original's mute state and is parented under it so later
                // Mute calls reach it.
                audioClone.Mute(m_MySource.mute);
                clone.transform.SetParent(transform);
                // A start time marks a PlayAtTime request, so the clone is started the same way.
                if (i_StartTime.HasValue) {
                    audioClone.PlayAtTime(i_Transform, i_StartTime.Value);
                } else {
                    audioClone.Play(i_Transform);
                }
            }

            // Returns true even when no clone was obtained, so the original is never restarted
            // over its running sound.
            return true;
        }
        return false;
    }

    private void StopAllSounds()
    {
        if (m_Clone == false && m_AllowMultipleAudio)
        {
            // Each in-use clone is stopped through the same hook-or-ForceStop path as any other
            // stop.
            GameObject[] clones = Singleton<PoolManager>.Instance.GetUsePoolObject(m_EventName);
            if (clones != null)
            {
                foreach (GameObject go in clones)
                {
                    go.GetComponent<AudioEvent>().Stop();
                }
            }
        }
    }
}
}
