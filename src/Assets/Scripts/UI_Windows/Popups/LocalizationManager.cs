/*
 * Serves texts from a dictionary built on the first GetString call and kept from then on, so
 * setting m_Language later does not change what GetString returns. A missing id falls back to its
 * own name with a warning, and GetLanguageInfo picks the m_AvailableLanguages entry for the
 * current code.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// The texts of the current language, read from Resources/Localization/<LanguageCode> (English when that file is missing),
// and the per-language font, material and title replacements that ReplaceTMPFont and ReplaceTitle apply.
public class LocalizationManager : Singleton<LocalizationManager>
{
    private const string RESOURCES_FOLDER = "Localization/";
    private const LanguageCode FALLBACK_LANGUAGE = LanguageCode.EN;

    // A language file: {"m_Texts": [{"m_ID": "id_Settings_Title", "m_Text": "Settings"}, ...]}
    public class LanguageTexts : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string m_ID;
            public string m_Text;
        }

        public List<Entry> m_Texts = new List<Entry>();
    }

    [Serializable]
    public class FontInfo
    {
        public LanguageCode m_LanguageCode;
        public TMP_FontAsset m_NewTMPFont;
    }

    [Serializable]
    public class FontOverwrite
    {
        public TMP_FontAsset m_TMPFont;
        public List<FontInfo> m_FontInfos = new List<FontInfo>();
        public Material m_DefaultReplacement;
    }

    [Serializable]
    public class MaterialOverwrite
    {
        public Material m_Original;
        public Material m_Replacement;
    }

    [Serializable]
    public class AvailableLanguage
    {
        public LanguageCode m_LanguageCode;
        public ResourcesAsset m_TitleLogo = new ResourcesAsset();
        public float m_YMove;
    }

    public LanguageCode m_Language = FALLBACK_LANGUAGE;
    public List<AvailableLanguage> m_AvailableLanguages = new List<AvailableLanguage>();
    public List<FontOverwrite> m_LanguageOverwriteFonts = new List<FontOverwrite>();
    public List<MaterialOverwrite> m_MaterialOverwrite = new List<MaterialOverwrite>();

    /// <summary>
    /// Null until the first lookup. LoadTexts leaves it empty rather than null when no file loads,
    /// so the error is logged once and every id then returns its name.
    /// </summary>
    private Dictionary<string, string> m_Texts = null;

    public LanguageCode CurrentLang
    {
        get
        {
            return m_Language;
        }
    }

    /// <summary>
    /// Example: an id named id_Settings_Title looks up the key "id_Settings_Title"; with no entry,
    /// it logs a warning and returns "id_Settings_Title".
    /// </summary>
    public string GetString(LocID i_ID)
    {
        if (m_Texts == null)
        {
            LoadTexts();
        }
        string l_Text;
        if (m_Texts.TryGetValue(i_ID.ToString(), out l_Text))
        {
            return l_Text;
        }
        Debug.LogWarning("LocalizationManager: no " + m_Language + " text for " + i_ID);
        return i_ID.ToString();
    }

    public string GetString(LocID i_ID, params object[] i_Args)
    {
        // The looked-up text is the format string for i_Args, so a text with an unmatched brace
        // makes string.Format throw a FormatException.
        return string.Format(GetString(i_ID), i_Args);
    }

    /// <summary>
    /// Null when the current language has no entry, so callers must check; with duplicate entries,
    /// the first one wins.
    /// </summary>
    public AvailableLanguage GetLanguageInfo()
    {
        foreach (AvailableLanguage l_Language in m_AvailableLanguages)
        {
            if (l_Language.m_LanguageCode == CurrentLang)
            {
                return l_Language;
            }
        }
        return null;
    }

    private void LoadTexts()
    {
        m_Texts = new Dictionary<string, string>();
        LanguageTexts l_File = Resources.Load<LanguageTexts>(RESOURCES_FOLDER + m_Language);
        if (l_File == null && m_Language != FALLBACK_LANGUAGE)
        {
            l_File = Resources.Load<LanguageTexts>(RESOURCES_FOLDER + FALLBACK_LANGUAGE);
        }
        if (l_File == null)
        {
            Debug.LogError("LocalizationManager: no language file at Resources/" + RESOURCES_FOLDER + m_Language);
            return;
        }
        foreach (LanguageTexts.Entry l_Entry in l_File.m_Texts)
        {
            // An indexer set, so a duplicate id keeps the later text instead of throwing.
            m_Texts[l_Entry.m_ID] = l_Entry.m_Text;
        }
    }
}
