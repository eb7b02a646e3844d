/*
 * Keeps two on/off audio settings as 1 or 0 in PlayerPrefs and pushes them into the master mixer.
 * Each setter saves at once and then reapplies both settings. Start applies the stored values, so
 * the mixer matches the saved choices from the first frame on.
 */
using UnityEngine;
using RenneVan;

// The player's audio options, kept between runs in PlayerPrefs. A switched-off option silences its group
// through the master mixer's volume parameter (AudioManager.m_MusicVolumeParameter / m_SFXVolumeParameter).
public class OptionsManager : Singleton<OptionsManager>
{
    private const string MUSIC_KEY = "Options_MusicActive";
    private const string SOUNDS_KEY = "Options_SoundsActive";
    private const float VOLUME_ON = 0f;
    private const float VOLUME_OFF = -80f;

    public bool MusicActive
    {
        get
        {
            // A missing key reads as 1, so music starts switched on for a new player.
            return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Apply();
        }
    }

    public bool SoundsActive
    {
        get
        {
            return PlayerPrefs.GetInt(SOUNDS_KEY, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(SOUNDS_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Apply();
        }
    }

    public override void Awake()
    {
        m_DontDestroyOnLoad = true;
        base.Awake();
    }

    private void Start()
    {
        Apply();
    }

    private void Apply()
    {
        AudioManager l_Audio = AudioManager.Instance;
        if (l_Audio.MainMixer == null)
        {
            Debug.LogWarning("OptionsManager: no master mixer to apply the audio options to");
            return;
        }
        // The non-short-circuit | runs both SetFloat calls, so sounds are still set when the music
        // parameter is missing. 0 dB leaves a group at full level, and -80 dB is the bottom of the
        // mixer's range.
        if (!l_Audio.MainMixer.SetFloat(l_Audio.m_MusicVolumeParameter, MusicActive ? VOLUME_ON : VOLUME_OFF) | !l_Audio.MainMixer.SetFloat(l_Audio.m_SFXVolumeParameter, SoundsActive ? VOLUME_ON : VOLUME_OFF))
        {
            Debug.LogWarning("OptionsManager: the master mixer does not expose " + l_Audio.m_MusicVolumeParameter + " or " + l_Audio.m_SFXVolumeParameter);
        }
    }
}
