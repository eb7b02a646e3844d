/*
 * Settings popup: Awake localizes the labels, and Start sets the music and sound toggles from
 * OptionsManager. The buttons flip those options, or open the full tutorial or the credits window
 * and then close this popup. The credits window reopens this popup when it exits.
 */
using ZenviTro;
using DaltaZo;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : Window
{
    [Header("Settings")]
    public EventToggle m_MusicToggle;
    public EventToggle m_SoundToggle;
    [Header("Localization")]
    public Text m_TitleLabel;
    public Text m_HelpLabel;
    public Text m_CreditsLabel;

    protected override void Awake()
    {
        base.Awake();

        // Localization
        m_TitleLabel.text = LocalizationManager.Instance.GetString(LocID.id_Settings_Title);
        m_HelpLabel.text = LocalizationManager.Instance.GetString(LocID.id_Settings_Help);
        m_CreditsLabel.text = LocalizationManager.Instance.GetString(LocID.id_Settings_Credits);
    }

    private void Start()
    {
        // This runs in Start, after Awake, so the toggles match the stored options before any
        // click.
        m_MusicToggle.toggled = (OptionsManager.Instance.MusicActive);
        m_SoundToggle.toggled = (OptionsManager.Instance.SoundsActive);
    }

    void OnClickBack()
    {
        this.Close(false);
    }

    void OnClickHelp()
    {
        TutorialManager.Instance.ShowTutorial(TutorialId.ALL, true, 0.2f);

        this.Close(false);
    }

    void OnClickCredits()
    {
        // The credits window is added before this popup closes itself; its back handler adds
        // SettingsPopup again.
        WindowManager.Instance.AddWindow(DaltaZo.WindowID.ID.CreditsWindow);
        this.Close(false);
    }

    void OnClickMusic()
    {
        // The click inverts the stored flag rather than reading the toggle, so the two stay in
        // step only because Start made them equal.
        OptionsManager.Instance.MusicActive = !OptionsManager.Instance.MusicActive;
    }

    void OnClickSound()
    {
        OptionsManager.Instance.SoundsActive = !OptionsManager.Instance.SoundsActive;
    }
}
