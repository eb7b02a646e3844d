using UnityEngine;
using UnityEngine.EventSystems;
using ZenviTro;

// Base of the game's buttons and toggles. Pressed on pointer down, clicked on pointer up when the pointer
// did not drag; a click sends m_Method to m_Target (or to the window it sits in), as wired in the inspector.
public class EventSelectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static EventSelectable m_CurrentButton = null;

    public GameObject m_Target = null;
    public string m_Method = "";

    private bool m_Pressed = false;

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (!IsInteractable())
        {
            return;
        }

        if (m_CurrentButton != null)
        {
            m_CurrentButton.m_Pressed = false;
        }

        m_Pressed = true;
        m_CurrentButton = this;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // After a drag the press stays pending: ButtonScrollHelper releases it again when the drag was short.
        if (!m_Pressed || eventData.dragging)
        {
            return;
        }

        m_Pressed = false;
        if (m_CurrentButton == this)
        {
            m_CurrentButton = null;
        }

        if (IsInteractable())
        {
            Click();
        }
    }

    protected virtual bool IsInteractable()
    {
        return enabled && gameObject.activeInHierarchy;
    }

    protected virtual void Click()
    {
        SendClick();
    }

    protected void SendClick()
    {
        if (string.IsNullOrEmpty(m_Method))
        {
            return;
        }

        GameObject l_Target = m_Target;
        if (l_Target == null)
        {
            Window l_Window = GetComponentInParent<Window>();
            l_Target = l_Window != null ? l_Window.gameObject : gameObject;
        }

        l_Target.SendMessage(m_Method, SendMessageOptions.DontRequireReceiver);
    }
}
