using UnityEngine;

// A page dot of TutorialPopup: the "on" graphic for the current page, the "off" one otherwise.
public class PageIndicator : MonoBehaviour
{
    public GameObject m_On;
    public GameObject m_Off;

    public void SetState(bool i_Active)
    {
        if (m_On != null)
        {
            m_On.SetActive(i_Active);
        }

        if (m_Off != null)
        {
            m_Off.SetActive(!i_Active);
        }
    }
}
