using System.Collections.Generic;
using UnityEngine;

// Radio group of EventToggles: one is on at a time.
public class EventToggleGroup : MonoBehaviour
{
    public List<EventToggle> m_Toggles = new List<EventToggle>();

    public void SetToggled(EventToggle i_Toggle)
    {
        foreach (EventToggle l_Toggle in m_Toggles)
        {
            // Every listed toggle other than i_Toggle goes off, so passing null turns them all
            // off.
            l_Toggle.toggled = l_Toggle == i_Toggle;
        }
    }
}
