/*
 * Runs the nurturing screen's UI. It switches between horse selection and four submenus (food,
 * brush, fashion, skin), fills a horizontal scroll list with item panels, shows "new" icons and
 * wish bubbles, and enables menu toggles according to tutorial progress. Clicks and
 * On_Select_Horse invoke m_OnStateChanged, and StateChanged then animates the groups, plays audio
 * and starts one Create*Routine coroutine. StateChanged writes the new state to
 * NurtureManager.m_Interaction last, so its early-return check always compares against the
 * previous state. Panels built by the coroutines are tracked in m_Panels and destroyed by
 * ClearPanels, which also removes the unlock callbacks each routine subscribes. Handlers hooked in
 * Awake and Start onto NurtureManager, TutorialManager and BasePanel are detached in OnDestroy.
 */
using RenneVan;
using ZenviTro;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;


/// <summary>
/// Window for the stable view: one instance drives the menu state, the scroll list and the input
/// blocker described below.
/// </summary>
public class NurturingWindow : Window {

    #region Events
    /// <summary>
    /// Entry point for every interaction change. Start attaches StateChanged, and the click
    /// handlers invoke this delegate rather than calling StateChanged directly.
    /// </summary>
    public Action<NurtureManager.InteractionType> m_OnStateChanged;
    #endregion

    [Header("Nurturing")]
    public GameObject m_NurturingGroup;
    public GameObject m_ScrollListGroup;
    public GameObject m_LevelInfo;
    public EventToggleGroup m_ToggleGroup;

    /// <summary>
    /// Parent for food and brush panels and for the fashion and skin category containers created by
    /// GetFashionParent.
    /// </summary>
    [Space]public Transform m_ScrollRectContent;
    public FoodPanel m_FoodPanelPrefab;
    public BrushPanel m_BrushPanelPrefab;
    public FashionPanel m_FashionPanelPrefab;
    public SkinPanel m_SkinPanelPrefab;
    public Transform m_FashionCategoryPanelPrefab;

    /// <summary>
    /// Anchor transforms under which CheckNotifications parents the "new" icons, one per menu.
    /// </summary>
    public Transform m_NewIconPositionLandscaping;
    public Transform m_NewIconPositionFood;
    public Transform m_NewIconPositionBrush;
    public Transform m_NewIconPositionFashion;
    public Color m_ColorFood;
    public Color m_ColorFashion;
    public Color m_ColorSkin;
    public Color m_ColorBrush;
    public Image m_ObjectRibbon;

    public Animator m_ObjectWish;
    /// <summary>
    /// Animator parameter id on m_ObjectWish, fired with SetTrigger by RemoveWish before the bubble
    /// is hidden.
    /// </summary>
    [AnimatorParameter("m_ObjectWish")]public int m_WishParameterOFF;
    public Image m_ImageWish;
    public Sprite m_ImageSpriteFashion;
    public Sprite m_ImageSpriteFood;
    public Sprite m_ImageSpriteBrush;

    public ScrollRect m_ScrollRect;

    /// <summary>
    /// Full-screen object toggled by EnableBlocker. While it is active, OnBackButton does nothing,
    /// and Update hides it again after a spell with no input.
    /// </summary>
    public GameObject m_Blocker;

    /// <summary>
    /// Static, so it is shared by every instance. OnClickLandscaping invokes it just before the
    /// window closes.
    /// </summary>
    public static Action m_OnClose;

    /// <summary>
    /// Top-level objects created in the scroll content. These are item panels for food and brush,
    /// and category containers for fashion and skin. Destroying a container also removes the panels
    /// parented under it.
    /// </summary>
    private List<GameObject> m_Panels = new List<GameObject>();
    /// <summary>
    /// Category container per fashion item type. Each fashion or skin build replaces it so that
    /// containers destroyed by ClearPanels are never reused.
    /// </summary>
    private Dictionary<FashionDatas.ItemType, Transform> parents = new Dictionary<FashionDatas.ItemType, Transform>();

    public EventToggle m_GroomMenuToggle;
    public EventToggle m_FashionMenuToggle;
    public EventToggle m_ColorMenuToggle;
    public EventToggle m_FeedMenuToggle;
    public GameObject m_TakePictureButton;
    public EventButton m_BackButton;
    public EventButton m_LandscapingButton;

    /// <summary>
    /// Trigger name sent to a group's Animator by DeactivateWithAnim.
    /// </summary>
    private string m_OUTTrigger = "OUT";
    /// <summary>
    /// Delay of 0.3 s shared by group activation, group deactivation and the start of every panel
    /// build, which keeps them in step.
    /// </summary>
    private float m_DelayActivateGroups = 0.3f;
    /// <summary>
    /// True only while the fashion list is built. ClearPanels resets it, and PlayScrollSound uses
    /// it to choose the smaller threshold.
    /// </summary>
    private bool m_InFashions = false;
    /// <summary>
    /// Seconds left before Update hides the blocker. It counts down without input and is reset to
    /// 0.6 whenever a touch or mouse button is down.
    /// </summary>
    private float m_TimerNoAction = 0.6f;
    /// <summary>
    /// Normalized scroll position at which the last scroll sound started.
    /// </summary>
    public float m_LastScrollPosition = 0;
    private GameObject m_NewIconLandscaping;
    private GameObject m_NewIconFood;
    private GameObject m_NewIconBrush;
    private GameObject m_NewIconFashion;

