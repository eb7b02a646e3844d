/*
 * Forwards Unity EventSystem pointer and drag events from a scroll area to the BasePanel that owns
 * the pressed object, found by searching up from the raycast hit. OnPointerDown records which
 * panel was pressed and when and where; the click and drag handlers then pass events to that
 * panel, and OnEndDrag clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollHelper : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerClickHandler
{
    private BasePanel m_Panel;
    private Vector2     m_DownPosition;
    private float       m_DownTime;
    public const float  MaxTapDistance = 100;
    public const float  MaxTapTime = 0.2f;

    public void OnPointerDown( PointerEventData i_Data )
    {
        m_Panel = i_Data.pointerPressRaycast.gameObject.GetComponentInParent<BasePanel>();
        m_DownTime = Time.time;
        m_DownPosition = i_Data.position;
    }

    public void OnPointerClick( PointerEventData i_EventData )
    {
        if( m_Panel != null )
            m_Panel.MouseDown( i_EventData );

        // sqrMagnitude is the squared distance, so 100 allows 10 pixels of movement, and the
        // release must come within 0.2 s of the press.
        if ((i_EventData.position - m_DownPosition).sqrMagnitude <= MaxTapDistance && (Time.time - m_DownTime) <= MaxTapTime && m_Panel != null )
        {
            m_Panel.Tap();
        }
    }

    public virtual void OnBeginDrag( PointerEventData i_Data )
    {
        // Any drag still held by the previous panel is ended first, so no panel is left mid-drag
        // when a new one starts.
        if( m_Panel != null )
            m_Panel.DragEnd( i_Data );

        m_Panel = i_Data.pointerPressRaycast.gameObject.GetComponentInParent<BasePanel>();

        if( m_Panel != null )
            m_Panel.DragStart( i_Data );
    }

    public virtual void OnDrag( PointerEventData i_Data )
    {
        if( m_Panel != null )
            m_Panel.Drag( i_Data );
    }

    public virtual void OnEndDrag( PointerEventData i_Data )
    {
        if( m_Panel != null )
            m_Panel.DragEnd( i_Data );

        m_Panel = null;
    }
}
