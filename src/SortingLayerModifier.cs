/*
 * On enable, applies the chosen sorting layer name and order to this object's Renderer,
 * controlling its draw order.
 */
using UnityEngine;

public class SortingLayerModifier : MonoBehaviour
{
    [SortingLayer]
    public string m_SortingLayer = null;
    public int m_OrderInLayer = 0;

    private void OnEnable()
    {
        GetComponent<Renderer>().sortingLayerName = m_SortingLayer;
        GetComponent<Renderer>().sortingOrder = m_OrderInLayer;
    }
}