    /// <summary>
    /// Interaction reopened when a horse is selected. StateChanged(None) saves the current one here
    /// before leaving it.
    /// </summary>
    private NurtureManager.InteractionType m_LastInteraction = NurtureManager.InteractionType.Brush;
    public bool m_InSubMenu = false;
    /// <summary>
    /// Mirrors the last value applied by EnableToggles. It starts true, so an initial
    /// EnableToggles(true) returns without changes.
    /// </summary>
    public bool m_TogglesEnabled = true;

    /// <summary>
    /// Hides the wish bubble and hooks NurtureManager callbacks. The select-horse callback is
    /// assigned rather than added, so it replaces whatever handler was set before.
    /// </summary>
    protected override void Awake () {
        base.Awake();

        m_ObjectWish.gameObject.SetActive(false);

        Singleton<NurtureManager>.Instance.m_AddWishCallback += AddWishNotification;
        Singleton<NurtureManager>.Instance.m_RemoveWish += RemoveWish;
        Singleton<NurtureManager>.Instance.m_SelectHorseCallback = On_Select_Horse;
        // Every scroll value change goes to PlayScrollSound, which decides by distance whether a
        // sound actually plays.
        m_ScrollRect.onValueChanged.AddListener(a => PlayScrollSound());
    }

    private void Start () {
        // Empezar sin bloquear el Input.
        m_Blocker.SetActive(false);
        // Until this runs, m_OnStateChanged has no handler, so the click handlers depend on Start
        // having run.
        m_OnStateChanged += StateChanged;

        // Eventos de Tutorial
        Singleton<TutorialManager>.Instance.m_OnTutorialDelay += EnableBlocker;
        BasePanel.m_OnHandleBlocker += EnableBlocker;

        // Shows the horse-selection tutorial after a 0.2 s delay.
        Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.HORSE_SELECTION, false, 0.2f);

        CheckNotifications();

        // LEVEL UP
        if(Singleton<GameplayManager>.Instance.m_ShowCurrentLevelNurturingPopup) {
            // Looks up the scene's LevelBar and queues its level-up popup, passing the bar's own
            // finish handler as the callback.
            LevelBar l_LevelBar = FindObjectOfType<LevelBar>();
            l_LevelBar.AddLevelUpPopup(true, l_LevelBar.OnLevelUpFinished);
        }
        // LEVEL UP END

