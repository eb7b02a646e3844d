/*
 * Fills a popup for either the estate (landscaping) level or the horse (nurturing) level. In
 * level-up mode it grants rewards and shows Collect; otherwise it previews the next level with
 * Next and Back. Setup chooses which groups are visible, the titles, the level text and the reward
 * data for each panel from GameplayManager. When a level-up popup closes, it completes the
 * level-up tutorial, may ask for an app rating and may open a second instance as the
 * congratulations screen once both levels are at max. It then runs the caller's close callback and
 * refreshes notifications on the landscaping and nurturing windows that are open.
 */
using System;
using System.Collections.Generic;
using DaltaZo;
using UnityEngine;
using ZenviTro;
using RenneVan;

public class LevelUpPopup : Window
{
    [Header("Level Up")]
    public GameObject m_LandscapingLevel;
    public GameObject m_NurturingLevel;
    public GameObject m_Next;
    public GameObject m_Collect;
    public GameObject m_Back;
    public LevelPanel[] m_Panels = null;
    public GameObject m_FxRays;
    public GameObject m_FxSparkles;
    public GameObject m_LevelUpGroup;
    public GameObject m_LevelMaxGroup;

    /// <summary>
    /// Static hook that is invoked at the start of every Setup and is never cleared here, so its
    /// subscribers fire for each popup that is set up.
    /// </summary>
    public static Action m_CancelActions = null;

    [Header("Localization")]
    public TMPro.TextMeshProUGUI m_LandscapingLevelText;
    public TMPro.TextMeshProUGUI m_NurturingLevelText;
    public TMPro.TextMeshProUGUI m_TitleText;
    public TMPro.TextMeshProUGUI m_TitleMaxText;
    public TMPro.TextMeshProUGUI m_DescriptionMaxText;
    public TMPro.TextMeshProUGUI m_NextText;
    public TMPro.TextMeshProUGUI m_CollectText;

    private Action m_OnPopupClosed = null;
    private int m_Level = 0;
    private bool m_IsLevelUp = false;

    /// <summary>
    /// Lowest level at which the rate-this-app prompt can appear.
    /// </summary>
    private int m_RateThisAppMinimumLevel = 10;

    public void Setup(bool i_IsLandscaping, bool i_IsLevelUp, int i_Level, Action i_OnPopupClosed)
    {
        // Setup always starts from the regular level-up layout; SetupMaxLevel is the path that
        // switches to the max group.
        m_LevelMaxGroup.SetActive(false);
        m_LevelUpGroup.SetActive(true);

        if (m_CancelActions != null)
		{
			m_CancelActions ();	
		}

        // GameplayManager is told a level popup was shown before any reward or layout work is
        // done.
        GameplayManager.Instance.LevelPopupShown();

        m_OnPopupClosed = i_OnPopupClosed;

        m_CollectText.text = LocalizationManager.Instance.GetString(LocID.id_LevelUp_Collect);
        m_NextText.text = LocalizationManager.Instance.GetString(LocID.id_NextLevel);

        m_Level = i_Level;
        // Next and Back appear only in preview mode, and Collect appears only in level-up mode.
        m_Next.SetActive(!i_IsLevelUp);
        m_Collect.SetActive(i_IsLevelUp);
        m_Back.SetActive(!i_IsLevelUp);

        m_IsLevelUp = i_IsLevelUp;

		if (i_IsLevelUp)
		{
            m_TitleText.text = LocalizationManager.Instance.GetString(LocID.id_LevelUp_Title);

            // Rewards are granted as soon as Setup runs, not when Collect is pressed;
            // OnClickCollect only plays a sound and closes.
            if (!GameplayManager.Instance.IsLevelMax(i_Level))
            {
                GameplayManager.Instance.CollectRewards(m_Level);
            }
            else
            {
                GameplayManager.Instance.CollectRewardsMaxLevel(m_Level);
            }
		}
        else
        {
            m_FxSparkles.SetActive(false);
            m_FxRays.SetActive(false);
        }

        // If level i_Level + 1 is the max level, both labels show the localized max text instead
        // of the number.
        if (!GameplayManager.Instance.IsLevelMax(i_Level + 1))
        {
            m_LandscapingLevelText.text = i_Level.ToString();
            m_NurturingLevelText.text = i_Level.ToString();
        }
        else
        {
            m_LandscapingLevelText.text = LocalizationManager.Instance.GetString(LocID.id_Level_Max);
            m_NurturingLevelText.text = LocalizationManager.Instance.GetString(LocID.id_Level_Max);
        }

        if (i_IsLandscaping)
        {
            m_LandscapingLevel.SetActive(true);
            m_NurturingLevel.SetActive(false);

            if(!i_IsLevelUp)
            {
                m_TitleText.text = LocalizationManager.Instance.GetString(LocID.id_EstateLevel);
            }
        }
        else
        {
            m_NurturingLevel.SetActive(true);
            m_LandscapingLevel.SetActive(false);

            if (!i_IsLevelUp)
            {
                m_TitleText.text = LocalizationManager.Instance.GetString(LocID.id_HorseLevel);
            }
        }
        
        // Level-up mode checks the level just reached and preview mode checks the next one: a
        // level-up to 5 checks 5, while a preview at level 5 checks 6.
        if (!GameplayManager.Instance.IsLevelMax(i_IsLevelUp == true ? i_Level : i_Level + 1))
        {
            List<LevelData.Data> levelData = GameplayManager.Instance.GetLevelData();

            for (int i = 0; i < m_Panels.Length; i++)
            {
                if (i < levelData.Count)
                {
                    if (i_IsLevelUp)
                    {
                        // Level-up mode reads levelData[i_Level - 2] and preview mode reads
                        // levelData[i_Level - 1]; for level 5 these are entries 3 and 4. Each
                        // panel receives the same entry plus its own index, so a level-up needs
                        // i_Level of at least 2.
                        m_Panels[i].Setup(levelData[i_Level - 2], i);
                    }
                    else
                    {
                        m_Panels[i].Setup(levelData[i_Level - 1], i);
                    }
                }
                else
                {
                    // Panels whose index is at or above levelData.Count are removed rather than
                    // filled.
                    m_Panels[i].Remove();
                }
            }
        }
        else
        {
            List<string> foodIDs = GameplayManager.Instance.GetMaxLevelFoodIDs(i_IsLevelUp == true ? i_Level : i_Level + 1);

            for (int i = 0; i < m_Panels.Length; i++)
            {
                // foodIDs needs at least as many entries as there are panels, one food ID for
                // each.
                m_Panels[i].SetupMaxLevel(foodIDs[i]);
            }
        }
    }

