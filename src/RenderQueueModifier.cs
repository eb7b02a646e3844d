/*
 * On enable, sets the render queue of every renderer's material in each group to that group's
 * value, logging each value.
 */
using System;
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
    [Serializable]
    public class RenderersList
    {
        public int m_Value;
        public Renderer[] m_Renderers;
    }

    public RenderersList[] m_RenderersLists;

    private void OnEnable()
    {
        for (int i = 0; i < m_RenderersLists.Length; ++i)
        {
            for (int j = 0; j < m_RenderersLists[i].m_Renderers.Length; ++j)
            {
                // Renderer.material instantiates a per-renderer material copy, leaving the shared
                // material untouched.
                m_RenderersLists[i].m_Renderers[j].material.renderQueue = m_RenderersLists[i].m_Value;
            }
            Debug.Log(m_RenderersLists[i].m_Value);
        }
    }
}
