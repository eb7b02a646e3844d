/*
 * Drives the landscaping screen's HUD by mirroring LandscapingManager's interaction state. Every
 * mode change goes through SetMode, which switches the manager's state, recomputes paths when an
 * edit ends, shows the matching button groups and rebuilds or clears the item list. The window
 * holds three subscriptions: the static BasePanel blocker event and the tutorial-complete event,
 * which are undone in OnDestroy, and one per panel for notification clears, undone in ClearPanels.
 * The "new" badges are recomputed from GameplayManager's notifications whenever a panel clears one
 * or a tutorial completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviTro;
using DaltaZo;

// The landscaping HUD: the mode buttons (view, track, decorations, obstacles), draw / erase, revert and done,
// the item list of the decoration and obstacle modes, the input blocker, the "new" badges and the button back
// to the nurture mode. It opens the HUDNotificationWindow that shows the bubbles over the world.
public class LandscapingWindow : Window
{
    [Header("Groups")]
    public GameObject m_ModeGroup;          // mode buttons, shown in the view mode
    public GameObject m_EditGroup;          // done and revert, shown while editing
    public GameObject m_DrawGroup;          // draw and erase, shown in the track mode
    public GameObject m_ScrollListGroup;    // item list, shown in the decoration and obstacle modes
    /// <summary>
    /// Shown and hidden through BasePanel.m_OnHandleBlocker; while it is active the back button
    /// does nothing.
    /// </summary>
    public GameObject m_Blocker;

    [Header("Item list")]
    public ScrollRect m_ScrollRect;
    public Transform m_ScrollRectContent;
    public DecorPanel m_DecorPanelPrefab;
    public ObstaclePanel m_ObstaclePanelPrefab;

    [Header("Buttons")]
    public EventButton m_ButtonNurture;
    public Transform m_NewIconPositionNurture;
    public Transform m_NewIconPositionDecorations;
    public Transform m_NewIconPositionObstacles;

    /// <summary>
    /// Panels of the current list; emptied on every mode change that is not a list mode.
    /// </summary>
    private List<GameObject> m_Panels = new List<GameObject>();
    /// <summary>
    /// Each badge is null while hidden; UpdateBadge creates and destroys it.
    /// </summary>
    private GameObject m_NewIconNurture;
    private GameObject m_NewIconDecorations;
    private GameObject m_NewIconObstacles;

    private void Start()
    {
        EnableBlocker(false);
        // A static event outlives this window, so OnDestroy must remove this handler.
        BasePanel.m_OnHandleBlocker += EnableBlocker;

        // Opened only if not already open, so coming back to this window does not add a second
        // notification window.
        if (!Singleton<WindowManager>.Instance.WindowOpen(WindowID.ID.HUDNotificationWindow))
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.HUDNotificationWindow);
        }

        // The mode buttons show at once, but LandscapingManager's state is only set a frame later
        // by EnterViewMode.
        ShowGroups(InteractionState.None);
        StartCoroutine(EnterViewMode());

        Singleton<TutorialManager>.Instance.m_OnTutorialComplete += OnTutorialComplete;
        Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.MOVE_CAMERA, false, 0.2f);

        CheckNotifications();

        // When GameplayManager asks for it, the level bar shows the current level's popup again.
        if (Singleton<GameplayManager>.Instance.m_ShowCurrentLevelLandscapingPopup)
        {
            LevelBar l_LevelBar = FindObjectOfType<LevelBar>();
            if (l_LevelBar != null)
            {
                l_LevelBar.AddLevelUpPopup(true, l_LevelBar.OnLevelUpFinished);
            }
        }

        // Level-up popups, blocked while changing scenes (OnClickNurture, Scenes.Go), are allowed
        // again once this window has started.
        Singleton<GameplayManager>.Instance.m_BlockLevelUpPopup = false;
    }

    protected void OnDestroy()
    {
        BasePanel.m_OnHandleBlocker -= EnableBlocker;
        ClearPanels();

        // Unsubscribes only when a TutorialManager exists.
        if (Singleton<TutorialManager>.Exists())
        {
            Singleton<TutorialManager>.Instance.m_OnTutorialComplete -= OnTutorialComplete;
        }
    }

    // The scene starts in the view mode, after LandscapingManager has loaded the layout.
    private IEnumerator EnterViewMode()
    {
        // If no LandscapingManager exists after this frame, the state is left as it is and only
        // the groups from Start show.
        yield return null;

        if (LandscapingManager.Exists())
        {
            SetMode(InteractionState.None);
        }
    }

    public void EnableBlocker(bool i_Enable)
    {
        if (m_Blocker != null)
        {
            m_Blocker.SetActive(i_Enable);
        }
    }

    #region Callbacks-OnClick
    private void OnClickTrack()
    {
        // The track mode opens in drawing, not erasing.
        SetMode(InteractionState.TrackCreator);
        Singleton<LandscapingManager>.Instance.SwitchDrawState(DrawState.Drawing);
    }

    private void OnClickDecorations()
    {
        SetMode(InteractionState.PlacingDecorations);
        Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.EDIT_OBJECTS, false, 0.2f);
    }

    private void OnClickObstacles()
    {
        SetMode(InteractionState.PlacingObstacles);
        Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.EDIT_OBJECTS, false, 0.2f);
    }

    private void OnClickDraw()
    {
        Singleton<LandscapingManager>.Instance.SwitchDrawState(DrawState.Drawing);
    }

    private void OnClickErase()
    {
        Singleton<LandscapingManager>.Instance.SwitchDrawState(DrawState.Erasing);
    }

    private void OnClickRevert()
    {
        Singleton<LandscapingManager>.Instance.RevertCurrentState();
    }

    private void OnClickDone()
    {
        SetMode(InteractionState.None);
    }

    private void OnClickNurture()
    {
        // Same order as Scenes.Go: close the windows, save while this scene's managers are still
        // registered, name the next scene and window, then let the LoadingWindow load them.
        Close(false);
        Singleton<WindowManager>.Instance.RemoveWindows(WindowID.ID.HUDNotificationWindow);
        Singleton<SaveGameManager>.Instance.SaveAllData();
        LoadingWindow.m_NextScene = SceneID.ID.Nurture;
        LoadingWindow.m_NextWindow = WindowID.ID.NurturingWindow;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        Singleton<GameplayManager>.Instance.m_BlockLevelUpPopup = true;
    }
    #endregion

    private void SetMode(InteractionState i_State)
    {
        // Read before SwitchState so the change out of an edit mode can be detected.
        InteractionState l_Previous = Singleton<LandscapingManager>.Instance.GetInteractionState();
        Singleton<LandscapingManager>.Instance.SwitchState(i_State);

        // Leaving an edit of the track or the obstacles: the horses' paths follow the new layout.
        if (i_State == InteractionState.None && l_Previous != InteractionState.None)
        {
            Singleton<GridController>.Instance.UpdatePaths();
        }

        ShowGroups(i_State);

        // The list is rebuilt each time a list mode is entered; every other mode empties it.
        if (i_State == InteractionState.PlacingDecorations)
        {
            CreateDecorations();
        }
        else if (i_State == InteractionState.PlacingObstacles)
        {
            CreateObstacles();
        }
        else
        {
            ClearPanels();
        }
    }

    /// <summary>
    /// Example: TrackCreator shows the edit and draw groups and hides the mode buttons and the
    /// list.
    /// </summary>
    private void ShowGroups(InteractionState i_State)
    {
        SetActive(m_ModeGroup, i_State == InteractionState.None);
        SetActive(m_EditGroup, i_State != InteractionState.None);
        SetActive(m_DrawGroup, i_State == InteractionState.TrackCreator);
        SetActive(m_ScrollListGroup, i_State == InteractionState.PlacingDecorations || i_State == InteractionState.PlacingObstacles);
    }

    private static void SetActive(GameObject i_Object, bool i_Active)
    {
        if (i_Object != null)
        {
            i_Object.SetActive(i_Active);
        }
    }

    #region Item list
    private void CreateDecorations()
    {
        ClearPanels();

        // One panel for each data item, named by its id.
        foreach (DecorationDatas.Data l_Data in Singleton<GameplayManager>.Instance.DecorDatas.m_Items)
        {
            DecorPanel l_Panel = Instantiate(m_DecorPanelPrefab);
            l_Panel.name = l_Data.m_ID;
            AddPanel(l_Panel);
            // InitPanel runs after AddPanel, so the panel is already under the list content when
            // it sets itself up.
            l_Panel.InitPanel(l_Data, m_ScrollRect);
        }

        // Each rebuild scrolls the list back to its start.
        m_ScrollRect.horizontalNormalizedPosition = 0.0f;
    }

    private void CreateObstacles()
    {
        ClearPanels();

        foreach (ObstacleDatas.Data l_Data in Singleton<GameplayManager>.Instance.ObstacleDatas.m_Items)
        {
            ObstaclePanel l_Panel = Instantiate(m_ObstaclePanelPrefab);
            l_Panel.name = l_Data.m_ID;
            AddPanel(l_Panel);
            l_Panel.InitPanel(l_Data, m_ScrollRect);
        }

        m_ScrollRect.horizontalNormalizedPosition = 0.0f;
    }

    private void AddPanel(BasePanel i_Panel)
    {
        i_Panel.transform.SetParent(m_ScrollRectContent);
        i_Panel.transform.localScale = Vector3.one;
        // Clearing a panel's notification refreshes the badges; ClearPanels removes this handler
        // before destroying the panel.
        i_Panel.m_OnNotificationClear += CheckNotifications;
        m_Panels.Add(i_Panel.gameObject);
    }

    private void ClearPanels()
    {
        foreach (GameObject l_Panel in m_Panels)
        {
            if (l_Panel != null)
            {
                l_Panel.GetComponent<BasePanel>().m_OnNotificationClear -= CheckNotifications;
                // Destroy takes effect at the end of the frame, but the list forgets the panel at
                // once.
                Destroy(l_Panel);
            }
        }

        m_Panels.Clear();
    }
    #endregion

    #region Notifications
    public void CheckNotifications()
    {
        GameplayManager l_Gameplay = Singleton<GameplayManager>.Instance;

        // The nurture badge shows when any of the food, brush or fashion notifications is pending.
        bool l_Nurture = l_Gameplay.HasNotificationOfType("Food") || l_Gameplay.HasNotificationOfType("Brush") || l_Gameplay.HasNotificationOfType("Fashion");
        UpdateBadge(ref m_NewIconNurture, l_Nurture, m_NewIconPositionNurture);
        UpdateBadge(ref m_NewIconDecorations, l_Gameplay.HasNotificationOfType("Decoration"), m_NewIconPositionDecorations);
        UpdateBadge(ref m_NewIconObstacles, l_Gameplay.HasNotificationOfType("Obstacle"), m_NewIconPositionObstacles);
    }

    private void UpdateBadge(ref GameObject io_Icon, bool i_Show, Transform i_Position)
    {
        // A badge is made only when it should show and none exists, so repeated checks do not
        // stack copies; a null anchor means no badge.
        if (i_Show && io_Icon == null && i_Position != null)
        {
            // Placed at the anchor's world position, then parented to it with its scale reset to
            // one.
            io_Icon = Singleton<GameplayManager>.Instance.m_IcoNew.Instantiate(i_Position.position, Quaternion.identity);
            io_Icon.transform.SetParent(i_Position);
            io_Icon.transform.localScale = Vector3.one;
        }
        else if (!i_Show && io_Icon != null)
        {
            Destroy(io_Icon);
            io_Icon = null;
        }
    }

    private void OnTutorialComplete(TutorialId i_ID)
    {
        CheckNotifications();
    }
    #endregion

    /// <summary>
    /// Returns true on every path. With the blocker up nothing happens; while editing, back acts as
    /// Done; in the view mode it goes back to nurture.
    /// </summary>
    public override bool OnBackButton()
    {
        if (m_Blocker != null && m_Blocker.activeSelf)
        {
            return true;
        }

        if (Singleton<LandscapingManager>.Instance.GetInteractionState() != InteractionState.None)
        {
            OnClickDone();
        }
        else
        {
            OnClickNurture();
        }

        return true;
    }
}
