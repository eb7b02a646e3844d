using System;
using System.Collections.Generic;

// One tutorial: its TutorialId name and the help pages TutorialPopup shows for it.
[Serializable]
public class TutorialInfo
{
    /// <summary>
    /// Must equal a TutorialId name exactly, because lookups compare it with the enum's ToString().
    /// </summary>
    public string m_Id = "";
    public List<string> m_HelpIds = new List<string>();
}
