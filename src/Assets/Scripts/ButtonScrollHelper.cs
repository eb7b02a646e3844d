/*
 * Ends a short drag as a press release: it clears the dragging flag and sends OnPointerUp to
 * EventSelectable.m_CurrentButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonScrollHelper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private Vector2 m_StartPos;
    public float m_MaxDistance = 150;

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_StartPos = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The squared distance is compared directly, so the default 150 admits drags shorter than
        // about 12.2 units.
        if(Vector2.SqrMagnitude(m_StartPos - eventData.position) < m_MaxDistance)
        {
            eventData.dragging = false;
            if (EventSelectable.m_CurrentButton != null)
            {
                EventSelectable.m_CurrentButton.OnPointerUp(eventData);
            }
        }
    }
}
