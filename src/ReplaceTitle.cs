/*
 * At start, shows the current language's title logo and moves the object up by that language's
 * offset, if language info exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplaceTitle : MonoBehaviour
{
    private void Start()
    {
        LocalizationManager.AvailableLanguage l_Info = Singleton<LocalizationManager>.Instance.GetLanguageInfo();

        if (l_Info != null)
        {
            GetComponent<Image>().sprite = l_Info.m_TitleLogo.Load<Sprite>();
            transform.position += Vector3.up * l_Info.m_YMove;
        }
    }
}
