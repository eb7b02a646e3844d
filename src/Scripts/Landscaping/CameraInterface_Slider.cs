/*
 * Zoom slider for the landscaping camera. LateUpdate first places the knob from the camera's
 * current zoom. While a pointer is held, it then eases the knob towards the pointer along
 * m_TapBounds and writes the matching zoom back, so the knob and the camera stay in step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraInterface_Slider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Bounds m_TapBounds;
    public RectTransform m_Knob = null;
    public float m_MinLerp = 5f;
    public float m_MaxLerp = 25f;

    private PointerEventData    m_PointerData;
    private RectTransform       m_Transform;

    private void Awake()
    {
        m_Transform = this.transform as RectTransform;
    }

	public void OnPointerDown(PointerEventData i_Data) 
    {
        // Only the first pointer is tracked until it is released.
        if( m_PointerData == null )
            m_PointerData = i_Data;
	}

	public void OnPointerUp (PointerEventData i_Data) 
    {
        m_PointerData = null;
	}


    void LateUpdate ()
    {
        // Zoom 0 puts the knob at m_TapBounds.max and zoom 1 at min; SetZoom below uses 1 -
        // newPercent to match.
        m_Knob.localPosition = m_TapBounds.max - ( m_TapBounds.size * Singleton<LandscapingCamera>.Instance.GetZoom() );

        if( m_PointerData != null )
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle( m_Transform, m_PointerData.position, Singleton<ZenviTro.WindowManager>.Instance.UICamera, out localPoint );

            // Both percentages measure x from -size.x / 2, which matches the bounds when
            // m_TapBounds is centred on x = 0.
            float pointerPercent = Mathf.Clamp01( ( localPoint.x + ( m_TapBounds.size.x / 2 ) ) / m_TapBounds.size.x );
            float oldPercent = Mathf.Clamp01( ( m_Knob.localPosition.x + ( m_TapBounds.size.x / 2 ) ) / m_TapBounds.size.x );

            // Closer targets get a higher rate: a gap of 0.5 gives 15, so at 60 fps the knob
            // covers a quarter of the gap in one frame.
            float lerpValue = Mathf.Lerp( m_MaxLerp, m_MinLerp, Mathf.Abs( pointerPercent - oldPercent ) );
            float newPercent = Mathf.Lerp(oldPercent, pointerPercent, lerpValue * Time.deltaTime);

            m_Knob.localPosition = m_TapBounds.min + ( m_TapBounds.size * newPercent );
            Singleton<LandscapingCamera>.Instance.SetZoom( 1 - newPercent );
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube( m_TapBounds.center, m_TapBounds.size );
    }
}
