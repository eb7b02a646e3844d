/*
 * Base class for the items of a scrolling list that ScrollHelper feeds with tap and drag events;
 * subclasses override the hooks. Drag start and end raise the static m_OnHandleBlocker with true
 * and then false. AllowDrag decides from the start position whether a drag should act on the item
 * rather than the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class BasePanel : MonoBehaviour
{
    public static System.Action<bool> m_OnHandleBlocker;

    public EventButton m_EventButton = null;
    public System.Action m_OnNotificationClear;
    public RectTransform m_PositionNew;
    public Image m_Lock;
    public Text m_LockText;
    public Image m_BG;

    protected GameObject m_IconNew;
    protected Vector3 m_StartPosition = Vector3.zero;
    /// <summary>
    /// -1 means undecided, 1 means the item drag was accepted and 0 means it was rejected.
    /// </summary>
    private int m_DragState = -1;

    public virtual void Start()
    {
        m_EventButton = GetComponentInChildren<EventButton>();
    }

    public virtual void DragStart( PointerEventData i_Data )
    {
        m_StartPosition = i_Data.position;
        m_DragState = -1;

        if( m_OnHandleBlocker != null )
        {
            m_OnHandleBlocker( true );
        }
    }

    public virtual void Tap(){}

    public virtual void MouseDown( PointerEventData i_Data ){}

    public virtual bool Drag( PointerEventData i_Data )
    {
        return true;
    }

    public virtual void DragEnd( PointerEventData i_Data )
    {
        if( m_OnHandleBlocker != null )
        {
            m_OnHandleBlocker( false );
        }
    }
        

    public virtual bool AllowDrag( Vector3 position )
    {
        float dx = position.x - m_StartPosition.x;
        float dy = position.y - m_StartPosition.y;
      
        // Small movements leave m_DragState undecided, so the decision waits until the pointer has
        // moved at least 3 pixels vertically.
        if ((dx == 0) || (Mathf.Abs(dy) < 3f) )
        {
            return false;
        }

        // Accepts mostly upward moves, since screen y grows upward: dx 10, dy 5 passes because 10
        // < 20, while dx 30, dy 5 fails.
        if( ( Mathf.Abs(dx)  < Mathf.Abs(dy) *4 && dy > 0 ) )
        {
            // This holds whenever the state is not 0, so once a check rejects the drag, every
            // later check returns false until DragStart resets the state.
            if ((m_DragState != 0) || (m_DragState == -1))
            {
                m_DragState = 1;
                return true;
            }
        }

        m_DragState = 0;
        return false;
    }

    public IEnumerator EnableAfterDelay( GameObject i_GO, float i_Delay )
    {
        float time = 0;

        while( time < i_Delay )
        {
            time += Time.deltaTime;
            yield return null;
        }

        i_GO.SetActive( true );
    }
}
