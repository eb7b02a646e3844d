/*
 * Snaps the scroll view so that one item sits at the scroll rect's own position once the mouse
 * button is released. onValueChanged records the normalized scroll position and flags a drag while
 * the button is held. Update notices the release, picks the item from that position, and computes
 * a target content position. The PID then moves the content along one axis each frame until it is
 * close enough to snap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Centre un item lorsque l'on relache le scrollview
/// </summary>
public class ScrollRect_CenterItem : MonoBehaviour {

    /// <summary>
    /// Un object PID pour générer le centrage
    /// </summary>
    [System.Serializable]
    public class PID {
        public float pFactor, iFactor, dFactor;

        float integral;
        float lastError;

        public PID(float _pFactor, float _iFactor, float _dFactor) {
            pFactor = _pFactor;
            iFactor = _iFactor;
            dFactor = _dFactor;

        }
        /// <summary>
        /// Met à jour le PID
        /// </summary>
        /// <param name="setpoint">Valeur voulue</param>
        /// <param name="actual">Valeur actuelle</param>
        /// <param name="timeFrame">Pas de temps</param>
        public float Update(float setpoint, float actual, float timeFrame) {
            // The integral and lastError carry over between calls, so the first derivative is
            // measured against zero; timeFrame must be nonzero.
            float present = setpoint - actual;
            integral += present * timeFrame;
            float deriv = (present - lastError) / timeFrame;
            lastError = present;
            return present * pFactor + integral * iFactor + deriv * dFactor;
        }
    }
    public float m_Speed = 5f;
    private float m_DistEnd = 1.5f;

    public PID m_PID;

    private ScrollRect m_ScrollRect;
    private List<Transform> m_Panels;
    private Transform m_Content;
    private Vector3 m_FinalPos;
    private bool m_CenterItem = false;
    private bool m_BeingDrag = false;
    private bool m_Horizontal = false;
    private bool m_WaitInit = false;
    private Vector2 m_LastPos;

    void Start() {
        m_Panels = new List<Transform>();
        m_ScrollRect = GetComponent<ScrollRect>();

        if (m_ScrollRect != null) {
            m_Content = m_ScrollRect.content;
            // With vertical scrolling off, the axis is treated as horizontal even if horizontal
            // scrolling is also off.
            if (m_ScrollRect.vertical) {
                m_Horizontal = false;
            } else {
                m_Horizontal = true;
            }
        } else {

            Debug.LogWarning(this.name + " n'a pas de ScrollRect attaché!");
        }
        Invoke("WaitInitDone", 1.5f);
    }

    void Update() {
        if (m_BeingDrag && !Input.GetMouseButton(0)) {
            m_BeingDrag = false;
            m_CenterItem = true;
            // Shifts the content by the offset between the scroll rect and the chosen panel, so
            // that panel lands on the scroll rect's position.
            m_FinalPos = m_Content.position + (m_ScrollRect.transform.position - m_Panels[GetCurrentItem()].position);
        }

        // Items are the children of the content's first child; the list is rebuilt when it is
        // empty or that child count changes.
        if (m_Panels.Count == 0 || m_Content.GetChild(0).childCount != m_Panels.Count) {
            m_Panels = new List<Transform>();
            for (int i = 0; i < m_Content.GetChild(0).childCount; i++) {
                m_Panels.Add(m_Content.GetChild(0).GetChild(i));
            }
        }

        if (m_CenterItem) {
            if (m_Horizontal) {
                m_Content.Translate(m_PID.Update(m_FinalPos.x, m_Content.position.x, Time.deltaTime), 0, 0f);
            } else {
                m_Content.Translate(0, m_PID.Update(m_FinalPos.y, m_Content.position.y, Time.deltaTime), 0);
            }

            // The distance is in world units over all three axes, and the content is then placed
            // exactly on the target.
            if (Vector3.Distance(m_FinalPos, m_Content.position) < m_DistEnd) {
                m_Content.position = m_FinalPos;
                m_CenterItem = false;
            }
        }
    }

    void WaitInitDone() {
        m_WaitInit = true;
    }
    public int GetCurrentItem() {
        float itemSize = 1 / (float)m_Panels.Count;
        // With 4 panels each item spans 0.25, so x = 0.6 gives 2.4 and item 2. Vertical uses 1 - y
        // because y = 1 is the top.
        float item = (m_Horizontal ? m_LastPos.x : 1 - m_LastPos.y) / itemSize;
        int val = (int)item;
        // x = 1 gives 4, which is clamped to the last index, 3.
        if (val > m_Panels.Count - 1) {
            val = m_Panels.Count - 1;
        }
        if (val < 0) {
            val = 0;
        }

        return val;
    }
    /// <summary>
    /// Fonction à attacher à l'Unity Event "On Value Changed" du ScrollRect
    /// </summary>
    public void onValueChanged(Vector2 _pos) {
        // This is set by the Invoke in Start 1.5 s later, so value changes before then are
        // ignored.
        if (m_WaitInit) {

            if (Input.GetMouseButton(0)) {
                m_BeingDrag = true;
                m_CenterItem = false;
            }

            m_LastPos = _pos;
        }
    }
}
