/*
 * Shows a title, a message and an optional 3D icon in a popup. Show keeps the values in static
 * fields and asks WindowManager to open the popup. The new instance's Awake then reads them back
 * through SetInfoPopup and clears the title and message. m_CallbackEnd, if set, runs when the
 * popup object is destroyed.
 */
using ZenviTro;
using DaltaZo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HorseMessagePopup : Window
{
    [Header("Message")]
    public Text m_TitleLabel;
    public Text m_MessageLabel;
    public Transform m_3DIcon;

    public Action m_CallbackEnd;

    static string m_Message = null;
    static string m_Title = null;
    static ResourcesAsset m_3D = null;

    protected override void Awake()
    {
        base.Awake();

        // Only the title is tested as the marker that Show left data for this instance.
        if(m_Title != null)
        {
            SetInfoPopup(m_Title, m_Message, m_3D);
            m_Message = null;
            m_Title = null;
        }
    }

    void OnDestroy()
    {
        if (m_CallbackEnd != null)
        {
            m_CallbackEnd();
        }
    }

    /// Buttons Events
    public void OnClick_Resume()
    {
        this.Close(false);
    }

    /// Popup
    public void SetInfoPopup(string i_Title, string i_Message, ResourcesAsset i_3D = null)
    {
        m_TitleLabel.text = i_Title;

        // to make a clear space between messages
        i_Message = i_Message.Replace(". ", ". \n \n");

        // After the Replace, "Feed him. Then ride." shows as two paragraphs with a blank line
        // between them; a final period with no space after it is left as it is.
        m_MessageLabel.text = i_Message;

        if (i_3D != null)
        {
            SetIcon(i_3D);
        }
    }

    public static void Show(string i_Title, string i_Message, ResourcesAsset i_3D = null)
    {
        m_Title = i_Title;
        m_Message = i_Message;
        m_3D = i_3D;
        WindowManager.Instance.AddWindow(WindowID.ID.HorseMessagePopup);
    }

    public void SetIcon(ResourcesAsset i_3dPrefab)
    {
        // The prefab is instantiated and its IconInfo applies it to m_3DIcon; if IconInfo is
        // missing, only an error is logged and the new object is not destroyed here.
        var l_3dGo = i_3dPrefab.Instantiate<GameObject>();
        var l_iconInfo = l_3dGo.GetComponent<IconInfo>();
        if (l_iconInfo != null)
        {
            l_iconInfo.Apply(m_3DIcon);
        }
        else
        {
            Debug.LogError("Object must have the IconInfo Component : " + l_3dGo);
        }
    }
}
