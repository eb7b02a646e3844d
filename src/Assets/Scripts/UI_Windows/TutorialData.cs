using System.Collections.Generic;
using UnityEngine;

// Data asset (Resources/Data/TutorialData) of the tutorials and their help pages.
[CreateAssetMenu(fileName = "TutorialData", menuName = "Datas/Create Tutorial Data")]
public class TutorialData : ScriptableObject
{
    /// <summary>
    /// This path sits under a Resources folder and has no extension, as Resources.Load expects.
    /// </summary>
    public const string DATA_PATH = "Data/TutorialData";

    public List<TutorialInfo> m_Tutorials = new List<TutorialInfo>();
    /// <summary>
    /// HelpInfo entries are looked up by m_Id from the help ids listed in m_Tutorials.
    /// </summary>
    public List<HelpInfo> m_Helps = new List<HelpInfo>();
}
