/*
 * Keeps screen-space notification bubbles (food and wish kinds) pinned above world objects and
 * drawn through the UI camera. Bubbles come from the pool, are keyed by their target Transform,
 * and are repositioned every LateUpdate by projecting the target through the world camera and back
 * out through the UI camera. SaveTransforms rekeys live bubbles by world position so
 * RestoreTransform can reattach them to other Transforms at an exactly equal position, and
 * CleanUnused destroys whatever stayed unclaimed. DeleteObject plays the exit animation, sends a
 * trail to the nurture button for food bubbles, then destroys the bubble half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenviTro;
using DaltaZo;

public class HUDNotificationWindow : Window
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null outside that span.
    /// </summary>
    private static HUDNotificationWindow m_Instance = null;
    /// <summary>
    /// One bubble per target; LateUpdate moves every entry here each frame.
    /// </summary>
    private Dictionary<Transform, HUDNotification> m_Notifications = new Dictionary<Transform, HUDNotification>();
    /// <summary>
    /// Keys must be distinct, because Dictionary.Add throws on a duplicate key, so two tracked
    /// targets sharing a position cannot both be saved.
    /// </summary>
    private Dictionary<Vector3, HUDNotification> m_SavedNotifications = new Dictionary<Vector3, HUDNotification>();
    public LandscapingWindow m_LandscapingWindow;
    private Camera m_UICam;
    private Camera m_WorldCam;
    private Vector3 m_CurrentPos;
    public ResourcesAsset m_FxTrail;

    public static HUDNotificationWindow Instance
    {
        get
        {
            return m_Instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_Instance = this;
    }

    void OnDestroy()
    {
        m_Instance = null;
    }

    void Start()
    {
        m_UICam = WindowManager.Instance.UICamera;
        // LateUpdate needs both cameras; they are only assigned here.
        m_WorldCam = LandscapingCamera.Instance.MainCam;
        m_LandscapingWindow = (LandscapingWindow)WindowManager.Instance.GetWindow(WindowID.ID.LandscapingWindow);
    }

    public void AddFoodNotification(DecorObject i_TargetObject)
    {
        // A repeat call for the same target returns early, keeping a single bubble.
        if(m_Notifications.ContainsKey(i_TargetObject.transform)) { return; }
        GameObject l_newFoodNotification = PoolManager.Instance.GetObjectForType("DecorFood", false);
        l_newFoodNotification.GetComponent<FoodNotification>().Initialize(i_TargetObject);
        m_Notifications.Add(i_TargetObject.transform, l_newFoodNotification.GetComponent<FoodNotification>());
        l_newFoodNotification.transform.SetParent(transform);
    }

    public void AddWishBubble(Transform i_HorseObject)
    {
        if(m_Notifications.ContainsKey(i_HorseObject)) { return; }
        GameObject l_newWishNotification = PoolManager.Instance.GetObjectForType("TrackWish", false);
        l_newWishNotification.GetComponent<TrackWishNotification>().Initialize(i_HorseObject.GetComponent<LandscapingHorse>());
        m_Notifications.Add(i_HorseObject, l_newWishNotification.GetComponent<TrackWishNotification>());
        l_newWishNotification.transform.SetParent(transform);
    }

    public void LateUpdate()
    {
        foreach (KeyValuePair<Transform, HUDNotification> kvp in m_Notifications)
        {
            // Anchor is 2.5 units above and 0.5 units left of the target, converted to screen
            // pixels.
            Vector3 l_result2D = m_WorldCam.WorldToScreenPoint(kvp.Key.position + Vector3.up * 2.5f + Vector3.left * 0.5f);
            Vector3 l_result3D = m_UICam.ScreenToWorldPoint(l_result2D);
            // Depth is forced to 3 whatever the target's distance from the world camera.
            l_result3D.z = 3f;
            kvp.Value.transform.position = l_result3D;
            kvp.Value.transform.localScale = Vector3.one * 0.75f;
        }
    }

    public void SaveTransforms()
    {
        foreach (KeyValuePair<Transform, HUDNotification> kvp in m_Notifications)
        {
            m_SavedNotifications.Add(kvp.Key.position, kvp.Value);
        }
        // Until RestoreTransform re-adds entries, LateUpdate positions nothing.
        m_Notifications.Clear();
    }

    public void RestoreTransform(Transform i_Transform)
    {
        // Matching uses exact Vector3 equality, so a target that moved even slightly finds no
        // entry and its bubble waits for CleanUnused.
        if(m_SavedNotifications.ContainsKey(i_Transform.position))
        {
            bool l_isFoodNotification = m_SavedNotifications[i_Transform.position] is FoodNotification;
            bool l_isTrackWishNotification = m_SavedNotifications[i_Transform.position] is TrackWishNotification;
            m_Notifications.Add(i_Transform, m_SavedNotifications[i_Transform.position]);
            // The bubble is re-initialized against the new Transform's component of the matching
            // kind.
            if(l_isFoodNotification) { ((FoodNotification)m_SavedNotifications[i_Transform.position]).Initialize(i_Transform.GetComponent<DecorObject>()); }
            else if(l_isTrackWishNotification) { ((TrackWishNotification)m_SavedNotifications[i_Transform.position]).Initialize(i_Transform.GetComponent<LandscapingHorse>()); }
            // Removal marks the bubble as claimed, so CleanUnused will not destroy it.
            m_SavedNotifications.Remove(i_Transform.position);
        }
    }

    public void CleanUnused()
    {
        foreach (KeyValuePair<Vector3, HUDNotification> kvp in m_SavedNotifications)
        {
            Destroy(kvp.Value.gameObject);
        }
        m_SavedNotifications.Clear();
    }

    public void DeleteObject(Transform i_Transform)
    {
        // Indexing throws KeyNotFoundException when the Transform has no bubble.
        m_Notifications[i_Transform].m_Animator.SetTrigger(m_Notifications[i_Transform].m_Out);
        if(m_Notifications[i_Transform] is FoodNotification) { StartCoroutine(HandleTrail(m_Notifications[i_Transform].transform)); }
        // The entry stays in the dictionary during the delay, so LateUpdate keeps it on its target
        // while it animates out.
        StartCoroutine(DeleteAfterDelay(i_Transform));
    }

    public IEnumerator DeleteAfterDelay(Transform i_Transform)
    {
        yield return new WaitForSeconds(0.5f);
        Destroy(m_Notifications[i_Transform].gameObject);
        m_Notifications.Remove(i_Transform);
    }

    public IEnumerator HandleTrail(Transform i_BubbleTransform)
    {
        Animator l_TrailAnimator = m_FxTrail.Instantiate(i_BubbleTransform.position, Quaternion.identity).GetComponent<Animator>();
        l_TrailAnimator.transform.SetParent(transform);
        l_TrailAnimator.gameObject.SetActive(true);
        l_TrailAnimator.SetTrigger("ON");
        Vector3 initialPos = l_TrailAnimator.transform.position;
        float timer = 0f;
        // The timer is seconds used directly as the Lerp factor, so the trail reaches the button
        // after about one second, following the button if it moves.
        while(timer <= 1f)
        {
            l_TrailAnimator.transform.position = Vector3.Lerp(initialPos, m_LandscapingWindow.m_ButtonNurture.transform.position, timer);
            timer += Time.deltaTime;
            yield return null;
        }
        l_TrailAnimator.SetTrigger("OFF");
        // After the OFF trigger, the object survives one more second before destruction.
        Destroy(l_TrailAnimator.gameObject, 1f);
    }
}
