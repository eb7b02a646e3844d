// The scenes: Unity's scene files are not written; each builder creates the scene's root objects and sets their
// inspector fields, as the scene would. One file a scene: NurtureScene.cs, LandscapingScene.cs, AssetViewerScene.cs.
using UnityEngine;

public static partial class Scenes
{
	public const string c_FirstScene = "Nurture";

	public static void Register()
	{
		Host.RegisterScene("Nurture", BuildNurture);
		Host.RegisterScene("Landscaping", BuildLandscaping);
		Host.RegisterScene("AssetViewer", BuildAssetViewer);
	}
}
