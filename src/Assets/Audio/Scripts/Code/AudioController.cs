/*
 * Indexes the AudioEventBase components under this object by AudioID_Global, parsing each event's
 * m_EventName as an enum name. Play, PlayAtTime, Stop, Pause, IsPlaying and IsLooping calls are
 * forwarded to the matching event. IDs with no registered event are ignored, and the two queries
 * return false for them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Null until Awake builds it, so the lookup methods need Awake to have run first.
    /// </summary>
    public Dictionary<AudioID_Global, AudioEventBase> m_AudioEvents;
    public string m_BankName = string.Empty;

    /// <summary>
    /// Awake will build the event dictionary with all the AudioEventBase found in the children.
    /// You can check the console to verify if all events are imported properly. 
    /// A complete import of all event will allow you to debug easly any problem with sound in your game.
    /// </summary>
    void Awake()
    {
        BuildEventsDic();
        // The component is disabled once the dictionary is built; the public lookups still work
        // while it is disabled.
        this.enabled = false;
    }

    /// <summary>
    /// Public Functions
    /// </summary>
    public void Play(AudioID_Global i_ID, Transform i_Transform = null)
    {
        AudioEventBase eventBase = null;
        if (m_AudioEvents.TryGetValue(i_ID, out eventBase))
        {
            eventBase.Play(i_Transform);
        }
    }

    public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform = null, float i_StartTime = 0.0f)
    {
        AudioEventBase eventBase = null;
        if (m_AudioEvents.TryGetValue(i_ID, out eventBase))
        {
            eventBase.PlayAtTime(i_Transform, i_StartTime);
        }
    }

    public void Stop(AudioID_Global i_ID)
    {
        AudioEventBase eventBase = null;
        if (m_AudioEvents.TryGetValue(i_ID, out eventBase))
        {
            eventBase.Stop();
        }
    }

    public void Pause(AudioID_Global i_ID)
    {
        AudioEventBase eventBase = null;
        if (m_AudioEvents.TryGetValue(i_ID, out eventBase))
        {
            eventBase.Pause();
        }
    }

    public bool IsPlaying(AudioID_Global i_ID)
    {
        AudioEventBase eventBase = null;
        if (m_AudioEvents.TryGetValue(i_ID, out eventBase))
        {
            return eventBase.IsPlaying();
        }
        return false;
    }

    public bool IsLooping(AudioID_Global i_ID)
    {
        AudioEventBase eventBase = null;
        if (m_AudioEvents.TryGetValue(i_ID, out eventBase))
        {
            return eventBase.IsLooping();
        }
        return false;
    }

    /// <summary>
    /// Private Functions
    /// </summary>
    private void BuildEventsDic()
    {
        if (m_AudioEvents != null)
        {
            m_AudioEvents.Clear();
        }
        else
        {
            m_AudioEvents = new Dictionary<AudioID_Global, AudioEventBase>();
        }

        //Add to the Dic
        AudioEventBase[] eventsFound = GetComponentsInChildren<AudioEventBase>();
        // GetComponentsInChildren also returns components on this GameObject itself and, by
        // default, skips inactive children.
        for (int i = 0; i < eventsFound.Length; ++i)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws for a name that is not an AudioID_Global
                // member, which the catch below reports.
                AudioID_Global eventID = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), eventsFound[i].m_EventName);
                // On a duplicate ID the first event found stays registered and later ones are only
                // logged.
                if (m_AudioEvents.TryAdd(eventID, eventsFound[i]) == false)
                {
                    Debug.LogError("Event " + eventsFound[i].m_EventName + " already exists in bank " + m_BankName + ", this one is left out.");
                }
            }
            catch
            {
                Debug.Log("Event " + eventsFound[i].m_EventName + " not find in AudioID_Global. ****** EXPORT AudioID_Global NOW ***********");
            }
        }
    }

    /// <summary>
    /// Rebuilds the dictionary so it matches the current children.
    /// </summary>
    public void ValueChangeInInspector()
    {
        BuildEventsDic();
    }
}
}
