/*
 * Generic tile for placeable landscaping items; each subclass supplies only Spawn3DIcon, which
 * instantiates its object type. Initialization is delayed by one frame. It then sets the icon and
 * the count and lock state, and subscribes UpdatePanel to count changes. Dragging past AllowDrag
 * raycasts the ground, spawns the object at the hit point, and spends one item. Pointer down, drag
 * and up are then forwarded to that object until DragEnd releases it.
 */
using System.Collections;
using RenneVan;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class LandscapingPanel<T, O> : BasePanel where T : LandscapingData where O : LandscapingObject<T>
{
    [SerializeField]
    private Image m_Icon = null;

    [SerializeField]
    private Text m_Count = null;

    /// <summary>
    /// Null until InitPanelDelay's first frame passes; DragStart, Drag and DragEnd all return early
    /// while it is null.
    /// </summary>
    protected T m_Data;
    /// <summary>
    /// Held only between a successful CreateObject and DragEnd.
    /// </summary>
    protected O m_3DObject;

	protected ScrollRect m_ScrollRect;

    /// <summary>
    /// Must assign m_3DObject, because CreateObject calls SetupObject on it right after.
    /// </summary>
    protected abstract void Spawn3DIcon(Vector3 position);
	
	protected void UpdatePanel()
	{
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

            // Compares the displayed text, so a count of 0 disables the button and raycasts while
            // the lock stays hidden.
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

    public void InitPanel(T i_Data, ScrollRect i_ScrollRect)
    {
        StartCoroutine(InitPanelDelay(i_Data, i_ScrollRect));
    }

    public IEnumerator InitPanelDelay(T i_Data, ScrollRect i_ScrollRect)
    {
        // One frame passes before any data is applied; the count-change subscription is added
        // last.
        yield return null;

        m_ScrollRect = i_ScrollRect;

        m_Data = i_Data;

        if (m_Data.m_3DIcon)
        {
            O iconObject = m_Data.m_Prefab.Instantiate<O>(Vector3.zero, Quaternion.identity);

            IconInfo iconInfo = iconObject.GetComponent<IconInfo>();

            if (iconInfo != null)
            {
                iconInfo.Apply(m_Icon.transform);
            }
            else
            {
                Debug.LogError("Object must have the IconInfo Component : " + iconObject);
            }
         
            iconObject.gameObject.SetActive(false);

            StartCoroutine(EnableAfterDelay(iconObject.gameObject, .07f));
        }
        else
        {
            m_Icon.sprite = m_Data.m_Icon.Load<Sprite>();
        }
        UpdatePanel();

        if (GameplayManager.Instance.m_Notifications.ContainsKey(i_Data.m_ID))
        {
            m_IconNew = GameplayManager.Instance.m_IcoNew.Instantiate(m_PositionNew.position, Quaternion.identity);
            m_IconNew.transform.SetParent(m_PositionNew);
            m_IconNew.transform.localScale = Vector3.one;
        }

        GameplayManager.Instance.m_OnObjectCountChange += UpdatePanel;

        yield break;
    }

    public override void DragStart(PointerEventData i_Data)
    {
        // Ignored before initialization or when the count is 0 or less, so no start position is
        // recorded.
        if (m_Data == null || GameplayManager.Instance.GetItemCount(m_Data) <= 0)
        {
            return;
        }

        AudioManager.Instance.Play(AudioID_Global.ui_item_snaptofinger);
        base.DragStart(i_Data);
    }

    public void CreateObject(PointerEventData i_Data)
    {
        m_ScrollRect.horizontal = false;

        Vector3 worldPos = new Vector3(0, 0, 0);

        // Nothing spawns if the ground raycast misses; m_3DObject stays null and the next Drag
        // event tries again.
        if (LandscapingManager.Instance.RaycastGroundPosition(ref worldPos) == true)
        {
            Spawn3DIcon(worldPos);

            // One item is spent at spawn time, before the drop; for example, a count of 3 shows 2
            // once the object appears.
            GameplayManager.Instance.ChangeItemCount(m_Data, -1);
            m_3DObject.SetupObject(m_Data, false);
            m_3DObject.PointerDown(i_Data);
            UpdatePanel();
        }

        // The "new" notification is cleared even when the raycast missed.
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

    public override bool Drag(PointerEventData i_Data)
    {
        // If object was not created yet, create it none the less
        if (m_3DObject == null)
        {
            if (AllowDrag(i_Data.position) == true && m_StartPosition != Vector3.zero)
            {
                CreateObject(i_Data);
            }
        }

        // If not allowed, do not exec function
        if (m_Data == null || m_3DObject == null)
        {
            return false;
        }

        m_3DObject.Drag(i_Data);
        return true;

    }

    public override void DragEnd(PointerEventData i_Data)
    {
        // Scrolling and the start position are reset before the early return, so a drag that never
        // spawned an object still resets cleanly.
        base.DragEnd(i_Data);
        m_ScrollRect.horizontal = true;
        m_StartPosition = Vector3.zero;

        if (m_Data == null || m_3DObject == null)
        {
            return;
        }

        // Releases the object with the pointer data, clears the reference, and refreshes the count
        // display.
        m_3DObject.PointerUp(i_Data);
        m_3DObject = null;
        UpdatePanel();
    }

    public void OnDestroy()
    {
        if (GameplayManager.Exists())
        {
            GameplayManager.Instance.m_OnObjectCountChange -= UpdatePanel;
        }
    }

}
