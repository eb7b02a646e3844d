using System;

// One help page. m_Title and m_Text hold a LocID name, or the text itself.
[Serializable]
public class HelpInfo
{
    public string m_Id = "";
    public string m_Title = "";
    public string m_Text = "";
    public ResourcesAsset m_Image = new ResourcesAsset();
}
