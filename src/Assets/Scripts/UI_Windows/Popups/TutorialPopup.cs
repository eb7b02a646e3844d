/*
 * Pages through a tutorial in a horizontal ScrollRect that holds one panel per help entry, with
 * optional page indicators and previous and next buttons. Init builds the panels and indicators
 * from a TutorialInfo and snaps to the first page. During a drag, OnScrollChanged turns the scroll
 * position into a fractional page and picks m_CurrentPage against the page where the drag began.
 * Once input is released, Update eases the scroll toward that page. Closing, by OnClose or the
 * back button, passes the tutorial id to Init's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviTro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : Window
{
    public ScrollRect m_ScrollList;
    public Transform m_Content;

    public Transform m_IndicatorsParent;
    public EventButton m_ButtonPrevious;
    public EventButton m_ButtonNext;

    /// <summary>
    /// Index of the page the scroll settles on; the buttons also change it.
    /// </summary>
    private int m_CurrentPage;
    /// <summary>
    /// Page in effect when a drag began, recorded while the mouse button is up.
    /// </summary>
    private int m_StartPage;

    public ResourcesAsset m_PanelPrefab;
    public ResourcesAsset m_PageIndicatorPrefab;

    private TutorialId m_ID;

    /// <summary>
    /// Fraction of a page past a boundary needed to switch pages; with 0.2, dragging forward from
    /// page 1 to 1.2 selects page 2.
    /// </summary>
    public float m_PageSwapSensibility = 0.2f;
    
    private List<PanelHelp> m_Panels = new List<PanelHelp>();
    private List<PageIndicator> m_Indicators = new List<PageIndicator>();

    private Action<TutorialId> m_Callback = null;

    public void Init(TutorialInfo i_Tutorial, Action<TutorialId> i_Callback)
    {
        for (int i = 0; i < i_Tutorial.m_HelpIds.Count; i++)
        {
            HelpInfo l_HelpInfo = TutorialManager.Instance.GetHelpData(i_Tutorial.m_HelpIds[i]);

            PanelHelp l_Panel = m_PanelPrefab.Instantiate().GetComponent<PanelHelp>();
            l_Panel.Init(l_HelpInfo);
            m_Panels.Add(l_Panel);
            l_Panel.transform.SetParent(m_Content);
            l_Panel.transform.localScale = Vector3.one;

            // Enum.Parse throws ArgumentException when m_Id names no TutorialId member.
            m_ID = (TutorialId)Enum.Parse(typeof(TutorialId), i_Tutorial.m_Id);

            // Indicators exist only for multi-page tutorials; a single page hides both buttons and
            // locks horizontal scrolling.
            if (i_Tutorial.m_HelpIds.Count > 1)
            {
                PageIndicator l_PageIndicator = m_PageIndicatorPrefab.Instantiate().GetComponent<PageIndicator>();
                m_Indicators.Add(l_PageIndicator);
                l_PageIndicator.transform.SetParent(m_IndicatorsParent);
                l_PageIndicator.transform.localScale = Vector3.one;
            }
            else
            {
                m_ButtonPrevious.gameObject.SetActive(false);
                m_ButtonNext.gameObject.SetActive(false);
                m_ScrollList.horizontal = false;
            }

            m_Callback = i_Callback;
        }

        // m_CurrentPage is still at its starting value here, so the first indicator is lit and the
        // previous button fades out.
        SetIndicatorsState();

        // Instant Set Center item
        SetCenterItem();
        m_ScrollList.normalizedPosition = Vector2.zero;
    }

    protected override void Update()
    {
        base.Update();

        float l_percentX = GetPanelSizeRatioX();
        
        // Eases only while no touch or mouse button is down; the exact float comparison keeps it
        // running until the position equals the target.
        if (Input.touchCount == 0 && 
            Input.GetMouseButton(0) == false && 
            m_CurrentPage * l_percentX != m_ScrollList.horizontalNormalizedPosition
            )
        {
            // Each frame covers 5 times deltaTime of the remaining distance; at 60 fps that is
            // about 8%.
            SetCenterItem(false);
        }
    }

    private float GetPagePos(int pageId, float percent)
    {
        return pageId * percent;
    }
    
    public void OnScrollChanged(Vector2 v)
    {
        if (Input.GetMouseButton(0))
        {
            float l_CurrentPage = Mathf.Clamp(GetCurrentPage(v.x), 0, m_Panels.Count - 1);

            // Fractional part of the page, e.g. 1.3 gives 0.3.
            float l_floatPartIndex = l_CurrentPage % 1.0f;
            // Dragging back from page 2 with sensitivity 0.2: position 1.7 has fraction 0.7, which
            // is at most 0.8, so it floors to page 1; at 1.9 it stays on page 2.
            if (l_CurrentPage < m_StartPage)
            {
                if(l_floatPartIndex <= (1.0f - m_PageSwapSensibility))
                {
                    m_CurrentPage = Mathf.FloorToInt(l_CurrentPage);
                }
                else
                {
                    m_CurrentPage = Mathf.CeilToInt(l_CurrentPage);
                }
            }
            else
            {
                // Dragging forward from page 1: 1.3 reaches the 0.2 threshold and rounds up to
                // page 2; 1.1 floors back to page 1.
                if (l_floatPartIndex >= m_PageSwapSensibility)
                {
                    m_CurrentPage = Mathf.CeilToInt(l_CurrentPage);
                }
                else
                {
                    m_CurrentPage = Mathf.FloorToInt(l_CurrentPage);
                }
            }

            m_CurrentPage = Mathf.Min(m_CurrentPage, m_Panels.Count - 1);
        }
        else
        {
            m_StartPage = m_CurrentPage;
        }

        SetIndicatorsState();
    }
	
    private float GetCurrentPage(float posX)
    {
        // Pages sit at evenly spaced normalized positions; with 3 panels each step is 0.5, giving
        // 0, 0.5 and 1.
        float l_percentX = 1.0f / (m_Panels.Count - 1);
        
        for (int i = 0; i < m_Panels.Count; i++)
        {
            float l_currentPos = GetPagePos(i, l_percentX);
            float l_nextPos = GetPagePos(i + 1, l_percentX);
            
            if(posX >= l_currentPos && posX <= l_nextPos)
            {
                // With 3 panels, posX 0.75 falls between 0.5 and 1 and yields 1 + 0.25 / 0.5 =
                // 1.5.
                return ((float)i) + (posX - l_currentPos) / (l_nextPos - l_currentPos);
            }
        }

        // A negative position matches no range and counts as page 0.
        return 0;
    }
	
    float GetPanelSizeRatioX()
    {
        // The divisor is at least 1, so a single panel gives a ratio of 1 instead of a division by
        // zero.
        return 1.0f / Mathf.Max(1, m_Panels.Count - 1);
    }

    private void SetCenterItem(bool instant = true)
    {
        float l_percentX = GetPanelSizeRatioX();

        // Instant mode lerps with t = 1, jumping straight to the page position.
        m_ScrollList.horizontalNormalizedPosition = Mathf.Lerp(m_ScrollList.horizontalNormalizedPosition,
                                                                m_CurrentPage * l_percentX,
                                                                    instant ? 1.0f : Mathf.Min(1.0f, 5.0f * Time.unscaledDeltaTime));
    }

    private void SetIndicatorsState()
    {
        for (int i = 0; i < m_Indicators.Count; i++)
        {
            if(i == m_CurrentPage)
            {
                m_Indicators[i].SetState(true);
            }
            else
            {
                m_Indicators[i].SetState(false);
            }
        }

        // The coroutines return at once if the button is already in the target state, so repeated
        // calls during a drag do not restart fades.
        if(m_CurrentPage == 0)
        {
            StartCoroutine(DisableButton(m_ButtonPrevious));
        }
        else
        {
            StartCoroutine(EnableButton(m_ButtonPrevious));
        }

        if (m_CurrentPage == m_Panels.Count - 1)
        {
            StartCoroutine(DisableButton(m_ButtonNext));
        }
        else
        {
            StartCoroutine(EnableButton(m_ButtonNext));
        }

    }

    /// <summary>
    /// Only the page index changes; Update then scrolls to it.
    /// </summary>
    void OnClickNext()
    {
        if (m_CurrentPage < m_Panels.Count - 1)
        {
            m_CurrentPage++;
            SetIndicatorsState();
        }
    }

    void OnClickPrevious()
    {
        if (m_CurrentPage > 0)
        {
            m_CurrentPage--;
            SetIndicatorsState();
        }
    }

    void OnClose()
    {
        if (m_Callback != null)
        {
            m_Callback(m_ID);
        }

        this.Close(false);
    }

    public override bool OnBackButton()
    {
        if (m_Callback != null)
        {
            m_Callback(m_ID);
        }

        this.Close(false);

        return true;
    }

    public void SetImageAlpha(Image[] i_Images, float i_Alpha)
    {
        foreach (var l_Image in i_Images)
        {
            // Only alpha changes; the color channels are kept.
            Color tmpColor = l_Image.color;
            tmpColor.a = i_Alpha;
            l_Image.color = tmpColor;
        }
    }

    public IEnumerator EnableButton(EventButton i_Button)
    {
        // The button becomes usable at once, then its images fade in from 0 to 1 in 0.25 steps
        // over four frames.
        if (!i_Button.enabled)
        {
            var l_Images = i_Button.GetComponentsInChildren<Image>();

            i_Button.enabled = true;
            SetImageAlpha(l_Images, 0.0f);
                                               
            yield return null;
            
            SetImageAlpha(l_Images, 0.25f);

            yield return null;

            SetImageAlpha(l_Images, 0.5f);

            yield return null;

            SetImageAlpha(l_Images, 0.75f);

            yield return null;

            SetImageAlpha(l_Images, 1.0f);
        }
    }

    public IEnumerator DisableButton(EventButton i_Button)
    {
        // The button stops responding at once, then its images fade from 1 to 0 over four frames.
        if (i_Button.enabled)
        {
            var l_Images = i_Button.GetComponentsInChildren<Image>();

            i_Button.enabled = false;
            SetImageAlpha(l_Images, 1.0f);

            yield return null;

            SetImageAlpha(l_Images, 0.75f);

            yield return null;

            SetImageAlpha(l_Images, 0.5f);

            yield return null;

            SetImageAlpha(l_Images, 0.25f);

            yield return null;

            SetImageAlpha(l_Images, 0.0f);
        }
    }
}
