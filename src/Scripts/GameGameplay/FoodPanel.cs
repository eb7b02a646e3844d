/*
 * Shows one food item with its remaining count, and spawns a FoodObject when the item is tapped or
 * dragged. UpdatePanel refreshes the count and lock state. It runs on GameplayManager's
 * m_OnObjectCountChange event and is also handed to each spawned FoodObject. A tap creates the
 * object off-screen and ends the "drag" one frame later with null data. A drag creates the object
 * at the pointer once AllowDrag passes. m_FoodObject being non-null marks an object in hand.
 */
using RenneVan;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// An item In the Food Panel UI, Implements Drag Handling
public class FoodPanel : BasePanel
{
    private FoodDatas.Data m_Data;

    [SerializeField]
    private Image m_Icon = null;

    [SerializeField]
    private Text m_Count = null;
    /// <summary>
    /// Set in CreateObject and cleared in DragEnd; Tap refuses to run while it is set.
    /// </summary>
    private FoodObject m_FoodObject;
    private GameObject m_FX;

    private ScrollRect m_ScrollRect;

    private PointerEventData m_LastEventData = null;

    /// <summary>
    /// A 3D icon instantiates the prefab, applies its IconInfo to the icon, hides it, and enables
    /// it after .07 seconds; otherwise a sprite is loaded. OnDestroy removes the event subscription
    /// made here.
    /// </summary>
    public void InitPanel(FoodDatas.Data i_Data, ScrollRect i_ScrollRect)
    {
        m_Data = i_Data;
        m_ScrollRect = i_ScrollRect;
        if (m_Data.m_3DIcon)
        {
            m_Icon.gameObject.SetActive(true);
            FoodObject foodObject = m_Data.m_Prefab.Instantiate<FoodObject>(Vector3.zero, Quaternion.identity);
            

            IconInfo iconInfo = foodObject.GetComponent<IconInfo>();

            if (iconInfo != null)
            {
                iconInfo.Apply(m_Icon.transform);
            }
            else
            {
                Debug.LogError("Object must have the IconInfo Component : " + foodObject);
            }

            foodObject.gameObject.SetActive(false);

            StartCoroutine(EnableAfterDelay(foodObject.gameObject, .07f));
        }
        else
        {
            m_Icon.sprite = m_Data.m_Icon.Load<Sprite>();
        }
        UpdatePanel();
        GameplayManager.Instance.m_OnObjectCountChange += UpdatePanel;


        if (GameplayManager.Instance.m_Notifications.ContainsKey(i_Data.m_ID))
        {
            m_IconNew = GameplayManager.Instance.m_IcoNew.Instantiate(m_PositionNew.position, Quaternion.identity);
            m_IconNew.transform.SetParent(m_PositionNew);
            m_IconNew.transform.localScale = Vector3.one;
        }
    }

