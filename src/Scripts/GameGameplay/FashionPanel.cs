/*
 * Shows one clothing or skin item in a scrolling list, and lets the player equip it by tapping or
 * dragging it onto the current horse. InitPanelDelay assigns the data, sets the lock state from
 * the unlock level, and instantiates the prefab into m_Fashion. That instance supplies the icon
 * and handles all drag behaviour. A drag is in progress while m_StartPosition is non-zero, and
 * m_3DObject is non-null only between CreateObject and DragEnd. The check mark tracks the equipped
 * state and fades in or out once the panel is initialized.
 */
using RenneVan;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// An item In the Fashion Panel UI. Implements Drag Handling
public class FashionPanel : BasePanel
{
    private FashionDatas.Data m_Data;

    [SerializeField]
    private Image m_Icon = null;

    [SerializeField]
    private GameObject m_Check = null;

    /// <summary>
    /// Prefab instance made in InitPanelDelay; it provides the IconInfo for the icon and receives
    /// CreateDragObject, OnDrag and OnStopDrag.
    /// </summary>
    private FashionItemBase m_Fashion;
    /// <summary>
    /// Drag creates this object when it is null; DragEnd sets it back to null.
    /// </summary>
    private GameObject m_3DObject; // 3D object being placed

    private ScrollRect m_ScrollRect;

    /// <summary>
    /// Saved on every successful Drag so that losing focus or pausing can end the drag with real
    /// pointer data.
    /// </summary>
    private PointerEventData m_LastEventData = null;

    /// <summary>
    /// Stays false until InitPanelDelay finishes, so the first UpdatePanel sets the check directly
    /// instead of fading it.
    /// </summary>
    private bool m_Initialized;

    public void InitPanel(FashionDatas.Data i_Data, ScrollRect i_ScrollRect, bool i_DoDelay = true)
    {
        StartCoroutine(InitPanelDelay(i_Data, i_ScrollRect, i_DoDelay));
    }

    /// <summary>
    /// Activates the check first, then raises alpha once per frame: 0, .25, .5 (held for two
    /// frames), .75, and finally 1 after five yields.
    /// </summary>
    public IEnumerator EnableCheck()
    {
        Image img = m_Check.GetComponent<Image>();
        Color imgColor = img.color;

        m_Check.SetActive(true);

        imgColor.a = 0f;
        img.color = imgColor;
        yield return null;

        imgColor.a = .25f;
        img.color = imgColor;
        yield return null;

        imgColor.a = .5f;
        img.color = imgColor;
        yield return null;
        img.color = imgColor;
        yield return null;

        imgColor.a = .75f;
        img.color = imgColor;
        yield return null;

        imgColor.a = 1f;
        img.color = imgColor;
    }

    /// <summary>
    /// Fades alpha from 1 down to 0 over four frames and deactivates the check only at the end, so
    /// activeSelf stays true during the fade.
    /// </summary>
    public IEnumerator DisableCheck()
    {
        Image img = m_Check.GetComponent<Image>();
        Color imgColor = img.color;

        m_Check.SetActive(true);

        imgColor.a = 1f;
        img.color = imgColor;
        yield return null;

        imgColor.a = .75f;
        img.color = imgColor;
        yield return null;

        imgColor.a = .5f;
        img.color = imgColor;
        yield return null;
        
        imgColor.a = .25f;
        img.color = imgColor;
        yield return null;

        imgColor.a = 0f;
        img.color = imgColor;

        m_Check.SetActive(false);
    }

    /// <summary>
    /// Starts a fade only when the equipped state and the check's visibility differ. For example,
    /// an equipped item with a hidden check runs EnableCheck, and matching states start nothing.
    /// </summary>
    public void UpdatePanel()
    {
        bool equipped = NurtureManager.Instance.CurrentHorse.GetComponent<FashionCharacter>().EquippedOnCharacter(m_Data);

        if (m_Initialized)
        {
            if (equipped && !m_Check.activeSelf)
            {
                StartCoroutine(EnableCheck());
            }
            else if (!equipped && m_Check.activeSelf)
            {
                StartCoroutine(DisableCheck());
            }
        }
        else
        {
            // Before initialization the check is set immediately, with no animation.
            m_Check.SetActive(equipped);
        }
    }

