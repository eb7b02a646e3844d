/*
 * Wraps Unity's pointer and drag callbacks in public delegates that other scripts assign, and
 * passes each PointerEventData through unchanged. Every handler first runs CheckMultiTouch, so
 * unless multi-touch is enabled only the mouse and the first touch are reported. OnPointerDown
 * records the time, position and event data. Update then fires Press_Evt every frame until
 * OnPointerUp clears that state. OnPointerClick reports a tap only when the release is close to
 * the press in both distance and time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class FingerInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Tap limits: within 100 units of the press, compared squared against 10000, and within 0.2
    /// seconds of scaled game time.
    /// </summary>
    public const float MaxTapDistance = 100.0f;
    public const float MaxTapTime = 0.2f;

    public System.Action<PointerEventData> Tap_Evt;
    public System.Action<PointerEventData> Down_Evt;
    public System.Action<PointerEventData> Up_Evt;
    public System.Action<PointerEventData> BeginDrag_Evt;
    public System.Action<PointerEventData> Drag_Evt;
    public System.Action<PointerEventData> EndDrag_Evt;
    public System.Action<PointerEventData> Press_Evt;

    /// <summary>
    /// When false, every handler ignores events with pointerId 1 or higher.
    /// </summary>
    public bool m_IsMultiTouch = false;

    private Vector2 m_DownPosition;
    private float m_DownTime;
    private bool m_PointerDown;
    /// <summary>
    /// Set from the down event and passed to Press_Evt on each frame while the pointer is held; it
    /// is null after release.
    /// </summary>
    private PointerEventData m_PointerData;

    #region unity func
    void Update()
    {
        if(m_PointerDown && Press_Evt != null)
        {
            Press_Evt(m_PointerData);
        }
    }
    #endregion

    #region IPointerDownHandler
    public void OnPointerDown(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
            return;

        m_DownTime = Time.time;
        m_DownPosition = i_EventData.position;

        m_PointerDown = true;
        m_PointerData = i_EventData;

        if (Down_Evt != null)
        {
            Down_Evt(i_EventData);
        }
    }

    #endregion

    #region IPointerUpHandler
    public void OnPointerUp(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
            return;

        m_PointerDown = false;
        m_PointerData = null;

        if (Up_Evt != null)
        {
            Up_Evt(i_EventData);
        }
    }
    #endregion

    #region IPointerClickHandler
    public void OnPointerClick(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
            return;

        // Example: a release 60 units away after 0.15 s gives 3600 ≤ 10000 and 0.15 ≤ 0.2, so
        // Tap_Evt fires; after 0.25 s it does not.
        if (((i_EventData.position - m_DownPosition).sqrMagnitude <= (MaxTapDistance * MaxTapDistance)) &&
            (Time.time - m_DownTime <= MaxTapTime))
        {
            if (Tap_Evt != null)
            {
                Tap_Evt(i_EventData);
            }
        }
    }
    #endregion

    #region IBeginDragHandler
    public void OnBeginDrag(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
            return;

        if (BeginDrag_Evt != null)
        {
            BeginDrag_Evt(i_EventData);
        }
    }
    #endregion

    #region IDragHandler
    public void OnDrag(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
            return;

        if (Drag_Evt != null)
        {
            Drag_Evt(i_EventData);
        }
    }
    #endregion

    #region IEndDragHandler
    public void OnEndDrag(PointerEventData i_EventData)
    {
        if (!CheckMultiTouch(i_EventData))
            return;

        if (EndDrag_Evt != null)
        {
            EndDrag_Evt(i_EventData);
        }
    }
    #endregion

    public bool CheckMultiTouch(PointerEventData i_EventData)
    {
        // Mouse pointers have negative ids and the first touch has id 0, so pointerId < 1 admits
        // exactly those.
        if (m_IsMultiTouch || (!m_IsMultiTouch && i_EventData.pointerId < 1))
            return true;

        return false;
    }
}