    public void UpdatePanel()
    {
        // A destroyed Unity object compares equal to null, so event callbacks that arrive after
        // destruction return before touching UI.
        if (this == null)
        {
            return;
        }

        m_Count.text = GameplayManager.Instance.GetItemCount(m_Data).ToString();
        if (GameplayManager.Instance.IsItemUnlocked(m_Data) == false)
        {
            m_LockText.text = GameplayManager.Instance.LevelUnlocked(m_Data).ToString();
            m_Lock.gameObject.SetActive(true);
            m_EventButton.enabled = false;
            m_Count.transform.parent.gameObject.SetActive(false);
            m_BG.raycastTarget = false;
        }
        else
        {
            m_Count.transform.parent.gameObject.SetActive(true);

            // The count is checked through its text. An unlocked item with 0 left stays visible
            // but cannot be pressed.
            if (m_Count.text == "0")
            {
                m_EventButton.enabled = false;
                m_BG.raycastTarget = false;
            }
            else
            {
                m_EventButton.enabled = true;
                m_BG.raycastTarget = true;
            }


            m_Lock.gameObject.SetActive(false);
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
    public override void Tap()
    {
        // Refused while an object is already spawned or when none are left.
        if (m_FoodObject != null || GameplayManager.Instance.GetItemCount(m_Data) <= 0)
        {
            AudioManager.Instance.Play(AudioID_Global.ui_item_locked);
            return;
        }

        // Remove New Notification
        RemoveNotification();

        // With null data the object spawns at (1000, 1000, 1000) rather than under a pointer.
        CreateObject(null);
        StartCoroutine(TapMoveInBasket());
    }

    /// <summary>
    /// Waits one frame after spawning, then ends with null data, which reaches OnStopDrag as true.
    /// </summary>
    public IEnumerator TapMoveInBasket()
    {
        yield return null;

        DragEnd(null);
    }

    public override void DragStart(PointerEventData i_Data)
    {
        if (GameplayManager.Instance.GetItemCount(m_Data) <= 0)
        {
            // An empty stock plays the "no more" sound and does not start the drag.
            AudioManager.Instance.Play(AudioID_Global.ui_food_nomore);
            return;
        }
        AudioManager.Instance.Play(AudioID_Global.ui_item_snaptofinger);

        base.DragStart(i_Data);
    }

    public override bool Drag(PointerEventData i_Data)
    {
        // If object was not created yet, create it none the less
        if (m_FoodObject == null)
        {
            // The object is created on the first drag event where AllowDrag passes after DragStart
            // set a start position.
            if (AllowDrag(i_Data.position) == true && m_StartPosition != Vector3.zero)
            {
                CreateObject(i_Data);

                LevelUpPopup.m_CancelActions += CancelAction;
            }
        }

        // If not allowed, do not exec function
        if (m_FoodObject == null)
        {
            return false;
        }

        m_LastEventData = i_Data;
        m_FoodObject.OnDrag(i_Data);
        return true;
    }

    public override void DragEnd(PointerEventData i_Data)
    {
        base.DragEnd(i_Data);
        m_ScrollRect.horizontal = true;
        m_StartPosition = Vector3.zero;

        // Can cancel with events on UI failsafe
        LevelUpPopup.m_CancelActions -= CancelAction;

        if (m_FoodObject == null)
        {
            return;
        }

        HelperFunctions.SetLayerRecursive(m_FoodObject.transform, LayerMask.NameToLayer("Default"));
        // True for taps and CancelAction, false for a real release.
        m_FoodObject.OnStopDrag(i_Data == null);

        m_FoodObject = null;
    }

    void OnApplicationFocus(bool i_Focus)
    {
        // Checks m_FoodObject, not m_StartPosition, so this fires only while an object is actually
        // held.
        if (!i_Focus && m_FoodObject != null)
        {
            DragEnd(m_LastEventData);
        }
    }

    void OnApplicationPause(bool i_Pause)
    {
        if (i_Pause && m_FoodObject != null)
        {
            DragEnd(m_LastEventData);
        }
    }


    public void CreateObject(PointerEventData i_Data)
    {
        // Remove New Notification
        RemoveNotification();

        m_ScrollRect.horizontal = false;

        Vector3 pos = Vector3.one * 1000f;

        if (i_Data != null)
        {
            pos = i_Data.position;
            // The z value is the distance from the camera, so ScreenToWorldPoint places the food
            // at NurtureManager's object depth under the pointer.
            pos.z = NurtureManager.Instance.ObjectsZPosition;
            pos = Camera.main.ScreenToWorldPoint(pos);
        }

        m_FoodObject = m_Data.m_Prefab.Instantiate<FoodObject>(pos, Quaternion.identity);

        HelperFunctions.SetLayerRecursive(m_FoodObject.transform, LayerMask.NameToLayer("RenderOverUI"));
        // Passes UpdatePanel so the object can refresh this panel's count.
        m_FoodObject.InitObject(m_Data, UpdatePanel);
    }

    public void OnDestroy()
    {
        // Unsubscribes only when GameplayManager.Exists() returns true; the cancel handler is
        // removed regardless.
        if (GameplayManager.Exists())
        {
            GameplayManager.Instance.m_OnObjectCountChange -= UpdatePanel;
        }
        LevelUpPopup.m_CancelActions -= CancelAction;
    }

    public void CancelAction()
    {
        DragEnd(null);
    }

    #endregion
}
