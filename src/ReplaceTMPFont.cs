/*
 * Adapts a TMP text to the current language from LocalizationManager: Awake swaps the font when a
 * language overwrite matches it, chooses a replacement material, then applies per-language size
 * and layout values. GetReplacement stores the matching entry's default material in m_DefaultMat
 * as it returns the font, and FindNewMaterial falls back to that value when no material mapping
 * matches, so it must run after GetReplacement.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class ReplaceTMPFont : MonoBehaviour
{
    [Serializable]
    public class ModifInfo
    {
        public enum ModifType
        {
            Width, FontSize, LineSpacing, PosY
        }

        [Serializable]
        public class SubInfo
        {
            public ModifType m_Type;
            public float m_Value;
        }

        public LanguageCode m_Language;
        public List<SubInfo> m_Modifications = new List<SubInfo>();
    }

    public List<ModifInfo> m_LanguageModifications = new List<ModifInfo>();

    private Material m_DefaultMat;

    private void Awake()
    {
        TMP_Text l_TMPro = GetComponent<TMP_Text>();
        TMP_FontAsset l_NewFont = GetReplacement(l_TMPro);

        if (l_NewFont != null)
        {
            // The material is looked up before the font is assigned, so the match uses the shared
            // material the text had with its original font.
            Material l_Material = FindNewMaterial(l_TMPro);
            l_TMPro.font = l_NewFont;
            if (l_Material != null)
            {
                l_TMPro.fontSharedMaterial = l_Material;
            }
        }

        // Layout changes run whether or not a font was replaced.
        ApplyModifications(l_TMPro);
    }

    private void ApplyModifications(TMP_Text i_Text)
    {
        for (int i = 0; i < m_LanguageModifications.Count; ++i)
        {
            // Every entry for the current language is applied in list order, so a later entry
            // overrides an earlier one of the same type.
            if (m_LanguageModifications[i].m_Language == Singleton<LocalizationManager>.Instance.CurrentLang)
            {
                for (int j = 0; j < m_LanguageModifications[i].m_Modifications.Count; ++j)
                {
                    ModifInfo.SubInfo l_Info = m_LanguageModifications[i].m_Modifications[j];
                    switch (l_Info.m_Type)
                    {
                        case ModifInfo.ModifType.Width:
                            Vector2 l_Vec = (i_Text.transform as RectTransform).sizeDelta;
                            // Width and PosY write absolute values, not offsets: e.g. Width 300
                            // sets sizeDelta.x to 300 whatever it was before.
                            l_Vec.x = l_Info.m_Value;
                            (i_Text.transform as RectTransform).sizeDelta = l_Vec;
                            break;
                        case ModifInfo.ModifType.FontSize:
                            i_Text.fontSize = l_Info.m_Value;
                            break;
                        case ModifInfo.ModifType.LineSpacing:
                            i_Text.lineSpacing = l_Info.m_Value;
                            break;
                        case ModifInfo.ModifType.PosY:
                            Vector2 l_Pos = (i_Text.transform as RectTransform).anchoredPosition;
                            l_Pos.y = l_Info.m_Value;
                            (i_Text.transform as RectTransform).anchoredPosition = l_Pos;
                            break;
                    }
                }
            }
        }
    }

    private TMP_FontAsset GetReplacement(TMP_Text i_TMPro)
    {
        foreach (LocalizationManager.FontOverwrite pair in Singleton<LocalizationManager>.Instance.m_LanguageOverwriteFonts)
        {
            // The first entry matching both the text's font and the current language wins; with no
            // match null is returned and the font is left alone.
            if (i_TMPro.font == pair.m_TMPFont)
            {
                foreach (var item in pair.m_FontInfos)
                {
                    if (Singleton<LocalizationManager>.Instance.CurrentLang == item.m_LanguageCode)
                    {
                        m_DefaultMat = pair.m_DefaultReplacement;
                        return item.m_NewTMPFont;
                    }
                }
            }
        }
        return null;
    }

    Material FindNewMaterial(TMP_Text i_TMPro)
    {
        foreach (var item in Singleton<LocalizationManager>.Instance.m_MaterialOverwrite)
        {
            // Materials are matched by name, not by reference.
            if (i_TMPro.fontSharedMaterial.name == item.m_Original.name)
            {
                return item.m_Replacement;
            }
        }
        return m_DefaultMat;
    }
}
