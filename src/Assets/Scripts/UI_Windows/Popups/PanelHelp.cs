/*
 * Fills a help page from a HelpInfo and skips any unassigned UI field. Title and text go through
 * LocalizationManager when Enum.TryParse reads them as a LocID, which also accepts a plain number,
 * and are shown as written otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// A page of TutorialPopup: title, text and picture of a HelpInfo.
public class PanelHelp : MonoBehaviour
{
    public Text m_Title;
    public Text m_Text;
    public Image m_Image;

    public void Init(HelpInfo i_Info)
    {
        if (i_Info == null)
        {
            return;
        }

        if (m_Title != null)
        {
            m_Title.text = Localize(i_Info.m_Title);
        }

        if (m_Text != null)
        {
            m_Text.text = Localize(i_Info.m_Text);
        }

        if (m_Image != null && i_Info.m_Image != null)
        {
            Sprite l_Sprite = i_Info.m_Image.Load<Sprite>();
            // A sprite that does not load leaves the image's previous sprite in place.
            if (l_Sprite != null)
            {
                m_Image.sprite = l_Sprite;
            }
        }
    }

    private static string Localize(string i_Key)
    {
        LocID l_ID;
        if (!string.IsNullOrEmpty(i_Key) && Enum.TryParse(i_Key, out l_ID))
        {
            return Singleton<LocalizationManager>.Instance.GetString(l_ID);
        }
        return i_Key;
    }
}
