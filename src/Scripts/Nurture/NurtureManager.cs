/*
 * Start spawns one horse per stall in GameplayManager.m_HorseOrder, subscribes to each horse's
 * tap, and sets the current stall from the camera's start pet. While m_InNurture is false,
 * UpdateSelection and OnSelectHorse move m_CurrentHorseIndex, and a second pick of the same stall
 * opens its horse. The two transitions flip m_InNurture and the camera's state. While nurturing,
 * Update counts a random timer down and raises one wish at a time through m_AddWishCallback.
 * CompleteWish, or leaving the horse, clears the wish and calls m_RemoveWish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenneVan;
using ZenviTro;
using DaltaZo;

// The nurture (stable) scene: has the stalls spawn the horses in GameplayManager.m_HorseOrder, keeps the stall
// in front of the camera (m_CurrentHorseIndex) and the selected horse, turns the camera's swipes and taps into a
// selection, runs the transitions to and from a horse, and raises and completes the horse's wishes.
public class NurtureManager : Singleton<NurtureManager>
{
    public enum InteractionType
    {
        None,
        Food,
        Brush,
        Fashion,
        Skin
    }

    public enum WishType
    {
        None,
        Food,
        Brush,
        Fashion
    }

    // Index of the stall in front of the camera (and of the selected horse while nurturing).
    public static int m_CurrentHorseIndex = 0;

    public Action<WishType> m_AddWishCallback;
    public Action m_RemoveWish;
    public Action m_SelectHorseCallback;

    [HideInInspector] public InteractionType m_Interaction = InteractionType.None;
    [HideInInspector] public WishType m_CurrentWish = WishType.None;
    [HideInInspector] public bool m_InNurture = false;

    [Header("Scene")]
    public ScrollCamera m_ScrollCamera;
    public List<HorseSpawner> m_Stalls = new List<HorseSpawner>();
    public float m_ObjectsZPosition = 2.0f;

    [Header("Gameplay")]
    public float m_RubTimerSuccess = 2.0f;
    public int m_WishAddedExpFood = 10;
    public int m_WishAddedExpBrush = 10;
    /// <summary>
    /// In seconds: each countdown picks a float between these two values.
    /// </summary>
    public float m_WishTimerMin = 20.0f;
    public float m_WishTimerMax = 60.0f;
    public Color m_ColorHighlight = Color.yellow;

    [Header("FX")]
    public ResourcesAsset m_FXDropItem = new ResourcesAsset();
    public ResourcesAsset m_FXItemEquip = new ResourcesAsset();
    public ResourcesAsset m_FXItemUnequip = new ResourcesAsset();
    public ResourcesAsset m_FXChangeSkinColor = new ResourcesAsset();

    /// <summary>
    /// One entry per spawned stall, null where nothing spawned, so index i always means stall i and
    /// m_HorseOrder[i].
    /// </summary>
    private List<NurtureCharacter> m_Horses = new List<NurtureCharacter>();
    private float m_WishTimer;

    public ScrollCamera Camera
    {
        get { return m_ScrollCamera; }
    }

    public NurtureCharacter CurrentHorse
    {
        get { return m_CurrentHorseIndex >= 0 && m_CurrentHorseIndex < m_Horses.Count ? m_Horses[m_CurrentHorseIndex] : null; }
    }

    public float ObjectsZPosition
    {
        get { return m_ObjectsZPosition; }
    }

    public override void Awake()
    {
        base.Awake();

        // The index is static and outlives a scene load, so each new scene starts from 0 here.
        m_CurrentHorseIndex = 0;
        if (m_ScrollCamera == null)
        {
            m_ScrollCamera = FindObjectOfType<ScrollCamera>();
        }
    }

    private void Start()
    {
        SpawnHorses();

        if (m_ScrollCamera != null)
        {
            // Clamped to the spawned horses: a start pet of 5 with 3 horses gives 2, and with no
            // horses it gives 0.
            m_CurrentHorseIndex = Mathf.Clamp(m_ScrollCamera.m_StartPet, 0, Mathf.Max(0, m_Horses.Count - 1));
            m_ScrollCamera.SetInitial(0);
        }

        ResetWishTimer();
    }

    private void Update()
    {
        // The countdown pauses while selecting, while a wish is up, and until the FEED_MENU
        // tutorial is complete.
        if (!m_InNurture || m_CurrentWish != WishType.None || !Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.FEED_MENU))
        {
            return;
        }

        m_WishTimer -= Time.deltaTime;
        if (m_WishTimer <= 0f)
        {
            // The int Range excludes its top, so (Food, Fashion + 1) yields Food, Brush or
            // Fashion, never None. The timer is not reset here but in CompleteWish and
            // TransitionToNurtureAnimal.
            AddWish((WishType)UnityEngine.Random.Range((int)WishType.Food, (int)WishType.Fashion + 1));
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        foreach (NurtureCharacter l_Horse in m_Horses)
        {
            if (l_Horse != null)
            {
                // Removes the handlers SpawnHorses added.
                l_Horse.m_OnTap -= OnTapHorse;
            }
        }
    }

    #region Stalls and selection
    private void SpawnHorses()
    {
        List<HorseType> l_Order = Singleton<GameplayManager>.Instance.m_HorseOrder;
        // Extra horses or extra stalls are left out: 4 horses and 3 stalls spawn 3.
        int l_Count = Mathf.Min(l_Order.Count, m_Stalls.Count);

        for (int i = 0; i < l_Count; i++)
        {
            GameObject l_Object = m_Stalls[i].SpawnHorse(l_Order[i]);
            NurtureCharacter l_Horse = l_Object != null ? l_Object.GetComponent<NurtureCharacter>() : null;
            m_Horses.Add(l_Horse);

            if (l_Horse != null)
            {
                l_Horse.m_OnTap += OnTapHorse;
                l_Horse.SetIdle(true);
            }
        }
    }

    // The camera stopped at i_CameraX: the stall nearest to it is the current one.
    public void UpdateSelection(float i_CameraX)
    {
        if (m_InNurture || m_Horses.Count == 0)
        {
            return;
        }

        float l_Spacing = m_ScrollCamera != null && m_ScrollCamera.m_Spacing > 0f ? m_ScrollCamera.m_Spacing : 1f;
        // Adding 0.5 before flooring rounds to the nearest stall. With spacing 5, x 7.4 gives
        // 1.98, so stall 1, and x 7.6 gives 2.02, so stall 2. A missing camera or a spacing of 0
        // or less falls back to 1.
        m_CurrentHorseIndex = Mathf.Clamp(Mathf.FloorToInt(i_CameraX / l_Spacing + 0.5f), 0, m_Horses.Count - 1);
    }

    // The current stall again (a tap) picks its horse; another stall (a swipe) only moves the camera there.
    public void OnSelectHorse(int i_Index)
    {
        if (m_InNurture || m_Horses.Count == 0)
        {
            return;
        }

        i_Index = Mathf.Clamp(i_Index, 0, m_Horses.Count - 1);
        if (i_Index != m_CurrentHorseIndex)
        {
            m_CurrentHorseIndex = i_Index;
            return;
        }

        NurtureCharacter l_Horse = CurrentHorse;
        if (l_Horse == null)
        {
            return;
        }

        // A locked horse can stand in front but cannot be opened; only the locked sound plays.
        if (!IsHorseUnlocked(l_Horse.m_Type))
        {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_item_locked);
            return;
        }

        // When a listener is set, it is called instead, and no transition starts here.
        if (m_SelectHorseCallback != null)
        {
            m_SelectHorseCallback();
        }
        else
        {
            TransitionToNurtureAnimal();
        }
    }

    private void OnTapHorse(int i_HorseType)
    {
        // The horse's type is turned into its stall index through m_HorseOrder. A type not in the
        // order is ignored, and tapping a horse in another stall only makes that stall current.
        int l_Index = Singleton<GameplayManager>.Instance.m_HorseOrder.IndexOf((HorseType)i_HorseType);
        if (l_Index >= 0)
        {
            OnSelectHorse(l_Index);
        }
    }

    private bool IsHorseUnlocked(HorseType i_Type)
    {
        int l_Level;
        // A horse with no unlock-level entry, or with a level of 0, counts as unlocked.
        return !Singleton<GameplayManager>.Instance.m_HorseUnlockLevel.TryGetValue((int)i_Type, out l_Level) || l_Level == 0;
    }
    #endregion

    #region Transitions
    public void TransitionToNurtureAnimal()
    {
        m_InNurture = true;

        if (m_ScrollCamera != null)
        {
            m_ScrollCamera.ChangeState(ScrollCamera.State.Nurture);
        }

        if (CurrentHorse != null)
        {
            CurrentHorse.SetIdle(false);
        }

        // Restarting the timer makes the first wish come between m_WishTimerMin and m_WishTimerMax
        // seconds after entering.
        ResetWishTimer();
    }

    // Leaves m_Interaction alone: NurturingWindow changes it itself when it closes the item list.
    public void TransitionToSelectAnimal()
    {
        m_InNurture = false;

        if (CurrentHorse != null)
        {
            CurrentHorse.SetIdle(true);
        }

        if (m_ScrollCamera != null)
        {
            m_ScrollCamera.ChangeState(ScrollCamera.State.Selector);
        }

        if (m_CurrentWish != WishType.None)
        {
            // The wish is dropped, not completed, and the timer stays as it is until the next
            // TransitionToNurtureAnimal restarts it.
            m_CurrentWish = WishType.None;
            if (m_RemoveWish != null)
            {
                m_RemoveWish();
            }
        }
    }
    #endregion

    #region Wishes
    private void AddWish(WishType i_Wish)
    {
        m_CurrentWish = i_Wish;
        if (m_AddWishCallback != null)
        {
            m_AddWishCallback(i_Wish);
        }
    }

    public bool CompleteWish(WishType i_Wish)
    {
        // Only the wish now showing can be completed; the result tells the caller whether it
        // counted.
        if (i_Wish == WishType.None || i_Wish != m_CurrentWish)
        {
            return false;
        }

        m_CurrentWish = WishType.None;
        ResetWishTimer();

        if (m_RemoveWish != null)
        {
            m_RemoveWish();
        }
        return true;
    }

    private void ResetWishTimer()
    {
        m_WishTimer = UnityEngine.Random.Range(m_WishTimerMin, m_WishTimerMax);
    }
    #endregion

    #region Fashion
    public Vector3 GetFXPosition(FashionDatas.ItemType i_Type)
    {
        FashionCharacter l_Character = CurrentHorse != null ? CurrentHorse.GetComponent<FashionCharacter>() : null;
        if (l_Character == null)
        {
            return Vector3.zero;
        }

        Transform l_Point = null;
        // Head and Hooves items have their own points; every other item type uses the body point.
        switch (i_Type)
        {
            case FashionDatas.ItemType.Head:
                l_Point = l_Character.m_HeadPosition;
                break;
            case FashionDatas.ItemType.Hooves:
                l_Point = l_Character.m_ShoesPosition;
                break;
            default:
                l_Point = l_Character.m_BodyPosition;
                break;
        }

        // A missing point falls back to the horse's root, and a missing horse or FashionCharacter
        // falls back to the world origin.
        return l_Point != null ? l_Point.position : l_Character.transform.position;
    }

    public void UpdateFashionPanels()
    {
        Window l_Window = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.NurturingWindow);
        if (l_Window == null)
        {
            return;
        }

        // GetComponentsInChildren without an argument skips inactive objects, so only the panels
        // shown at the time are refreshed.
        foreach (FashionPanel l_Panel in l_Window.GetComponentsInChildren<FashionPanel>())
        {
            l_Panel.UpdatePanel();
        }
    }
    #endregion
}
