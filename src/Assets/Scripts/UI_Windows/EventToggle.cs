using UnityEngine;

// The game's toggle: a click flips it (or, in a group, turns it on and the others off) and sends its method.
// Setting toggled from code only changes the state and its graphics, it sends nothing.
public class EventToggle : EventSelectable
{
    public EventToggleGroup m_Group = null;
    public GameObject m_OnGraphic = null;
    public GameObject m_OffGraphic = null;

    [SerializeField] private bool m_Toggled = false;

    public bool toggled
    {
        get { return m_Toggled; }
        set
        {
            m_Toggled = value;
            UpdateGraphics();
        }
    }

    private void Awake()
    {
        // The Contains check keeps a toggle already listed in the group's inspector list from
        // being added a second time.
        if (m_Group != null && !m_Group.m_Toggles.Contains(this))
        {
            m_Group.m_Toggles.Add(this);
        }

        // The graphics follow the serialized state from the start, without any click.
        UpdateGraphics();
    }

    protected override void Click()
    {
        if (m_Group != null)
        {
            m_Group.SetToggled(this);
        }
        else
        {
            toggled = !m_Toggled;
        }

        // In a group, clicking a toggle that is already on leaves it on but still sends its
        // method.
        SendClick();
    }

    private void UpdateGraphics()
    {
        if (m_OnGraphic != null)
        {
            m_OnGraphic.SetActive(m_Toggled);
        }

        if (m_OffGraphic != null)
        {
            m_OffGraphic.SetActive(!m_Toggled);
        }
    }
}