        Singleton<GameplayManager>.Instance.m_BlockLevelUpPopup = false;
        // Tutorial unlocks reapply the toggle gating, and each completed step enables the next
        // menu.
        Singleton<TutorialManager>.Instance.m_OnUnlockAll += HandleTutorialVisuals;
        Singleton<TutorialManager>.Instance.m_OnTutorialComplete += OnTutorialComplete;
    }

    #region Tutorial Visuals
    /// <summary>
    /// First re-enables all four toggles, then checks the tutorials in order (groom, style,
    /// coloration, feed). The first incomplete step leaves only its own toggle usable. For example,
    /// with GROOM_MENU done and STYLE_MENU not done, only the fashion toggle stays enabled. The
    /// back and landscaping buttons are only disabled here. OnTutorialComplete(FEED_MENU) is what
    /// turns them back on.
    /// </summary>
    void HandleTutorialVisuals() {
        m_FashionMenuToggle.enabled = true;
        m_FeedMenuToggle.enabled = true;
        m_ColorMenuToggle.enabled = true;
        m_GroomMenuToggle.enabled = true;

        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.GROOM_MENU)) {
            m_FashionMenuToggle.enabled = false;
            m_FeedMenuToggle.enabled = false;
            m_ColorMenuToggle.enabled = false;
            m_BackButton.enabled = false;
            m_LandscapingButton.enabled = false;

        } else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.STYLE_MENU)) {
            m_FeedMenuToggle.enabled = false;
            m_ColorMenuToggle.enabled = false;
            m_GroomMenuToggle.enabled = false;
            m_BackButton.enabled = false;
            m_LandscapingButton.enabled = false;

        } else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.COLORATION_MENU)) {
            m_FeedMenuToggle.enabled = false;
            m_GroomMenuToggle.enabled = false;
            m_FashionMenuToggle.enabled = false;
            m_BackButton.enabled = false;
            m_LandscapingButton.enabled = false;

        } else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.FEED_MENU)) {
            m_ColorMenuToggle.enabled = false;
            m_GroomMenuToggle.enabled = false;
            m_FashionMenuToggle.enabled = false;
            m_LandscapingButton.enabled = false;
        }
    }

    /// <summary>
    /// Enables the toggle for the next tutorial step. After FEED_MENU, it restores the buttons and
    /// reruns the gating so all toggles unlock.
    /// </summary>
    public void OnTutorialComplete(TutorialId i_ID) {
        if (i_ID == TutorialId.GROOM_MENU) {
            m_FashionMenuToggle.enabled = true;
        }
        if (i_ID == TutorialId.STYLE_MENU) {
            m_ColorMenuToggle.enabled = true;
        }
        if (i_ID == TutorialId.COLORATION_MENU) {
            m_FeedMenuToggle.enabled = true;
        }
        if (i_ID == TutorialId.FEED_MENU) {
            m_BackButton.enabled = true;
            m_LandscapingButton.enabled = true;
            HandleTutorialVisuals();
        }
        // The food and fashion "new" icons depend on tutorial completion, so the icons are
        // refreshed after every step.
        CheckNotifications();
    }
    #endregion

    #region Input Detection
    /// <summary>
    /// Called by tutorial delays and BasePanel events, and by Update once input has been idle.
    /// </summary>
    public void EnableBlocker(bool i_Enable) {
        m_Blocker.SetActive(i_Enable);
    }

    /// <summary>
    /// Activa los Toggles del grupo de la pata de la Window. Útil para iniciar el Nurturing
    /// sin que falle la transición por los clicks en los Toggles.
    /// </summary>
    public void EnableToggles(bool i_Enable) {
        // Si no pasa nada, no hacer nada.
        if (i_Enable == m_TogglesEnabled) {
            return;
        }

        // Clicks are cut by clearing raycastTarget on each toggle's Text rather than by changing
        // the toggle's enabled flag. This keeps it separate from the tutorial gating in
        // HandleTutorialVisuals.
        foreach(EventToggle l_Toggle in m_ToggleGroup.m_Toggles) {
            l_Toggle.GetComponent<Text>().raycastTarget = i_Enable;
        }

        m_TogglesEnabled = i_Enable;
    }

    /// <summary>
    /// Restores tutorial gating and toggle clicks once the opening animation ends, then tints the
    /// ribbon for the current interaction. With None, the ribbon keeps its previous color.
    /// </summary>
    public void AnimationComplete() {
        HandleTutorialVisuals();
        EnableToggles(true);

        switch (Singleton<NurtureManager>.Instance.m_Interaction) {
            case NurtureManager.InteractionType.Food:
                m_ObjectRibbon.color = m_ColorFood;
                break;
            case NurtureManager.InteractionType.Brush:
                m_ObjectRibbon.color = m_ColorBrush;
                break;
            case NurtureManager.InteractionType.Fashion:
                m_ObjectRibbon.color = m_ColorFashion;
                break;
            case NurtureManager.InteractionType.Skin:
                m_ObjectRibbon.color = m_ColorSkin;
                break;
        }
    }
    #endregion

    /// <summary>
    /// ClearPanels also detaches the unlock callbacks. The Exists checks skip singletons that are
    /// already gone, so teardown order does not matter.
    /// </summary>
    protected void OnDestroy () {
        BasePanel.m_OnHandleBlocker -= EnableBlocker;

        ClearPanels();

        m_OnStateChanged -= StateChanged;

        if (Singleton<NurtureManager>.Exists()) {
            Singleton<NurtureManager>.Instance.m_AddWishCallback -= AddWishNotification;
            Singleton<NurtureManager>.Instance.m_RemoveWish -= RemoveWish;
            Singleton<NurtureManager>.Instance.m_SelectHorseCallback = null;
        }

        if (Singleton<TutorialManager>.Exists()) {
            Singleton<TutorialManager>.Instance.m_OnTutorialDelay -= EnableBlocker;
            Singleton<TutorialManager>.Instance.m_OnTutorialComplete -= OnTutorialComplete;
            Singleton<TutorialManager>.Instance.m_OnUnlockAll -= HandleTutorialVisuals;
        }
    }

    #region Callbacks-OnClick
    /// <summary>
    /// Saves, then sets the loading targets before adding LoadingWindow so that it reads them.
    /// Level-up popups stay blocked until the next Start clears the flag.
    /// </summary>
    private void OnClickLandscaping () {
        if (m_OnClose != null) m_OnClose();
        Close(false);
        Singleton<SaveGameManager>.Instance.SaveAllData();
        LoadingWindow.m_NextScene = SceneID.ID.Landscaping;
        LoadingWindow.m_NextWindow = WindowID.ID.LandscapingWindow;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        Singleton<GameplayManager>.Instance.m_BlockLevelUpPopup = true;
    }

    /// <summary>
    /// Runs as NurtureManager's select-horse callback. After the camera transition, both groups
    /// reappear after the delay and the last interaction is reopened.
    /// </summary>
    public void On_Select_Horse () {
        Singleton<NurtureManager>.Instance.TransitionToNurtureAnimal();
        Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.HORSE_SELECTION);

        StartCoroutine(ActivateAfterDelay(m_NurturingGroup));
        StartCoroutine(ActivateAfterDelay(m_LevelInfo));
        m_OnStateChanged(m_LastInteraction);
    }

    /// <summary>
    /// The early return compares against NurtureManager.m_Interaction, which is updated only at the
    /// end. For this reason, repeated clicks on the open menu do nothing.
    /// </summary>
    private void StateChanged (NurtureManager.InteractionType i_State) {
        // No hacer nada si ya estamos en el estado solicitado.
        if (i_State == Singleton<NurtureManager>.Instance.m_Interaction) {
            return;
        }

        switch (i_State) {
            // Back to horse selection. The list animates out, fashion raycasts stop, and the
            // outgoing interaction is remembered.
            case NurtureManager.InteractionType.None:
                StartCoroutine(DeactivateWithAnim(m_ScrollListGroup));
                Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(false);
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_submenu_out);
                m_InSubMenu = false;

                // Obtener la última interacción activa para tenerla en cuenta al volver a la selección de caballos.
                m_LastInteraction = Singleton<NurtureManager>.Instance.m_Interaction;
                break;
            // Each submenu case runs the same sequence. DeactivateWithAnim plays OUT and hides an
            // active list after 0.3 s. ActivateAfterDelay waits one extra frame before its own 0.3
            // s, so the list turns back on after it was hidden. The Create call then rebuilds the
            // panels once the list is active.
            case NurtureManager.InteractionType.Food:
                Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(false);
                StartCoroutine(ActivateAfterDelay(m_ScrollListGroup, false));
                StartCoroutine(DeactivateWithAnim(m_ScrollListGroup));
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_submenu_in);
                Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.FEED_MENU, false, 0.2f);
                EnableToggles(false);
                CreateFoods(true);
                m_InSubMenu = true;
                break;
            case NurtureManager.InteractionType.Brush:
                Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(false);
                StartCoroutine(ActivateAfterDelay(m_ScrollListGroup, false));
                StartCoroutine(DeactivateWithAnim(m_ScrollListGroup));
                Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.GROOM_MENU, false, 1.5f);
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_submenu_in);
                EnableToggles(false);
                CreateBrushes(true);
                m_InSubMenu = true;
                break;
            case NurtureManager.InteractionType.Fashion:
                // Only the fashion menu lets the camera raycast against fashion items.
                Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(true);
                StartCoroutine(ActivateAfterDelay(m_ScrollListGroup, false));
                StartCoroutine(DeactivateWithAnim(m_ScrollListGroup));
                Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.STYLE_MENU, false, 0.2f);
                EnableToggles(false);
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_submenu_in);
                CreateFashions(true);
                m_InSubMenu = true;
                break;
            case NurtureManager.InteractionType.Skin:
                Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(false);
                StartCoroutine(ActivateAfterDelay(m_ScrollListGroup, false));
                StartCoroutine(DeactivateWithAnim(m_ScrollListGroup));
                Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.COLORATION_MENU, false, 0.2f);
                EnableToggles(false);
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_submenu_in);
                CreateSkins(true);
                m_InSubMenu = true;
                break;
        }

        // Written after the switch, so the None case can still read the outgoing interaction.
        Singleton<NurtureManager>.Instance.m_Interaction = i_State;
        HandleTutorialVisuals();
    }

    /// <summary>
    /// Plays the stall sound unless it is already playing, plus the deselect sound for the current
    /// horse type. It then moves the camera to horse selection, resets the state to None and
    /// animates the nurturing group out.
    /// </summary>
    private void OnClickChangeHorse () {

        if(!Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.obj_stall_close)) {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.obj_stall_close);
        }        
        
        switch (Singleton<NurtureManager>.Instance.CurrentHorse.m_Type) {
            case HorseType.Jumper:
                Singleton<AudioManager>.Instance.Play(AudioID_Global.chr_horse01_deselected);
                break;
            case HorseType.Bella:
                Singleton<AudioManager>.Instance.Play(AudioID_Global.chr_horse02_deselected);
                break;
            case HorseType.Sparky:
                Singleton<AudioManager>.Instance.Play(AudioID_Global.chr_horse03_deselected);
                break;
            case HorseType.Lucy:
                Singleton<AudioManager>.Instance.Play(AudioID_Global.chr_horse04_deselected);
                break;
        }
        Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(false);
        Singleton<NurtureManager>.Instance.TransitionToSelectAnimal();
        m_OnStateChanged(NurtureManager.InteractionType.None);
        StartCoroutine(DeactivateWithAnim(m_NurturingGroup));
    }

    private void OnClickFood () {
        m_OnStateChanged(NurtureManager.InteractionType.Food);
    }

    private void OnClickBrush () {
        m_OnStateChanged(NurtureManager.InteractionType.Brush);
    }

    private void OnClickFashion () {
        m_OnStateChanged(NurtureManager.InteractionType.Fashion);
    }

    private void OnClickSkin () {
        m_OnStateChanged(NurtureManager.InteractionType.Skin);
    }

    /// <summary>
    /// Uses a temporary object carrying SaveScreenshot. The whole window is hidden while the
    /// capture runs, and ScreenshotCompleted destroys the helper and shows the window again.
    /// </summary>
    private void OnClickPhoto () {
        GameObject go = new GameObject("Take Photo");

        SaveScreenshot script = go.AddComponent<SaveScreenshot>();
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_takepicture);

        // Desasociar cualquier deseo de la cámara, para no estropear la foto guardada.
        if(Singleton<NurtureManager>.Instance.m_CurrentWish == NurtureManager.WishType.None) {
            m_ObjectWish.gameObject.SetActive(false);
        }

        script.TakeScreenshot(ScreenshotCompleted);
        gameObject.SetActive(false);
    }

    private void ScreenshotCompleted (GameObject i_Obj) {
        Destroy(i_Obj);
        gameObject.SetActive(true);
    }

    #endregion

    #region Helper functions
    /// <summary>
    /// For each category, creates a "new" icon under its anchor at most once, since the null checks
    /// prevent duplicates. The scale is reset after reparenting. Food icons also require
    /// COLORATION_MENU to be complete, and fashion icons require GROOM_MENU. Otherwise an existing
    /// icon is destroyed. The landscaping icon is only ever added here.
    /// </summary>
    public void CheckNotifications () {
        bool l_Landscaping = Singleton<GameplayManager>.Instance.HasNotificationOfType("Obstacle");
        bool l_Decoration = Singleton<GameplayManager>.Instance.HasNotificationOfType("Decoration");
        bool l_Food = Singleton<GameplayManager>.Instance.HasNotificationOfType("Food");
        bool l_Brush = Singleton<GameplayManager>.Instance.HasNotificationOfType("Brush");
        bool l_Fashion = Singleton<GameplayManager>.Instance.HasNotificationOfType("Fashion");

        if (l_Landscaping || l_Decoration) {
            if (m_NewIconLandscaping == null) {
                m_NewIconLandscaping = Singleton<GameplayManager>.Instance.m_IcoNew.Instantiate(m_NewIconPositionLandscaping.position, Quaternion.identity);
                m_NewIconLandscaping.transform.SetParent(m_NewIconPositionLandscaping);
                m_NewIconLandscaping.transform.localScale = Vector3.one;
            }
        }

        if(l_Food && Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.COLORATION_MENU)) {
            if (m_NewIconFood == null) {
                m_NewIconFood = Singleton<GameplayManager>.Instance.m_IcoNew.Instantiate(m_NewIconPositionFood.position, Quaternion.identity);
                m_NewIconFood.transform.SetParent(m_NewIconPositionFood);
                m_NewIconFood.transform.localScale = Vector3.one;
            }
        } else if (m_NewIconFood != null) {
            Destroy(m_NewIconFood);
        }

        if (l_Brush) {
            if (m_NewIconBrush == null) {
                m_NewIconBrush = Singleton<GameplayManager>.Instance.m_IcoNew.Instantiate(m_NewIconPositionBrush.position, Quaternion.identity);
                m_NewIconBrush.transform.SetParent(m_NewIconPositionBrush);
                m_NewIconBrush.transform.localScale = Vector3.one;
            }
        } else if (m_NewIconBrush != null) {
            Destroy(m_NewIconBrush);
        }

        if (l_Fashion && Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.GROOM_MENU)) {
            if (m_NewIconFashion == null) {
                m_NewIconFashion = Singleton<GameplayManager>.Instance.m_IcoNew.Instantiate(m_NewIconPositionFashion.position, Quaternion.identity);
                m_NewIconFashion.transform.SetParent(m_NewIconPositionFashion);
                m_NewIconFashion.transform.localScale = Vector3.one;
            }
        } else if (m_NewIconFashion != null) {
            Destroy(m_NewIconFashion);
        }
    }

    /// <summary>
    /// Idle detection. For example, after 0.6 s with no touch and neither mouse button held, the
    /// timer reaches zero and the blocker is hidden every frame until input resets it.
    /// </summary>
    protected override void Update () {
        base.Update();

        if(Input.touchCount == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButton(1)) {
            m_TimerNoAction -= Time.deltaTime;
        } else {
            m_TimerNoAction = 0.6f;
        }

        if (m_TimerNoAction <= 0) {
            EnableBlocker(false);
        }
    }
    /// <summary>
    /// Waits a frame first. With i_DeactivateFirst, it hides the group and zeroes the scroll, then
    /// zeroes the scroll again after the delay just before showing the group.
    /// </summary>
    IEnumerator ActivateAfterDelay (GameObject go, bool i_DeactivateFirst = true) {
        yield return null;

        // ESTO HACE QDA Al activar EL SCROLLRECT NO SE RECALCULABA LA POSICIÓN DE SCROLL, CON LA SIGUIENTE LÍNEA FUNCIONA BIEN.
        if (i_DeactivateFirst) {
            go.SetActive(false);
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;
        }
        
        yield return new WaitForSeconds(m_DelayActivateGroups);
        m_ScrollRect.horizontalNormalizedPosition = 0.0f;
        go.SetActive(true);
    }

    /// <summary>
    /// Does nothing if the group is already inactive. Children that have a plain Transform rather
    /// than a RectTransform are hidden after 0.1 s, and the group itself is hidden after 0.3 s.
    /// </summary>
    IEnumerator DeactivateWithAnim (GameObject go) {
        if (go.activeSelf) {
            go.GetComponent<Animator>().SetTrigger(m_OUTTrigger);

            foreach(Transform child in go.GetComponentsInChildren<Transform>()) {
                if(!(child is RectTransform)) {
                    StartCoroutine(DisableAfterDelay(child.gameObject, 0.1f));
                }
            }

            yield return new WaitForSeconds(m_DelayActivateGroups);
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Accumulates frame time instead of using WaitForSeconds, so the object is disabled on the
    /// first frame where the total reaches i_Delay, and never on the same frame the coroutine
    /// starts.
    /// </summary>
    public IEnumerator DisableAfterDelay (GameObject i_GO, float i_Delay) {
        float time = 0;
        while(time < i_Delay) {
            time += Time.deltaTime;
            yield return null;
        }
        i_GO.SetActive(false);
    }

    /// <summary>
    /// Waits out the group transition, clears the old panels, then waits until the list group is
    /// active before building one panel per food entry.
    /// </summary>
    IEnumerator CreateFoodsRoutine (bool i_HandleScrollPosition = false) {
        yield return new WaitForSeconds(m_DelayActivateGroups);

        ClearPanels();

        // Esperar a que se abra este grupo.
        while (!m_ScrollListGroup.activeSelf) {
            yield return null;
        }

        foreach (FoodDatas.Data foodData in Singleton<GameplayManager>.Instance.FoodDatas.m_Items) {
            FoodPanel foodPanel = Instantiate(m_FoodPanelPrefab);
            Transform t_TransformPanel = foodPanel.transform;

            t_TransformPanel.SetParent(m_ScrollRectContent);
            // SetParent keeps world scale by default, so local scale is reset to match the
            // content.
            t_TransformPanel.localScale = Vector3.one;
            foodPanel.InitPanel(foodData, m_ScrollRect);
            // Panels call back when their notification clears, which lets the menu icons update.
            // ClearPanels removes this hook before destroying the panel.
            foodPanel.m_OnNotificationClear += CheckNotifications;
            m_Panels.Add(foodPanel.gameObject);

            // Fijar posición horizontal a 0.
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;

        }
        m_ScrollRect.horizontalNormalizedPosition = 0.0f;

        // Pins the scroll to the start on every frame for about 0.2 s after the panels are built.
        if (i_HandleScrollPosition) {
            float fixTimer = 0.2f;

            while (fixTimer >= 0) {
                yield return null;
                m_ScrollRect.horizontalNormalizedPosition = 0.0f;
                fixTimer -= Time.deltaTime;
            }
        }
    }
    
    void CreateFoods (bool i_HandleScrollPosition = false) {
        StartCoroutine(CreateFoodsRoutine(i_HandleScrollPosition));
    }

    IEnumerator CreateBrushesRoutine(bool i_HandleScrollPosition = false) {
        yield return new WaitForSeconds(m_DelayActivateGroups);

        ClearPanels();

        // Esperar a que se abra este grupo.
        while (!m_ScrollListGroup.activeSelf) {
            yield return null;
        }

        foreach (BrushDatas.Data brushData in Singleton<GameplayManager>.Instance.BrushDatas.m_Items) {
            BrushPanel brushPanel = Instantiate(m_BrushPanelPrefab);
            Transform t_TransformPanel = brushPanel.transform;
            
            t_TransformPanel.SetParent(m_ScrollRectContent);
            t_TransformPanel.localScale = Vector3.one;
            brushPanel.InitPanel(brushData, m_ScrollRect);
            brushPanel.m_OnNotificationClear += CheckNotifications;
            m_Panels.Add(brushPanel.gameObject);
            // Fijar posición horizontal a 0.
            m_ScrollRect.horizontalNormalizedPosition = 0.0f;
        }
        // Rebuilds the brush list when grooming tools unlock. ClearPanels at the start of any next
        // build removes this subscription.
        Singleton<GameplayManager>.Instance.m_OnUnlockGroomingTools += CreateBrushes;
        m_ScrollRect.horizontalNormalizedPosition = 0.0f;

        if (i_HandleScrollPosition) {
            float fixTimer = 0.2f;

            while (fixTimer >= 0) {
                yield return null;
                m_ScrollRect.horizontalNormalizedPosition = 0.0f;
                fixTimer -= Time.deltaTime;
            }
        }
    }

    void CreateBrushes (bool i_HandleScrollPosition = false) {
        StartCoroutine(CreateBrushesRoutine(i_HandleScrollPosition));
    }

    IEnumerator CreateFashionsRoutine(bool i_HandleScrollPosition = false) {
        yield return new WaitForSeconds(m_DelayActivateGroups);

        ClearPanels();

        // Esperar a que se abra este grupo.
        while (!m_ScrollListGroup.activeSelf) {
            yield return null;
        }

        // Set only after the clear, because ClearPanels resets it to false.
        m_InFashions = true;
        Singleton<NurtureManager>.Instance.Camera.AllowFashionRaycasts(true);
        // A new map ensures categories destroyed by the previous ClearPanels are not looked up
        // again.
        parents = new Dictionary<FashionDatas.ItemType, Transform>();

        foreach (FashionDatas.Data fashionData in Singleton<GameplayManager>.Instance.FashionDatas.m_Items) {

            // Skin items are left to CreateSkinsRoutine, so the two lists share FashionDatas
            // without overlapping.
            if(fashionData.m_Type != FashionDatas.ItemType.Skin) { 
                FashionPanel fashionPanel = Instantiate(m_FashionPanelPrefab);
                Transform t_TransformPanel = fashionPanel.transform;
                
                // Fashion panels are not added to m_Panels themselves. They are removed when their
                // category container is destroyed.
                t_TransformPanel.SetParent(GetFashionParent(fashionData.m_Type, parents));
                t_TransformPanel.localScale = Vector3.one;
                fashionPanel.InitPanel(fashionData, m_ScrollRect, i_HandleScrollPosition);
                fashionPanel.m_OnNotificationClear += CheckNotifications;
            }
        }
        // Rebuilds the fashion list when new fashion unlocks. ClearPanels detaches this handler
        // again.
        Singleton<GameplayManager>.Instance.m_OnUnlockFashion += CreateFashions;

        if (i_HandleScrollPosition) {
            float fixTimer = 0.2f;

            while (fixTimer >= 0) {
                yield return null;
                // Scroll target depends on screen shape. For example, at 1920x1080 the ratio
                // height/width is 0.5625, so the target is 0.040 / 0.5625 + 0.021667, about 0.093.
                m_ScrollRect.horizontalNormalizedPosition = 0.040f / ((float)Screen.height / (float)Screen.width) + 0.021667f;
                fixTimer -= Time.deltaTime;
            }
        }
    }

    void CreateFashions (bool i_HandleScrollPosition = false) {
        StartCoroutine(CreateFashionsRoutine(i_HandleScrollPosition));
    }

    IEnumerator CreateSkinsRoutine(bool i_HandleScrollPosition = false) {
        yield return new WaitForSeconds(m_DelayActivateGroups);

        ClearPanels();

        // Esperar a que se abra este grupo.
        while (!m_ScrollListGroup.activeSelf) {
            yield return null;
        }
        // A fresh map again, so the single Skin category is created anew in this build.
        parents = new Dictionary<FashionDatas.ItemType, Transform>();

        foreach (FashionDatas.Data skinData in Singleton<GameplayManager>.Instance.FashionDatas.m_Items) {

            if (skinData.m_Type == FashionDatas.ItemType.Skin) { 
                SkinPanel skinPanel = Instantiate(m_SkinPanelPrefab);
                Transform t_TransformPanel = skinPanel.transform;
                
                t_TransformPanel.SetParent(GetFashionParent(skinData.m_Type, parents));
                t_TransformPanel.localScale = Vector3.one;
                skinPanel.InitPanel(skinData, m_ScrollRect, i_HandleScrollPosition);
                skinPanel.m_OnNotificationClear += CheckNotifications;
                // Target equals width/height minus 1.030. For example, at 1920x1080 it is 1.778 -
                // 1.030, about 0.748. It is set after each skin panel is added.
                m_ScrollRect.horizontalNormalizedPosition = (1 / ((float)Screen.height / (float)Screen.width)) - 1.030f;
            }
        }
        // Subscribes the skin rebuild to the same fashion-unlock event. ClearPanels removes it
        // along with the fashion handler.
        Singleton<GameplayManager>.Instance.m_OnUnlockFashion += CreateSkins;

        if (i_HandleScrollPosition) {
            float fixTimer = 0.2f;

            while (fixTimer >= 0) {
                yield return null;

                m_ScrollRect.horizontalNormalizedPosition = (1 / ((float)Screen.height / (float)Screen.width)) - 1.030f;
                fixTimer -= Time.deltaTime;
            }
        }
    }

    void CreateSkins (bool i_HandleScrollPosition = false) {
        StartCoroutine(CreateSkinsRoutine(i_HandleScrollPosition));
    }

    /// <summary>
    /// Creates a category container the first time a type is seen and registers it in m_Panels.
    /// Later items of the same type reuse it.
    /// </summary>
    private Transform GetFashionParent (FashionDatas.ItemType i_Type, Dictionary<FashionDatas.ItemType, Transform> i_Parents) {
        if (!i_Parents.ContainsKey(i_Type)) {
            Transform t_NewParent = Instantiate(m_FashionCategoryPanelPrefab);
            t_NewParent.SetParent(m_ScrollRectContent);
            t_NewParent.localScale = Vector3.one;
            i_Parents[i_Type] = t_NewParent;
            m_Panels.Add(t_NewParent.gameObject);
        }
        return i_Parents[i_Type];
    }

    /// <summary>
    /// Detaches CheckNotifications from every BasePanel found under each tracked object, including
    /// panels nested in categories, before destroying it. It also drops the rebuild handlers so
    /// unlocks no longer rebuild a list that is gone.
    /// </summary>
    private void ClearPanels () {
        m_InFashions = false;

        foreach (GameObject panel in m_Panels) {
            foreach (BasePanel pnl in panel.GetComponentsInChildren<BasePanel>()) {
                pnl.m_OnNotificationClear -= CheckNotifications;
            }
            Destroy(panel.gameObject);
        }

        if(Singleton<GameplayManager>.Instance.m_OnUnlockFashion != null) {
            Singleton<GameplayManager>.Instance.m_OnUnlockFashion -= CreateFashions;
            Singleton<GameplayManager>.Instance.m_OnUnlockFashion -= CreateSkins;
        }

        if(Singleton<GameplayManager>.Instance.m_OnUnlockGroomingTools != null) {
            Singleton<GameplayManager>.Instance.m_OnUnlockGroomingTools -= CreateBrushes;
        }

        m_Panels.Clear();
    }

    /// <summary>
    /// Shows the wish bubble with the sprite for the wish type. A type not matched here keeps the
    /// previous sprite.
    /// </summary>
    private void AddWishNotification (NurtureManager.WishType i_Type) {
        m_ObjectWish.gameObject.SetActive(true);
        switch (i_Type) {
            case NurtureManager.WishType.Food:
                m_ImageWish.sprite = m_ImageSpriteFood;
                break;
            case NurtureManager.WishType.Fashion:
                m_ImageWish.sprite = m_ImageSpriteFashion;
                break;
            case NurtureManager.WishType.Brush:
                m_ImageWish.sprite = m_ImageSpriteBrush;
                break;
        }
    }

    /// <summary>
    /// Opens the menu matching the pending wish through the same path as a toggle click. With no
    /// wish pending, nothing happens.
    /// </summary>
    private void OnClickWish () {
        switch (Singleton<NurtureManager>.Instance.m_CurrentWish) {
            case NurtureManager.WishType.Food:
                OnClickFood();
                break;
            case NurtureManager.WishType.Brush:
                OnClickBrush();
                break;
            case NurtureManager.WishType.Fashion:
                OnClickFashion();
                break;
        }
    }

    /// <summary>
    /// Plays the OFF animation, then hides the bubble 2 s later through RemoveWishAfterAnim.
    /// </summary>
    private void RemoveWish () {
        m_ObjectWish.SetTrigger(m_WishParameterOFF);
        StartCoroutine(RemoveWishAfterAnim());
    }

    private IEnumerator RemoveWishAfterAnim () {
        yield return new WaitForSeconds(2.0f);
        m_ObjectWish.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays when the scroll has moved more than the threshold since the last sound: 0.1 in
    /// fashion, 0.3 elsewhere. For example, last 0.2 and now 0.55 outside fashion gives 0.35 &gt;
    /// 0.3, so the sound plays and 0.55 is stored. The stored position only changes when the sound
    /// actually starts.
    /// </summary>
    private void PlayScrollSound () {
        float scrollThresholdFashion = 0.1f;
        float scrollThreshold = 0.3f;

        if (Mathf.Abs(m_ScrollRect.horizontalNormalizedPosition - m_LastScrollPosition) >
            (m_InFashions ? scrollThresholdFashion : scrollThreshold)) {
            if(!Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.ui_submenu_scroll)) {
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_submenu_scroll);
                m_LastScrollPosition = m_ScrollRect.horizontalNormalizedPosition;
            }
        }
    }
    #endregion

    /// <summary>
    /// Always reports the back press as handled. From horse selection it leaves for landscaping,
    /// and from any submenu it returns to horse selection.
    /// </summary>
    public override bool OnBackButton () {
        
        // No hacer nada si estamos deshabilitados.
        if (m_Blocker.activeSelf) return true;

        if (Singleton<NurtureManager>.Instance.m_Interaction == NurtureManager.InteractionType.None) {
            OnClickLandscaping();
        } else {
            OnClickChangeHorse();
        }

        return true;
    }
}