    /// <summary>
    /// Called only from HandleMaxLevelPopup, on a newly added instance, to switch to the
    /// congratulations layout.
    /// </summary>
    void SetupMaxLevel()
    {
        m_LevelMaxGroup.SetActive(true);
        m_LevelUpGroup.SetActive(false);
        
        m_TitleMaxText.text = LocalizationManager.Instance.GetString(LocID.id_PopUp_Congratulations_Title);
        m_DescriptionMaxText.text = LocalizationManager.Instance.GetString(LocID.id_PopUp_Congratulations_Text);
    }
	
	void OnClickBack()
	{
		this.Close (false);
	}

	void OnClickCollect()
	{
        // Rewards were already granted in Setup, so this click only adds the sound before closing.
        AudioManager.Instance.Play(AudioID_Global.ui_reward_collect);
        this.Close (false);
	}

    void HandleMaxLevelPopup()
    {
        // GameplayManager's flag is set right after the popup opens, so the congratulations screen
        // appears at most once.
        if (GameplayManager.Instance.m_MaxLevelPopupShown == false)
        {
            if (GameplayManager.Instance.AreBothLevelMax())
            {
                // A new LevelUpPopup window is opened while this one is closing, and is then
                // fetched and cast so it can be switched to the max layout.
                WindowManager.Instance.AddWindow(WindowID.ID.LevelUpPopup);

                LevelUpPopup l_Menu = (LevelUpPopup)WindowManager.Instance.GetWindow(WindowID.ID.LevelUpPopup);

                l_Menu.SetupMaxLevel();

                GameplayManager.Instance.m_MaxLevelPopupShown = true;
            }
        }
    }

    void RateThisAppCallback(bool i_Done)
    {
        // Only a completed rating is recorded; otherwise the prompt can come back at a later
        // qualifying level.
        if(i_Done)
        {
            GameplayManager.Instance.m_RatedApp = true;
        }
    }

    protected override void WindowClosed()
    {
        base.WindowClosed();

        if (m_IsLevelUp)
        {
            TutorialManager.Instance.CompleteTutorial(TutorialId.LEVEL_UP);

            /// Rate this app popup
            string l_Ok = LocalizationManager.Instance.GetString(LocID.id_RateThisApp_Ok);
            string l_Cancel = LocalizationManager.Instance.GetString(LocID.id_RateThisApp_Cancel);

            // The prompt appears only if the app is not yet rated and the level is 10 or more and
            // even: levels 10, 12 and 14 qualify, while 8 and 11 do not. Empty localized button
            // labels fall back to "OK" and "Cancel".
            if (GameplayManager.Instance.m_RatedApp == false && m_Level >= m_RateThisAppMinimumLevel && (m_Level % 2) == 0)
            {
                if (CoreFunctionalities.Instance.ShowRateThisAppDialog(LocalizationManager.Instance.GetString(LocID.id_RateThisApp_Title),
                                                                       LocalizationManager.Instance.GetString(LocID.id_RateThisApp_Message),
                                                                       l_Ok != string.Empty ? l_Ok : "OK",
                                                                       l_Cancel != string.Empty ? l_Cancel : "Cancel",
                                                                       RateThisAppCallback))
                {

                }
            }

            HandleMaxLevelPopup();
        }

        if (m_OnPopupClosed != null)
        {
            m_OnPopupClosed();
            // The callback is cleared after it runs, so it fires once per Setup.
            m_OnPopupClosed = null;
        }

        // Notifications are refreshed only when the manager exists and GetWindow returns an open
        // window.
        if (LandscapingManager.Exists())
        {
            LandscapingWindow landscapingWindow = (LandscapingWindow)WindowManager.Instance.GetWindow(WindowID.ID.LandscapingWindow);

            if (landscapingWindow != null)
            {
                landscapingWindow.CheckNotifications();
            }
        }

        if (NurtureManager.Exists())
        {
            NurturingWindow nurturingWindow = (NurturingWindow)WindowManager.Instance.GetWindow(WindowID.ID.NurturingWindow);

            if (nurturingWindow != null)
            {
                nurturingWindow.CheckNotifications();
            }
        }
    }
}
