/*
 * On-screen joystick that moves the landscaping camera while a pointer is held on it. Each frame,
 * Update turns the pointer's offset from the control's centre into a direction with a dead zone
 * and passes it to LandscapingCamera.Move. It then places the knob under the pointer, no farther
 * than m_CircleSize from its rest position; with no pointer the knob returns to rest.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraInterface_Analog : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform m_Knob = null;

    [Tooltip( "There will be no input inside this range" )]
    public float m_MinDist = 25f;
    [Tooltip( "This is the maximum range for calculations" )]
    public float m_MaxDist = 300f;

    public float               m_CircleSize = 85.0f;

    private Vector2                 m_OriginalPos;
    private Vector2                 m_ScreenPos;
    private PointerEventData        m_PointerData;
    private RectTransform           m_Transform;
    private void Start()
    {
        m_Transform = transform as RectTransform;

        // Converts the control's local position to screen pixels, treating it as an offset from
        // the centre of a canvas 768 units high scaled by Screen.height / 768. At 1920×1080, a
        // local x of -500 gives (682.7 - 500) × 1.40625 ≈ 257 pixels.
        m_ScreenPos.x = ( ( 768f * Screen.width / Screen.height ) / 2f + m_Transform.localPosition.x ) * ( Screen.height / 768f );
        m_ScreenPos.y = ( Screen.height / 2f + m_Transform.localPosition.y * (Screen.height / 768f) );

        m_OriginalPos = m_Knob.anchoredPosition;
    }

    private void Update()
    {
        if( m_PointerData != null )
        {
            Vector2 dir = Vector2.zero; 
            // Inside the circle the offset is measured in 768-height units; outside it, the offset
            // is capped at m_CircleSize.
            if( Vector2.Distance( m_PointerData.position, m_ScreenPos ) <= m_CircleSize * (Screen.height / 768f) )
                dir = ( m_PointerData.position - m_ScreenPos ) / (Screen.height / 768f);
            else
                dir = ( m_PointerData.position - m_ScreenPos ).normalized * m_CircleSize;

            // Per-axis dead zone: values up to m_MinDist give 0, and m_MaxDist would give 1. With
            // the defaults, an offset of 85 gives (85 - 25) / 275 ≈ 0.22.
            dir.x = Mathf.Clamp01( ( Mathf.Abs( dir.x ) - m_MinDist ) / ( m_MaxDist - m_MinDist ) ) * Mathf.Sign( dir.x );
            dir.y = Mathf.Clamp01( ( Mathf.Abs( dir.y ) - m_MinDist ) / ( m_MaxDist - m_MinDist ) ) * Mathf.Sign( dir.y );

			dir = Vector3.ClampMagnitude(dir, 1f);

            Singleton<LandscapingCamera>.Instance.Move( dir );

            // Clamp
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle( m_Transform, m_PointerData.position, Singleton<ZenviTro.WindowManager>.Instance.UICamera, out localPoint );

            // Keeps the knob no farther than m_CircleSize from its rest position.
            if ( Vector2.Distance( localPoint, m_OriginalPos) > m_CircleSize )
                localPoint = Vector2.MoveTowards( m_OriginalPos, localPoint, m_CircleSize );

            m_Knob.anchoredPosition = localPoint;
        }
        else
            m_Knob.anchoredPosition = m_OriginalPos;
    }

    public void OnPointerDown( PointerEventData i_EventData )
    {
        m_PointerData = i_EventData;
    }

    public void OnPointerUp( PointerEventData i_EventData )
    {
        m_PointerData = null;
    }
}
