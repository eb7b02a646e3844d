/*
 * Keeps a static list of the pointers currently over this button. HasPointer reports whether a
 * given pointer is in that list and sets the button's saturation to 1 when it is and 2 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DeleteButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public Image m_Image;
    public Material m_NewMaterial;

    [HideInInspector]
    public static DeleteButton Instance;

    private static List<PointerEventData> m_Pointers = new List<PointerEventData>();

    public void Start()
    {
        // The static Instance is the last button started, and the static helpers use its image.
        Instance = this;
        ResetPointer();

        // Gives the image its own material from the named shader, so saturation changes do not
        // touch a shared material.
        m_NewMaterial = new Material( Shader.Find("dravatroBase/Alpha Saturated") );
        Instance.m_Image.material = m_NewMaterial;
    }

    public static void ResetPointer()
    {
        Instance.m_Image.material.SetFloat( "_Saturation", 2);
    }

    public static bool HasPointer(PointerEventData i_Data)
    {
        if( m_Pointers.Contains( i_Data ) )
        {
            Instance.m_Image.material.SetFloat( "_Saturation", 1);
        }
        else
        {
            Instance.m_Image.material.SetFloat( "_Saturation", 2);
        }

        return m_Pointers.Contains( i_Data );
    }

    public void OnPointerEnter( PointerEventData i_EventData)
    {
        m_Pointers.Add( i_EventData );
    }

    public void OnPointerExit( PointerEventData i_EventData)
    {
        m_Pointers.Remove( i_EventData );
    }
}
