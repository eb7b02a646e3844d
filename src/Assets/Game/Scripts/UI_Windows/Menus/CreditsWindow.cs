/*
 * Scrolls the credits transform from a start to an end local position over a fixed time, then
 * closes and reopens the settings popup. Update moves the timer and lerps the position each frame.
 * The back button, OnBackButton and reaching the end of the scroll all go through OnClick_Back,
 * whose flag stops any further scrolling.
 */
using ZenviTro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsWindow : Window
{
    public Transform m_Credits;
    public Vector3 m_StartPos;
    public Vector3 m_EndPos;
    private float m_CurrentTime;
    private Vector3 m_CurrentPos;
    private float m_TotalTime = 50.0f;
    private bool m_BtnClicked = false;
    
    public void OnClick_Back()
    {
        this.Close(false);
        m_BtnClicked = true;
        WindowManager.Instance.AddWindow(DaltaZo.WindowID.ID.SettingsPopup);
    }

    protected override void Awake()
    {
        base.Awake();

        // With the 50-second total, the timer starts at 2.5 seconds, so the credits first appear
        // 5% of the way along the path.
        m_CurrentTime = m_TotalTime * 0.05f; // speeding up the start of the scrolling text
    }

    protected override void Update()
    {
        base.Update();

        if (!m_BtnClicked)
        {

            m_CurrentTime += Time.deltaTime;

            m_CurrentPos = Vector3.Lerp(m_StartPos, m_EndPos, m_CurrentTime / m_TotalTime);
            m_Credits.localPosition = m_CurrentPos;

            // Once OnClick_Back sets m_BtnClicked, this block no longer runs, so the window closes
            // and reopens settings only once.
            if(m_CurrentTime >= m_TotalTime)
            {
                this.OnClick_Back();
            }
        }
    }

    [InspectorMethod]
    void SetPosStart()
    {
        m_StartPos = m_Credits.localPosition;
    }

    [InspectorMethod]
    void SetPosEnd()
    {
        m_EndPos = m_Credits.localPosition;
    }

    public override bool OnBackButton()
    {
        this.OnClick_Back();
        return true;
    }
}
