/*
 * Controls one horse in the nurture scene through a small state machine (Idle, Rubbing, Feeding,
 * RubbingSuccess) that drives its Animator triggers and sounds. Food objects queue completion
 * callbacks through PickupFood and DropFood in an oldest-first list. A call to FoodConsumed
 * invokes and removes the oldest, clearing FoodObject.m_InUse when it was the last. BeginRub
 * starts a countdown that Update runs down to RubSuccess unless CancelRub intervenes. SetIdle
 * switches colliders, animation and stall doors between selector and nurture modes. Taps and
 * presses from FingerInput are forwarded to m_OnTap and m_OnPointerDown.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

public class NurtureCharacter : MonoBehaviour
{
    public FingerInput Input
    {
        get { return m_Input; }
    }

    public HorseType m_Type;
    [HideInInspector]
    public HorseSpawner m_Spawner;
    public List<BoxCollider> m_CollidersNurture;
    public BoxCollider m_ColliderSelection;
    public const string PMTR_OPEN = "Open";
    public const string PMTR_CLOSE = "Close";

    private enum State
    {
        Idle,
        Rubbing,
        Feeding,
        RubbingSuccess
    }

    private State m_State;
    /// <summary>
    /// Callbacks of picked-up food objects, oldest first; its count decides when the eager and idle
    /// triggers fire.
    /// </summary>
    private List<System.Action> m_FoodConsumedCallback;
    /// <summary>
    /// Replaced on every accepted BeginRub and invoked by RubSuccess.
    /// </summary>
    private System.Action m_RubCompletedCallback;

    /// <summary>
    /// Seconds left before a rub succeeds; only counts down in the Rubbing state.
    /// </summary>
    private float m_RubTimer;
    /// <summary>
    /// Receives the horse type as an int on each tap.
    /// </summary>
    public System.Action<int> m_OnTap;
    public System.Action m_OnPointerDown;

    public Animator m_DoorFrame;
    public Animator m_Door;
    public Material m_BasketMaterial;

    [HideInInspector]
    public Transform m_Mouth;
    /// <summary>
    /// Reach radius in world units used by FoodObject both for highlighting and for feeding.
    /// </summary>
    public float m_MouthDistance = 1.0f;

    private FingerInput m_Input;
    public Animator m_Animator;
    /// <summary>
    /// Each of these ints is passed to m_Animator as a trigger parameter id.
    /// </summary>
    [AnimatorParameter("m_Animator")]
    public int m_IdleCancelGroom;
    [AnimatorParameter("m_Animator")]
    public int m_Idle;
    [AnimatorParameter("m_Animator")]
    public int m_Selector;
    [AnimatorParameter("m_Animator")]
    public int m_Eat;
    [AnimatorParameter("m_Animator")]
    public int m_Eager;
    [AnimatorParameter("m_Animator")]
    public int m_Groom;
    [AnimatorParameter("m_Animator")]
    public int m_GroomSuccess;
    [AnimatorParameter("m_Animator")]
    public int m_FashionReactionHooves;
    [AnimatorParameter("m_Animator")]
    public int m_FashionReactionHead;
    [AnimatorParameter("m_Animator")]
    public int m_FashionReactionBody;

    /// <summary>
    /// Selector mode disables the nurture colliders, enables the selection collider and closes the
    /// stall; nurture mode does the reverse. Each trigger set is paired with a reset of the
    /// opposite one, so a trigger left pending from the last switch cannot fire afterwards. Without
    /// an Animator nothing changes, colliders included.
    /// </summary>
    public void SetIdle(bool i_InSelector)
    {
        if (m_Animator == null)
        {
            return;
        }

        if (i_InSelector)
        {
            foreach (BoxCollider l_Collider in m_CollidersNurture)
            {
                l_Collider.enabled = false;
            }
            m_ColliderSelection.enabled = true;
            m_Animator.SetTrigger(m_Selector);
            m_Animator.ResetTrigger(m_Idle);
            m_Door.SetTrigger(PMTR_CLOSE);
            m_DoorFrame.SetTrigger(PMTR_CLOSE);
            m_Door.ResetTrigger(PMTR_OPEN);
            m_DoorFrame.ResetTrigger(PMTR_OPEN);
        }
        else
        {
            foreach (BoxCollider l_Collider in m_CollidersNurture)
            {
                l_Collider.enabled = true;
            }
            m_ColliderSelection.enabled = false;
            m_Animator.SetTrigger(m_Idle);
            m_Animator.ResetTrigger(m_Selector);
            m_Door.SetTrigger(PMTR_OPEN);
            m_DoorFrame.SetTrigger(PMTR_OPEN);
            m_Door.ResetTrigger(PMTR_CLOSE);
            m_DoorFrame.ResetTrigger(PMTR_CLOSE);
        }
    }

    /// <summary>
    /// Counts down only while Rubbing, e.g. m_RubTimerSuccess 2 at 60 fps succeeds after about 120
    /// frames; RubSuccess leaves Rubbing, so it fires once.
    /// </summary>
    private void Update()
    {
        if (m_State == State.Rubbing)
        {
            m_RubTimer -= Time.deltaTime;

            if (m_RubTimer <= 0.0f)
            {
                RubSuccess();
            }
        }
    }

    /// <summary>
    /// Each sound is played only if not already playing, so repeated calls do not stack them.
    /// </summary>
    private void HorseReady()
    {
        if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.obj_stall_open))
        {
            Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.obj_stall_open);
        }

        switch (m_Type)
        {
            case HorseType.Bella:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse02_selected))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse02_selected);
                }
                break;
            case HorseType.Sparky:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse03_selected))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse03_selected);
                }
                break;
            case HorseType.Jumper:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse01_selected))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse01_selected);
                }
                break;
            case HorseType.Lucy:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse04_selected))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse04_selected);
                }
                break;
        }
    }

    private void HorseIdle()
    {
        // Only the horse at the current order index speaks, and only on half the calls:
        // Random.Range(0, 2) returns 0 or 1, and 0 returns early.
        if (Singleton<GameplayManager>.Instance.m_HorseOrder[NurtureManager.m_CurrentHorseIndex] != m_Type || Random.Range(0, 2) == 0)
        {
            return;
        }

        switch (m_Type)
        {
            case HorseType.Bella:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse02_idle))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse02_idle);
                }
                break;
            case HorseType.Sparky:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse03_idle))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse03_idle);
                }
                break;
            case HorseType.Jumper:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse01_idle))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse01_idle);
                }
                break;
            case HorseType.Lucy:
                if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse04_idle))
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse04_idle);
                }
                break;
        }
    }

    private void OnDestroy()
    {
        // Removes the handlers added in Awake.
        m_Input.Tap_Evt -= OnTap;
        m_Input.Down_Evt -= OnPointerDown;
    }

    private void OnTap(PointerEventData i_EventData)
    {
        if (m_OnTap != null)
        {
            m_OnTap.Invoke((int)m_Type);
        }
    }

    private void OnPointerDown(PointerEventData i_EventData)
    {
        if (m_OnPointerDown != null)
        {
            m_OnPointerDown.Invoke();
        }
    }

    public bool IsIdle()
    {
        return m_State == State.Idle;
    }

    /// <summary>
    /// Runs at instantiation, so the callback list exists before a food object's first PickupFood.
    /// </summary>
    private void Awake()
    {
        m_Input = GetComponent<FingerInput>();
        m_Input.Tap_Evt += OnTap;
        m_Input.Down_Evt += OnPointerDown;
        m_State = State.Idle;
        m_FoodConsumedCallback = new List<System.Action>();
    }

    /// <summary>
    /// The first pickup plays the eager animation and enters Feeding; later pickups only queue
    /// their callback.
    /// </summary>
    public void PickupFood(System.Action callback)
    {
        if (m_FoodConsumedCallback.Count == 0)
        {
            m_Animator.SetTrigger(m_Eager);
            m_State = State.Feeding;
        }

        m_FoodConsumedCallback.Add(callback);
    }

    public void EagerSound()
    {
        if (!Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse_fed_anticipate))
        {
            Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse_fed_anticipate);
        }
    }

    /// <summary>
    /// Starts the eat animation and silences the anticipation sound.
    /// </summary>
    public void GiveFood()
    {
        m_Animator.SetTrigger(m_Eat);
        if (Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse_fed_anticipate))
        {
            Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.chr_horse_fed_anticipate);
        }
    }

    /// <summary>
    /// With exactly one callback queued, the horse returns to idle and the anticipation sound stops
    /// before removal. Remove deletes the first matching delegate and ignores one that is absent.
    /// Once the list is empty, m_InUse is cleared so the next item can be fed.
    /// </summary>
    public void DropFood(System.Action callback)
    {
        if (m_FoodConsumedCallback.Count == 1)
        {
            m_Animator.SetTrigger(m_IdleCancelGroom);
            m_Animator.ResetTrigger(m_Eager);
            m_State = State.Idle;

            if (Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.chr_horse_fed_anticipate))
            {
                Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.chr_horse_fed_anticipate);
            }
        }

        m_FoodConsumedCallback.Remove(callback);

        if (m_FoodConsumedCallback.Count == 0)
        {
            FoodObject.m_InUse = false;
        }
    }

    public void BeginRub(System.Action callback)
    {
        // Ignored while already rubbing, so repeated calls neither restart the timer nor retrigger
        // the groom animation.
        if (m_State == State.Rubbing)
        {
            return;
        }

        m_RubTimer = Singleton<NurtureManager>.Instance.m_RubTimerSuccess;
        m_State = State.Rubbing;
        m_Animator.SetTrigger(m_Groom);

        m_RubCompletedCallback = callback;
    }

    public void CancelRub()
    {
        // Only a rub still in progress is cancelled; any other state returns unchanged.
        if (m_State != State.Rubbing || m_State == State.RubbingSuccess)
        {
            return;
        }

        m_Animator.SetTrigger(m_IdleCancelGroom);
        m_Animator.ResetTrigger(m_Groom);
        m_State = State.Idle;
    }

    /// <summary>
    /// Invokes the oldest callback, then removes it. With two items queued, the first call runs the
    /// older item's FoodConsumed and leaves one entry, so m_InUse stays set. A null entry is
    /// removed without being invoked.
    /// </summary>
    public void FoodConsumed()
    {
        // check if list not empty
        if (m_FoodConsumedCallback.Count > 0)
        {
            // first object is the oldest one fed
            if (m_FoodConsumedCallback[0] != null)
            {
                m_FoodConsumedCallback[0].Invoke();

                // if last item to be consumed and dropped
                if (m_FoodConsumedCallback.Count == 1)
                {
                    FoodObject.m_InUse = false;
                }
            }
        }

        if (m_FoodConsumedCallback.Count > 0)
        {
            m_FoodConsumedCallback.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns to Idle without touching queued food callbacks.
    /// </summary>
    private void FoodCompleted()
    {
        m_State = State.Idle;
    }

    /// <summary>
    /// Runs the rub callback before the type's groomed sound, then enters RubbingSuccess, which
    /// stops Update's countdown and makes CancelRub return until RubCompleted resets to Idle.
    /// </summary>
    public void RubSuccess()
    {
        m_Animator.SetTrigger(m_GroomSuccess);

        if (m_RubCompletedCallback != null)
        {
            m_RubCompletedCallback.Invoke();
        }

        switch (m_Type)
        {
            case HorseType.Jumper:
                Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse01_groomed_reaction);
                break;
            case HorseType.Bella:
                Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse02_groomed_reaction);
                break;
            case HorseType.Sparky:
                Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse03_groomed_reaction);
                break;
            case HorseType.Lucy:
                Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse04_groomed_reaction);
                break;
        }

        m_State = State.RubbingSuccess;
    }

    public void RubCompleted()
    {
        m_State = State.Idle;
    }

    /// <summary>
    /// The style tutorial completes on every equip; the reaction and sounds play only while the
    /// manager reports m_InNurture.
    /// </summary>
    public void EquipItem(FashionDatas.ItemType i_Type)
    {
        Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.STYLE_MENU);
        switch (i_Type)
        {
            case FashionDatas.ItemType.Head:
                {
                    if (Singleton<NurtureManager>.Instance.m_InNurture)
                    {
                        m_Animator.SetTrigger(m_FashionReactionHead);
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_item_equip);
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse_styled_head);
                    }

                    break;
                }
            case FashionDatas.ItemType.Body:
                {
                    if (Singleton<NurtureManager>.Instance.m_InNurture)
                    {
                        m_Animator.SetTrigger(m_FashionReactionBody);
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_item_equip);
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse_styled_body);
                    }

                    break;
                }
            case FashionDatas.ItemType.Hooves:
                {
                    if (Singleton<NurtureManager>.Instance.m_InNurture)
                    {
                        m_Animator.SetTrigger(m_FashionReactionHooves);
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_item_equip);
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.chr_horse_styled_hoove);
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Unlike EquipItem, always plays the body reaction, with no nurture check.
    /// </summary>
    public void EquipSkin()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_item_equip);
        m_Animator.SetTrigger(m_FashionReactionBody);
    }
}