    /// <summary>
    /// With i_DoDelay the data is applied one frame later. UpdatePanel runs while m_Initialized is
    /// still false, so the first check state shows without a fade.
    /// </summary>
    public IEnumerator InitPanelDelay(FashionDatas.Data i_Data, ScrollRect i_ScrollRect, bool i_DoDelay = true)
    {
        if (i_DoDelay)
        {
            yield return null;
        }

        m_Data = i_Data;
        m_ScrollRect = i_ScrollRect;
        
        UpdatePanel();

        int unlockLevel = GameplayManager.Instance.LevelUnlocked(m_Data);

        // A level of 0 or less counts as unlocked; a positive value is shown in the lock text, and
        // both raycasts and the button are disabled.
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

        // The instance stays alive for dragging. OnDestroy removes its game item only when it is a
        // FashionItemSkinned that is not equipped.
        GameObject obj = m_Data.m_Prefab.Instantiate<GameObject>(Vector3.zero, Quaternion.identity);
        m_Fashion = obj.GetComponent<FashionItemBase>();
        m_Fashion.InitObject(m_Data);

        m_Icon.gameObject.SetActive(false);
        // The icon is hidden now and re-enabled through EnableAfterDelay with a .07 second delay.
        StartCoroutine(EnableAfterDelay(m_Icon.gameObject, .07f));

        IconInfo info = m_Fashion.GetComponent<IconInfo>();

        if (info != null)
        {
            info.Apply(m_Icon.transform);
        }
        else
        {
            Debug.LogError("Object must have the IconInfo Component : " + obj);
        }

        m_Initialized = true;

        // A pending notification for this ID spawns the "new" icon under m_PositionNew, with local
        // scale reset to one after parenting.
        if (GameplayManager.Instance.m_Notifications.ContainsKey(i_Data.m_ID))
        {
            m_IconNew = GameplayManager.Instance.m_IcoNew.Instantiate(m_PositionNew.position, Quaternion.identity);
            m_IconNew.transform.SetParent(m_PositionNew);
            m_IconNew.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The callback and the icon removal run only when RemoveNewNotification returns true.
    /// </summary>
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

    public override void Tap()
    {
        // An active lock blocks the tap and only plays the locked sound.
        if (m_Lock.gameObject.activeSelf)
        {
            AudioManager.Instance.Play(AudioID_Global.ui_item_locked);
            return;
        }

        RemoveNotification();

        // False for a tap and set true in DragStart, so m_Fashion can tell which path equipped it.
        m_Fashion.m_FromPanel = false; 

        FashionCharacter character = NurtureManager.Instance.CurrentHorse.GetComponent<FashionCharacter>();

        // If clothing item, tap to equip
        if (m_Data.m_Type != FashionDatas.ItemType.Skin)
        {
            // The as-cast gives null when m_Fashion is not a FashionItemSkinned.
            character.TryEquipItem(m_Data, m_Fashion as FashionItemSkinned, false, false);
            m_3DObject = null;
        }
        else
        {
            // tap to change skin (dresses are considered skin)
            character.EquipSkin(m_Data);
            // The colour-change effect lasts 3 seconds at the current horse's spawner position.
            FxManager.Instance.SpawnFX(NurtureManager.Instance.m_FXChangeSkinColor, 3f, NurtureManager.Instance.CurrentHorse.m_Spawner.transform.position, Quaternion.identity);
        }
    }

    #region DRAG
    public override void DragStart(PointerEventData i_Data)
    {
        if (m_Lock.gameObject.activeSelf)
        {
            AudioManager.Instance.Play(AudioID_Global.ui_item_locked);
            return;
        }

        m_Fashion.m_FromPanel = true;
        AudioManager.Instance.Play(AudioID_Global.ui_item_snaptofinger);
        base.DragStart(i_Data);
    }

    public override bool Drag(PointerEventData i_Data)
    {
        if (m_Lock.gameObject.activeSelf)
        {
            return false;
        }

        // If object was not created yet, create it none the less
        if (m_3DObject == null)
        {
            // A drag object is made only when AllowDrag passes, DragStart has recorded a start
            // position, and the check is hidden, so an equipped item cannot be dragged again.
            if (AllowDrag(i_Data.position) == true && m_StartPosition != Vector3.zero && m_Check.activeSelf == false)
            {
                CreateObject(i_Data);

                // Lets LevelUpPopup cancel the drag through CancelAction; DragEnd removes this
                // handler.
                LevelUpPopup.m_CancelActions += CancelAction;
            }
        }

        // If not allowed, do not exec function
        if (m_3DObject == null)
        {
            return false;
        }

        m_LastEventData = i_Data;
        m_Fashion.OnDrag(i_Data);
        return true;
    }
    
    /// <summary>
    /// Restores scrolling and clears m_StartPosition before the null check, so the focus and pause
    /// handlers stop firing even if no object was created.
    /// </summary>
    public override void DragEnd(PointerEventData i_Data)
    {
        base.DragEnd(i_Data);
        m_ScrollRect.horizontal = true;
        m_StartPosition = Vector3.zero;

        // Can cancel with events on UI failsafe
        LevelUpPopup.m_CancelActions -= CancelAction;

        if (m_3DObject == null)
        {
            return;
        }

        m_Fashion.OnStopDrag(i_Data);

        // Skin items do not keep the dragged copy after the drop, so it is destroyed.
        if (m_Data.m_Type == FashionDatas.ItemType.Skin && m_Fashion.m_DraggedItem != null)
        {
            Destroy(m_Fashion.m_DraggedItem);
        }

        // Moves the object back from RenderOverUI, which CreateObject set, to the Default layer.
        HelperFunctions.SetLayerRecursive(m_3DObject.transform, LayerMask.NameToLayer("Default"));

        m_3DObject = null;
    }

    void OnApplicationFocus(bool i_Focus)
    {
        // Losing focus mid-drag ends the drag with the last pointer data.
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

        // Horizontal scrolling is turned off so that finger movement drives the drag instead of
        // the list.
        m_ScrollRect.horizontal = false;

        m_3DObject = m_Fashion.CreateDragObject(i_Data);

        HelperFunctions.SetLayerRecursive(m_3DObject.transform, LayerMask.NameToLayer("RenderOverUI"));
    }

    public void OnDestroy()
    {
        if (m_Fashion != null && m_Fashion is FashionItemSkinned && !(m_Fashion as FashionItemSkinned).m_Equipped)
        {
            Destroy(m_Fashion.m_GameItem);
        }
        LevelUpPopup.m_CancelActions -= CancelAction;
    }

    public void CancelAction()
    {
        // Passes null pointer data through DragEnd to OnStopDrag.
        DragEnd(null);
    }

    #endregion

}
