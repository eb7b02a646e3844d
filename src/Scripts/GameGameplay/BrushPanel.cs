/*
 * Drives one brush entry in a scrolling UI list. InitPanel shows the entry as locked or unlocked,
 * fills its icon and adds a "new" marker when a notification is pending. A press on an unlocked
 * entry arms m_DragPressed in DragStart, and the first allowed Drag then calls CreateObject, which
 * spawns the BrushObject in the world, clears the notification, stops horizontal scrolling and
 * registers CancelAction with LevelUpPopup. Later Drag calls forward to the brush, and DragEnd
 * undoes the scroll lock and the subscription and stops the brush. m_StartPosition equal to
 * Vector3.zero marks that no drag is active.
 */
using RenneVan;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BrushPanel : BasePanel
{
    private BrushDatas.Data m_Data;

    [SerializeField]
    private Image m_Icon = null;

    private BrushObject m_BrushObject;
    [SerializeField]
    private LayerMask m_Mask = 0;
    
    private ScrollRect m_ScrollRect;
    /// <summary>
    /// Set by DragStart for an unlocked item and cleared by CreateObject, so one press spawns at
    /// most one brush.
    /// </summary>
    private bool m_DragPressed = false;

    /// <summary>
    /// Kept so OnApplicationFocus and OnApplicationPause can end a drag without a fresh pointer
    /// event.
    /// </summary>
    private PointerEventData m_LastEventData = null;
    public void InitPanel(BrushDatas.Data i_Data, ScrollRect i_ScrollRect)
    {
        m_Data = i_Data;
        m_ScrollRect = i_ScrollRect;

        int unlockLevel = GameplayManager.Instance.LevelUnlocked(m_Data);

        // A level of zero or below means the item is already available. A positive value is the
        // level shown on the lock.
        if (unlockLevel <= 0)
        {
            m_Lock.gameObject.SetActive(false);
            m_BG.material = VisualModification.ShaderRegular;
            GetComponent<Text>().raycastTarget = true;
            m_EventButton.enabled = true;
        }
        else
        {
            m_Lock.gameObject.SetActive(true);
            m_LockText.text = unlockLevel.ToString();
            m_BG.material = VisualModification.ShaderDesaturated;
            GetComponent<Text>().raycastTarget = false;
            m_EventButton.enabled = false;
        }

        // For a 3D icon the prefab is instantiated, placed against m_Icon through its IconInfo,
        // and hidden before the delayed coroutine starts.
        if (m_Data.m_3DIcon)
        {
            BrushObject brushObject = m_Data.m_Prefab.Instantiate<BrushObject>();
            IconInfo iconInfo = brushObject.GetComponent<IconInfo>();

            if (iconInfo != null)
            {
                iconInfo.Apply(m_Icon.transform);
            }
            else
            {
                Debug.LogError("Object must have the IconInfo Component : " + brushObject);
            }

            brushObject.gameObject.SetActive(false);

            StartCoroutine(EnableAfterDelay(brushObject.gameObject, .07f));
        }
        else
        {
            m_Icon.sprite = m_Data.m_Icon.Load<Sprite>();
        }

        if (GameplayManager.Instance.m_Notifications.ContainsKey(i_Data.m_ID))
        {
            m_IconNew = GameplayManager.Instance.m_IcoNew.Instantiate(m_PositionNew.position, Quaternion.identity);
            m_IconNew.transform.SetParent(m_PositionNew);
            m_IconNew.transform.localScale = Vector3.one;
        }
    }

    public void RemoveNotification()
    {
        if (GameplayManager.Instance.RemoveNewNotification(m_Data.m_ID))
        {
            if (m_OnNotificationClear != null)
            {
                m_OnNotificationClear();
            }

            if (m_IconNew != null)
            {
                Destroy(m_IconNew);
            }
        }
    }

    #region DRAG
    public override void DragStart(PointerEventData i_Data)
    {
        if (!GameplayManager.Instance.IsItemUnlocked(m_Data))
        {
            AudioManager.Instance.Play(AudioID_Global.ui_item_locked);
        }
        else
        {
            m_DragPressed = true;
            AudioManager.Instance.Play(AudioID_Global.ui_item_snaptofinger);

            base.DragStart(i_Data);
        }
    }

    public override bool Drag(PointerEventData i_Data)
    {
        // If object was not created yet, create it none the less
        if (m_DragPressed == true)
        {
            // A brush that is being destroyed counts as absent, so a new one is spawned while the
            // old one finishes.
            if (m_BrushObject == null || m_BrushObject.m_Destroying == true)
            {
                if (AllowDrag(i_Data.position) == true && m_StartPosition != Vector3.zero)
                {
                    CreateObject(i_Data);
                    m_BrushObject.DragStart(i_Data);
                }
            }
        }

        // If not allowed, do not exec function
        if (m_BrushObject == null || GameplayManager.Instance.IsItemUnlocked(m_Data) == false)
        {
            return false;
        }

        // Stored for later use if the app loses focus or pauses mid-drag.
        m_LastEventData = i_Data;
        m_BrushObject.OnDrag(i_Data);
        return true;
    }

    public override void DragEnd(PointerEventData i_Data)
    {
        base.DragEnd(i_Data);
        m_ScrollRect.horizontal = true;
        // Resetting to zero marks the drag as finished, which the focus and pause handlers check
        // before calling DragEnd again.
        m_StartPosition = Vector3.zero;

        // Can cancel with events on UI failsafe
        LevelUpPopup.m_CancelActions -= CancelAction;

        if (m_BrushObject == null || GameplayManager.Instance.IsItemUnlocked(m_Data) == false)
        {
            return;
        }

        m_BrushObject.OnStopDrag();

        NurtureManager.Instance.CurrentHorse.CancelRub();
    }

    void OnApplicationFocus(bool i_Focus)
    {
        if (!i_Focus && m_StartPosition != Vector3.zero)
        {
            DragEnd(m_LastEventData);
        }
    }

    void OnApplicationPause(bool i_Pause)
    {
        if (i_Pause && m_StartPosition != Vector3.zero)
        {
            DragEnd(m_LastEventData);
        }
    }

    public void CreateObject(PointerEventData i_Data)
    {
        // Remove New Notification
        RemoveNotification();

        // Can cancel with events on UI failsafe
        LevelUpPopup.m_CancelActions += CancelAction;

        m_ScrollRect.horizontal = false;

        Vector3 pos = i_Data.position;
        // The z value sets the depth at which the pointer's screen position is projected, placing
        // the brush on the plane used for objects.
        pos.z = NurtureManager.Instance.ObjectsZPosition;
        pos = Camera.main.ScreenToWorldPoint(pos);

        m_BrushObject = m_Data.m_Prefab.Instantiate<BrushObject>(pos, Quaternion.identity);

        // Puts the brush and all its children on the RenderOverUI layer.
        HelperFunctions.SetLayerRecursive(m_BrushObject.transform, LayerMask.NameToLayer("RenderOverUI"));
        m_BrushObject.InitObject(m_Data);
        m_BrushObject.OnDrag(i_Data);

        // Disarms the press so the next Drag call forwards to this brush instead of spawning
        // another.
        m_DragPressed = false;
    }

    public void CancelAction()
    {
        // Runs when LevelUpPopup raises m_CancelActions, ending the drag as if the pointer were
        // released but with no event data.
        DragEnd(null);
    }

    #endregion

}
