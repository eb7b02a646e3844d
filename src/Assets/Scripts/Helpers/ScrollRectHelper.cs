/*
 * Snaps a ScrollRect to one child panel at a time and can show a row of page dots. Panels are the
 * content's children whose LayoutElement does not ignore layout, and CreatePanels caches them.
 * While the user drags, or while the content still moves faster than the velocity threshold,
 * GetCurrentPanel estimates the nearest panel into m_NextPanel and the dots follow it. Once a drag
 * has ended and the content slows down, Update commits that panel, raises m_OnPanelChanged and
 * lerps the content toward the position GetPos computes. SetPanel jumps to a panel from code, and
 * m_Lock turns the drag handlers into no-ops.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScrollRectHelper : ScrollHelper
{
    /// <summary>
    /// Receives (previous panel, new panel) when a drag settles on a different panel; SetPanel does
    /// not raise it.
    /// </summary>
    public System.Action<int, int> m_OnPanelChanged = null;

    /// <summary>
    /// The swap sensibility is a fraction of the distance to the neighbouring panel: at 0.20, an
    /// offset of more than a fifth of that gap hands the view to the neighbour on the first check.
    /// </summary>
    [Header("SCROLL RECT")]
    [Tooltip(" Percentage at which the current panel will change to the next panel")]
    public float m_PageSwapSensibility = 0.20f;
    [Tooltip("Repositioning speed on pointer up")]
    public float m_ScrollingSpeed = 5f;
    [Tooltip("Multiplys the current scrollrect velocity by this value. Changes how quickly the scrollrect adjusts to overshoot")]
    public float m_VelocityMultiplier = 1.0f;
    /// <summary>
    /// Compared against squared velocity, so 100 means snapping waits until the speed drops below
    /// 100.
    /// </summary>
    public float m_VelocityThreshold = 100;
    /// <summary>
    /// Rebuilds the panel list every frame. m_UpdateOnce asks for a single rebuild, and
    /// CreatePanels clears it.
    /// </summary>
    public bool m_RuntimeUpdate;
    [HideInInspector]
    public bool m_UpdateOnce;
    /// <summary>
    /// Dots are built only for more than one panel. The prefab needs an Image component, whose
    /// sprite is switched between the two sprites below.
    /// </summary>
    [Header("DOTS")]
    public bool m_EnableDots = false;
    public GameObject m_DotPrefab;
    public Transform m_DotsTransform;
    public Sprite m_SelectedDot;
    public Sprite m_UnselectedDot;
	
    // Members

    private RectTransform m_ReferenceTransform;
    private ScrollRect m_ScrollRect;

    /// <summary>
    /// Panel at drag start; m_OnPanelChanged fires only if the settled panel differs from it.
    /// </summary>
    private int m_PreviousPanel;
    private int m_CurrentPanel;
    /// <summary>
    /// Panel the content is heading to; it becomes m_CurrentPanel once movement settles.
    /// </summary>
    private int m_NextPanel;

    /// <summary>
    /// Starts at -1 so the first CreatePanels counts as a change and the dots get built.
    /// </summary>
    private int m_LastElementCount = -1;

    private Vector3 m_TargetScrollPosition;
    private List<Image> m_DotsList = new List<Image>();
    private List<RectTransform> m_Panels = new List<RectTransform>();

    /// <summary>
    /// False until the first drag or the first non-instant SetPanel; while it is false, Move snaps
    /// in one step.
    /// </summary>
    private bool m_Initialized;
    private bool m_Dragging;
    /// <summary>
    /// Set at drag end; Update then commits m_NextPanel once the speed falls below the threshold.
    /// </summary>
    private bool m_Reposition;
    /// <summary>
    /// Set when a drag ends with the content outside the 0..1 normalized range. It stops panel
    /// estimation and snapping until the next drag begins.
    /// </summary>
    private bool m_WasOutOfBounds;

    private GameObject m_CreatedDot;

    /// <summary>
    /// Set by other code to ignore drags.
    /// </summary>
    [HideInInspector]
    public bool m_Lock;

    #region public getset
    // Properties

    public ScrollRect ScrollRect
    {
        get { return m_ScrollRect; }
    }

    public int CurrentPanel
    {
        get { return m_CurrentPanel; }
    }

    #endregion

    #region unity funcs

    /// <summary>
    /// The ScrollRect must be fetched before CreatePanels, which reads its content. The listener
    /// keeps idle content in range, and panel 0 is placed instantly.
    /// </summary>
    private void Start()
    {
        // Instantiations
        m_ScrollRect = GetComponent<ScrollRect>();

        // Default component referencing if needed
        if (m_ReferenceTransform == null)
            m_ReferenceTransform = m_ScrollRect.GetComponent<RectTransform>();

        // Panels search & caching
        CreatePanels();

        // Events
        m_ScrollRect.onValueChanged.AddListener(OnValueChanged);

        SetPanelInternal(0);
    }

    void Update()
    {
        if (m_RuntimeUpdate || m_UpdateOnce )
            CreatePanels();

        if (m_Panels.Count == 0)
            return;

        if (m_Dragging == false)
        {
            // Example: a speed of 80 gives 6400 < 10000, so the content counts as slow enough to
            // settle.
            if (m_ScrollRect.velocity.sqrMagnitude < (m_VelocityThreshold * m_VelocityThreshold))
            {
                if (m_Reposition)
                {
                    m_CurrentPanel = m_NextPanel;
                    if (m_PreviousPanel != m_CurrentPanel && m_OnPanelChanged != null)
                        m_OnPanelChanged(m_PreviousPanel, m_CurrentPanel);
                    m_Reposition = false;

                    // Checked again here because the content may have overshot after release.
                    if (CheckOutOfBounds())
                        m_WasOutOfBounds = true;
                }
            }
            else if (!m_WasOutOfBounds)
            {
                // Fast movement without a finger keeps re-estimating the panel, so the dots follow
                // a fling.
                m_NextPanel = GetCurrentPanel(m_CurrentPanel);
                HandleDots(m_NextPanel);
            }
        }

        // The target is recomputed every frame because panel positions shift as the content moves.
        SetPanelPercentage(m_CurrentPanel);

        // is swapping?
        if (!m_WasOutOfBounds && !m_Dragging)
        {
            // Move(!m_Initialized) snaps in one step before any drag or smooth SetPanel, and lerps
            // afterwards.
            if (m_ScrollRect.velocity.sqrMagnitude < (m_VelocityThreshold * m_VelocityThreshold))
                Move(!m_Initialized);
        }
    }

    #endregion

    #region private func

    private void Move(bool i_Instant = false)
    {
        // The lerp factor is speed times unscaled frame time, e.g. 5 × 0.016 ≈ 0.08 of the
        // remaining gap per frame. It still runs while Time.timeScale is 0; an instant move uses
        // 1.
        m_ScrollRect.content.position = Vector3.Lerp(m_ScrollRect.content.position, m_TargetScrollPosition, i_Instant?1.0f:m_ScrollingSpeed * Time.unscaledDeltaTime);

        // The default 1.0 leaves velocity unchanged, and smaller values damp it on each call.
        m_ScrollRect.velocity *= m_VelocityMultiplier;
    }

    private void CreatePanels()
    {
        m_Panels.Clear();

        // Create list of elements with layouts
        List <LayoutElement> layouts = new List<LayoutElement>();

        foreach (Transform child in m_ScrollRect.content.transform)
        {
            LayoutElement layout = child.GetComponent<LayoutElement>();
            if (layout != null && !layout.ignoreLayout)
                layouts.Add(layout);
        }
        // Old dots are removed only when the panel count changed. m_LastElementCount is updated
        // after the loop, so RebuildDots gives the same answer for every panel and one dot is made
        // per panel.
        if (m_EnableDots && m_LastElementCount != layouts.Count)
        {
            ClearDots();
        }
        // Replace panels
        for (int i = 0; i < layouts.Count; i++)
        {
            m_Panels.Add(layouts[i].GetComponent<RectTransform>());
            if(RebuildDots((layouts.Count)) == true)
            {
                m_CreatedDot = Instantiate(m_DotPrefab);
                m_CreatedDot.transform.SetParent(m_DotsTransform, false);
                Vector3 newPos = m_CreatedDot.transform.localPosition;
                // Dots are spaced 1.7 dot widths apart and shifted left by 0.85 widths per panel
                // minus half a width; each sits at half the container height.
                newPos.x = i * m_CreatedDot.GetComponent<RectTransform>().rect.width * 1.7f - ((layouts.Count * 1.7f) * m_CreatedDot.GetComponent<RectTransform>().rect.width / 2f - (m_CreatedDot.GetComponent<RectTransform>().rect.width / 2f));
                newPos.y = m_DotsTransform.GetComponent<RectTransform>().rect.height / 2f;
                m_CreatedDot.transform.localPosition = newPos;
                m_DotsList.Add(m_CreatedDot.GetComponent<Image>());
            }
        }

        m_LastElementCount = layouts.Count;
        // Reapplies the selected sprite, including to newly built dots.
        HandleDots(m_CurrentPanel);
        m_UpdateOnce = false;
    }

    private void ClearDots()
    {
        for (int i = m_DotsList.Count - 1; i >= 0; i--)
        {
            Destroy(m_DotsList[i].gameObject);
            m_DotsList.RemoveAt(i);
        }
    }

    private bool RebuildDots(int i_ElementCount)
    {
        if (m_EnableDots && m_LastElementCount != i_ElementCount && i_ElementCount > 1)
            return true;

        return false;
    }

    /// <summary>
    /// Estimates the nearest panel from the reference panel's world x, or negated world y when
    /// scrolling vertically, treated as a signed offset. The offset is divided by the distance to
    /// the previous panel when it is zero or positive, and by the distance to the next panel when
    /// it is negative. A ratio above 1 recurses one panel over with the looser 0.5 threshold.
    /// Otherwise a ratio above the threshold moves by ceil(ratio), which is 1 here.
    /// </summary>
    private int GetCurrentPanel(int i_PanelRef, bool i_FirstRef = true)
    {
        float targetViewportPos = 0;
        float refPanelDist = 0;
        float distRatio = 0;
        float nextPanelDist = 0;

        // define the direction of our bounds checks
        if(m_ScrollRect.horizontal)
        {
            targetViewportPos = m_Panels[i_PanelRef].position.x;
            // Overscroll past either end picks that end panel at once.
            if (m_ScrollRect.horizontalNormalizedPosition < 0)
                return 0;

            if (m_ScrollRect.horizontalNormalizedPosition > 1)
                return m_Panels.Count - 1;
        }

        if(m_ScrollRect.vertical)
        {
            targetViewportPos = -m_Panels[i_PanelRef].position.y;
            // The vertical normalized position runs from 1 at the top to 0 at the bottom, so the
            // ends are reversed.
            if (m_ScrollRect.verticalNormalizedPosition < 0)
                return m_Panels.Count - 1;

            if (m_ScrollRect.verticalNormalizedPosition > 1)
                return 0;
        }

        // Clamping makes the first panel its own previous neighbour and the last panel its own
        // next neighbour, each at distance 0.
        refPanelDist = Vector3.Distance(m_Panels[i_PanelRef].position, m_Panels[Mathf.Clamp(i_PanelRef - 1, 0, m_Panels.Count - 1)].position);
        nextPanelDist = Vector3.Distance(m_Panels[i_PanelRef].position, m_Panels[Mathf.Clamp(i_PanelRef + 1, 0, m_Panels.Count - 1)].position);

        // Are we in positive coords?
        if (targetViewportPos >= 0)
        {
            // A zero distance keeps the reference panel, which also stops the recursion at either
            // end of the list.
            if (refPanelDist == 0)
                return i_PanelRef;

            distRatio = Mathf.Abs(targetViewportPos) / refPanelDist;
        }
        else
        {
            if (nextPanelDist == 0)
                return i_PanelRef;

            distRatio = Mathf.Abs(targetViewportPos) / nextPanelDist;
        }

        // check if target being compared is too large for refpanel
        if (distRatio > 1)
        {
            return GetCurrentPanel(i_PanelRef - (int)Mathf.Sign(targetViewportPos), false);
        }
        else if ((i_FirstRef && distRatio > m_PageSwapSensibility) || (!i_FirstRef && distRatio > 0.5f))
        {
            // Example: reference panel 2 at offset 30 with 100 to panel 1 gives ratio 0.3 > 0.2,
            // so 2 − 1 × 1 = panel 1. At offset 15 the ratio of 0.15 keeps panel 2.
            return Mathf.Clamp(i_PanelRef - (int)Mathf.Sign(targetViewportPos) * Mathf.CeilToInt(distRatio), 0, m_Panels.Count -1);
        }

        // good, ref panel is most dominant
        return i_PanelRef;
    }

    private void SetPanelPercentage(int i_Panel)
    {
        // An index at or past the count leaves the previous target in place.
        if (i_Panel < m_Panels.Count)
        {
            m_TargetScrollPosition = GetPos(i_Panel);
        }
    }
    private void SetPanelInternal(int i_Panel, bool i_Instant = true)
    {
        if (m_Panels.Count == 0)
            return;

        // Out-of-range requests are clamped, e.g. 7 with 3 panels gives 2.
        m_NextPanel = Mathf.Clamp(i_Panel, 0, m_Panels.Count - 1);
        m_CurrentPanel = m_NextPanel;

        SetPanelPercentage(m_CurrentPanel);
        HandleDots(m_CurrentPanel);

        // Zero velocity lets Update's threshold check pass, so the content keeps moving toward the
        // target.
        m_ScrollRect.velocity = Vector3.zero;

        Move(i_Instant);
    }

    #endregion

    #region public func

    public void SetPanel(int i_Panel, bool i_Instant = true)
    {
        // A smooth request also switches Update to lerping from then on.
        if (!i_Instant)
            m_Initialized = true;
        SetPanelInternal(i_Panel, i_Instant);
    }

    #endregion
    private Vector3 GetPos(int i_Index)
    {
        // The reference point is the centre of the reference rect, by default the ScrollRect's
        // own. The content moves by the gap between that point and the panel's position.
        Vector3 referencePos = m_ReferenceTransform.position + (Vector3)m_ReferenceTransform.rect.center;
        Vector3 targetPos = m_Panels[i_Index].position;
        Vector3 dif = referencePos - targetPos;

        dif.z = 0;
        Vector3 targetScrollPos = m_ScrollRect.content.position + dif;

        // Keeps the coordinate of the axis that does not scroll.
        if (m_ScrollRect.vertical)
            targetScrollPos.x = m_ScrollRect.content.position.x;
        if (m_ScrollRect.horizontal)
            targetScrollPos.y = m_ScrollRect.content.position.y;

        return targetScrollPos;
    }
    private void HandleDots(int i_Panel)
    {
        if (m_EnableDots)
        {
            for (int i = 0; i < m_DotsList.Count; i++)
            {
                // An index outside the list leaves every dot unselected.
                if(i == i_Panel)
                {
                    m_DotsList[i].sprite = m_SelectedDot;
                }
                else
                {
                    m_DotsList[i].sprite = m_UnselectedDot;
                }
            }
        }
    }
    private bool CheckOutOfBounds()
    {
        // Any normalized coordinate outside 0..1 means the content is overscrolled.
        if (m_ScrollRect.horizontalNormalizedPosition < 0 ||
            m_ScrollRect.horizontalNormalizedPosition > 1 ||
            m_ScrollRect.verticalNormalizedPosition < 0 ||
            m_ScrollRect.verticalNormalizedPosition > 1)
            return true;

        return false;
    }

    #region override

    public override void OnBeginDrag(PointerEventData i_Data)
    {
        if (m_Lock)
            return;

        m_WasOutOfBounds = false;
        m_PreviousPanel = m_CurrentPanel;

        m_Dragging = true;
        // From the first drag on, snapping lerps instead of jumping.
        m_Initialized = true;
    }

    public override void OnDrag(PointerEventData i_Data)
    {
        if (m_Lock)
            return;

        base.OnDrag(i_Data);
        // Estimates the target live, so the dots track the drag.
        m_NextPanel = GetCurrentPanel(m_CurrentPanel);
        HandleDots(m_NextPanel);
    }

    public override void OnEndDrag(PointerEventData i_Data)
    {
        if (m_Lock)
            return;

        base.OnEndDrag(i_Data);
        m_Dragging = false;
        // Update commits m_NextPanel once the speed drops.
        m_Reposition = true;

        if (CheckOutOfBounds())
            m_WasOutOfBounds = true;
    }

    #endregion
    private void OnValueChanged(Vector2 i_Position)
    {
        // When idle and in bounds, the normalized position is clamped to 0..1, so snapping
        // movement cannot push the content past either end.
        if (!m_Dragging && 
            !m_WasOutOfBounds &&
            !m_Reposition)
        {
            i_Position.x = Mathf.Clamp(i_Position.x, 0, 1);
            i_Position.y = Mathf.Clamp(i_Position.y, 0, 1);

            m_ScrollRect.normalizedPosition = i_Position;
        }
    }

}
