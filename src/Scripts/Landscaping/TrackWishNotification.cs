/*
 * A HUD notification bound to a horse; clicking it plays a sound and calls the horse's ClickHorse
 * with no pointer data.
 */
using RenneVan;
using UnityEngine;

public class TrackWishNotification : HUDNotification
{
    private LandscapingHorse m_Horse;

    public void Initialize(LandscapingHorse i_Horse)
    {
        this.m_Horse = i_Horse;
    }

    public void ClickNotification()
    {
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_wish_press, null);
        this.m_Horse.ClickHorse(null);
    }
}
