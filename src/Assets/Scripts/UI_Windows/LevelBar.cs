/*
 * Animates an experience bar for either landscaping or nurturing, fed by a callback registered
 * with GameplayManager. The first report sets the bar and level text directly. Later reports start
 * a timed fill from the current fraction to the new target, which Update advances; HandleXpGainFX
 * and DoLevelUp hold it while effects play. A fill that reaches 1 runs DoLevelUp, which resets the
 * bar, shows the level-up popup and then resumes filling towards the latest target through the
 * same callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using RenneVan;

public class LevelBar : MonoBehaviour
{
    public bool m_IsLandscaping;

    public TextMeshProUGUI m_Level;
    public Image m_Bar;
    public Image m_Icon;

    [Header ("FX")]
    [AnimatorParameter("m_AnimatorFX")]
    public string m_LevelUpTrigger;
    [AnimatorParameter("m_AnimatorFX")]
    public string m_ExpGainTrigger;
    public Animator m_AnimatorFX;
    public GameObject m_FXTip;

    public float m_IncrementSpeed     = 1.5f;
    public float m_DelayInEXPGain     = 0.5f;
    public float m_DelayLevelUP        = 0.6f;
    public float m_BarSizeMin   = 245f;
    public float m_BarSizeMax   = 512f;

    /// <summary>
    /// -1 means no fill is running; otherwise it holds the seconds elapsed in the current fill.
    /// </summary>
    private float m_Timer               = -1;
    private bool m_Initialized          = false;
    private bool m_Paused               = false;

    private int m_CurrentLevel;

    private int m_WantedLevel;
    private float m_WantedPerc;

    // Bar offset Anim
    private float m_PrevPerc;
    private float m_NextPerc;
    private float m_ReachValue;
    private float m_CurrentPercentage;
    private const float OFFSET_TIP_ANIM = 300;

    // XP Gain FX
    private bool m_ExpGainDelay = false;
    Vector2 m_OriginalSize;


    private void Awake()
    {
        m_OriginalSize = m_Bar.rectTransform.sizeDelta;

        if(m_IsLandscaping)
            Singleton<GameplayManager>.Instance.RegisterLandscapingCallback( UpdateExperience );
        else
            Singleton<GameplayManager>.Instance.RegisterNurturingCallback( UpdateExperience );
    }

    void OnDestroy()
    {
        if( Singleton<GameplayManager>.Exists() )
        {
            if( m_IsLandscaping )
                Singleton<GameplayManager>.Instance.UnregisterLandscapingCallback( UpdateExperience );
            else
                Singleton<GameplayManager>.Instance.UnregisterNurturingCallback( UpdateExperience );
        }
    }

    void UpdateExperience( int i_Level, float i_Perc )
    {
        if( m_Initialized )
        {
            m_WantedLevel = i_Level;
            m_WantedPerc = i_Perc;

            // A level-up on its way keeps its target: DoLevelUp goes on to the wanted values
            if( m_Timer != -1 && m_NextPerc == 1f && !m_Paused )
                return;

            m_PrevPerc = m_CurrentPercentage;

            // Only one level is advanced per fill: a gain of two levels fills to 1 twice, each
            // time through DoLevelUp, before settling on i_Perc.
            if( m_CurrentLevel != i_Level)
            {
                m_CurrentLevel++;
                m_NextPerc = 1f;
            }
            else
            {
                m_NextPerc = i_Perc;
            }

            if( m_NextPerc != m_PrevPerc)
            {
                m_Timer = 0f;
                // Fill duration is proportional to the distance: from 0.2 to 0.8 at speed 1.5
                // takes 1.5 × 0.6 = 0.9 s.
                m_ReachValue = m_IncrementSpeed * ( m_NextPerc - m_PrevPerc );
                if( !m_Paused)
                    StartCoroutine( HandleXpGainFX() );
            }
            else
            {
                m_Timer = -1;
            }
        }
        else
        {
            m_Initialized = true;
            MoveTip(i_Perc);

            // The number is shown unless the next level counts as the maximum, in which case the
            // localized max label replaces it.
            if( !Singleton<GameplayManager>.Instance.IsLevelMax( i_Level + 1) )
                m_Level.text = i_Level.ToString();
            else
                m_Level.text = Singleton<LocalizationManager>.Instance.GetString( LocID.id_Level_Max );

            m_CurrentLevel = i_Level;
        }
    }

    private void Update()
    {
        if( m_ExpGainDelay )
            return;

        if( m_Timer != -1 && !m_Paused)
        {
            m_Timer += Time.deltaTime;

            // m_Timer / m_ReachValue runs from 0 to 1 over the fill; Lerp clamps it, so the last
            // frame lands exactly on m_NextPerc.
            MoveTip( Mathf.Lerp( m_PrevPerc, m_NextPerc, m_Timer / m_ReachValue ) );

            if( m_Timer >= m_ReachValue )
            {

                // A full bar means this fill was a level-up. Otherwise the callback runs again
                // with the latest wanted values, which either starts a new fill towards a target
                // that changed mid-fill or sets m_Timer to -1.
                if( m_CurrentPercentage == 1)
                {
                    m_AnimatorFX.SetTrigger( m_LevelUpTrigger );
                    StartCoroutine( DoLevelUp() );
                }
                else
                {
                    UpdateExperience( m_WantedLevel, m_WantedPerc );
                }

            }
        }
    }

    public void MoveTip( float i_Fill )
    {
        m_CurrentPercentage = i_Fill;
        // Maps 0–1 onto the bar width: 0.5 gives 245 + 0.5 × 267 = 378.5 with the defaults.
        m_OriginalSize.x = m_CurrentPercentage * ( m_BarSizeMax - m_BarSizeMin) + m_BarSizeMin;
        m_Bar.rectTransform.sizeDelta = m_OriginalSize;

        if(m_CurrentPercentage > 0.1f)
            m_FXTip.SetActive (true);
        else
         m_FXTip.SetActive (false);

    }


    public IEnumerator HandleXpGainFX()
    {
        m_ExpGainDelay = true;


        if(m_CurrentPercentage >= 0.1)
            m_FXTip.gameObject.SetActive( true );

        // Waits one frame before firing the trigger, then keeps Update held for m_DelayInEXPGain
        // seconds.
        yield return null;

        m_AnimatorFX.SetTrigger( m_ExpGainTrigger );
        yield return new WaitForSeconds( m_DelayInEXPGain );

        m_ExpGainDelay = false;
    }

    public IEnumerator DoLevelUp()
    {
        // While paused, Update does not advance and UpdateExperience skips its early return, so
        // the call below can set up the next fill without starting it.
        m_Paused = true;

        m_FXTip.gameObject.SetActive( false );
        yield return new WaitForSeconds( m_DelayLevelUP );

        // m_CurrentLevel was already raised when the fill to 1 began, so only the text catches up
        // here.
        if( !Singleton<GameplayManager>.Instance.IsLevelMax( m_CurrentLevel+1 ) )
            m_Level.text = m_CurrentLevel.ToString();
        else
            m_Level.text = Singleton<LocalizationManager>.Instance.GetString( LocID.id_Level_Max );

        m_CurrentPercentage = 0;

        m_OriginalSize.x = m_BarSizeMin;
        m_Bar.rectTransform.sizeDelta = m_OriginalSize;

        // A blocked popup is left to the next window to show; the bar goes on as after a popup
        if( !Singleton<GameplayManager>.Instance.m_BlockLevelUpPopup )
        {
            AddLevelUpPopup( true, OnLevelUpFinished );

            if(Singleton<LandscapingManager>.Exists())
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_xp_landscape_levelup);
            else
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_xp_nurture_levelup);
        }

        // Prepares the fill towards the latest target. It stays held until OnLevelUpFinished
        // clears m_Paused, either as the popup's callback or at once below when the popup is
        // blocked.
        UpdateExperience( m_WantedLevel, m_WantedPerc );

        if( Singleton<GameplayManager>.Instance.m_BlockLevelUpPopup )
            OnLevelUpFinished();
    }

    public void AddLevelUpPopup( bool i_LevelUp, System.Action i_Callback )
    {
        Singleton<ZenviTro.WindowManager>.Instance.AddWindow( DaltaZo.WindowID.ID.LevelUpPopup );
        LevelUpPopup popup = Singleton<ZenviTro.WindowManager>.Instance.GetWindow( DaltaZo.WindowID.ID.LevelUpPopup ) as LevelUpPopup;
        popup.Setup( m_IsLandscaping, i_LevelUp, m_CurrentLevel, i_Callback );
    }

    public void OnLevelUpFinished()
    {
        m_Paused = false;

        // Unity's overloaded equality makes this false once the component is destroyed, so a popup
        // closing after the bar is gone starts no coroutine.
        if( this != null )
            StartCoroutine( HandleXpGainFX() );
    }

    private void OnClickLevelIcon()
    {
        AddLevelUpPopup(false, null);
    }
}
