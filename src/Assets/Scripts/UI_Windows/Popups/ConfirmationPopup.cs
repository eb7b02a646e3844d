/*
 * Shows a confirmation dialog and runs one stored callback when the popup is destroyed. LoadPopup
 * keeps the caller's LoadedCallback in a static field and asks WindowManager to add the popup.
 * Start then passes the new instance to that callback once, so the caller can set the texts and
 * the accept and cancel callbacks. Each button copies its callback into callbackEnd before asking
 * WindowManager to remove the popup, and OnDestroy invokes it.
 */
using ZenviTro;
using DaltaZo;
using UnityEngine;
using UnityEngine.UI;
public class ConfirmationPopup : Window
{
    public delegate void CallbackEnd();

    [Header("Confirmation")]
    public Text m_TitleLabel;
    public Text m_MessageLabel;
    public Text m_AcceptLabel;

    public CallbackEnd callbackEnd;
    public CallbackEnd callback_Accept;
    public CallbackEnd callback_Cancel;

    private void Start()
    {
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            // Clearing the static callback lets LoadPopup accept a new request; until then
            // LoadPopup returns false.
            m_LoadedCallback = null;
        }

        // localization
        m_AcceptLabel.text = LocalizationManager.Instance.GetString(LocID.id_TitleScreen_Quit_Accept);
    }

    private void OnDestroy()
    {
        if (callbackEnd != null)
        {
            callbackEnd();
        }
    }

    /// Buttons Events
    public void OnClick_Accept()
    {
        callbackEnd = callback_Accept;
        WindowManager.Instance.RemoveWindow(WindowID.ID.ConfirmationPopup);
    }

    public void OnClick_Cancel()
    {
        callbackEnd = callback_Cancel;
        WindowManager.Instance.RemoveWindow(WindowID.ID.ConfirmationPopup);
    }

    /// Popup
    public void SetInfoPopup(string _Title, string _message)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;
    }

    /// Static
    public delegate void LoadedCallback(ConfirmationPopup ao_Popup);

    static LoadedCallback m_LoadedCallback = null;
    public static bool LoadPopup(LoadedCallback ao_Callback)
    {
        // Refuses a second load while one is still waiting for Start, or once WindowManager
        // reports it is destroyed.
        if (m_LoadedCallback == null && WindowManager.IsDestroyed() == false)
        {
            m_LoadedCallback = ao_Callback;
            WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPopup);
            return true;
        }

        return false;
    }
}
