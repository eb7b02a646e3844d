// The scenes; each name is the scene name given to SceneManager.LoadScene.
public class SceneID
{
    /// <summary>
    /// Renaming a member also means renaming its scene.
    /// </summary>
    public enum ID
    {
        Nurture,
        Landscaping,
        AssetViewer,
    }
}
