using UnityEngine;

// The game's button: a click sends its method name to its target (see EventSelectable).
// Not clickable while disabled, or while the component is not enabled.
public class EventButton : EventSelectable
{
    [SerializeField] private bool m_Disabled = false;

    public bool disabled
    {
        get { return m_Disabled; }
        set { m_Disabled = value; }
    }

    protected override bool IsInteractable()
    {
        return base.IsInteractable() && !m_Disabled;
    }
}
