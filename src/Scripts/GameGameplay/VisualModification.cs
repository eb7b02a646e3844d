/*
 * Loads the regular and desaturated UI materials from Resources on first access and caches them in
 * static fields. The check is a Unity null test, so a missing or destroyed material is looked up
 * again on each later access.
 */
using UnityEngine;

// The UI materials of unlocked (regular) and locked (desaturated) items, loaded once from Resources/Materials.
public static class VisualModification
{
    private static Material m_ShaderRegular;
    private static Material m_ShaderDesaturated;

    public static Material ShaderRegular
    {
        get
        {
            if (m_ShaderRegular == null)
            {
                m_ShaderRegular = Resources.Load<Material>("Materials/UI_Regular");
            }
            return m_ShaderRegular;
        }
    }

    public static Material ShaderDesaturated
    {
        get
        {
            if (m_ShaderDesaturated == null)
            {
                m_ShaderDesaturated = Resources.Load<Material>("Materials/UI_Desaturated");
            }
            return m_ShaderDesaturated;
        }
    }
}
