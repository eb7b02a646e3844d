// The AssetViewer scene's root objects, as the scene file would hold them.
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	private static void BuildAssetViewer()
	{
		GameObject l_Viewer = Object.Instantiate(Resources.Load<GameObject>("AssetViewer/AssetViewer"));
		l_Viewer.name = "AssetViewer";
		Transform l_Root = l_Viewer.transform.Find("RootViewer");
		foreach (string l_Name in new[] { "Saddle", "Horse", "Barn" })
		{
			Object.Instantiate(Resources.Load<GameObject>("AssetViewer/Models/" + l_Name), l_Root).name = l_Name;
		}
		new GameObject("EventSystem").AddComponent<EventSystem>();
	}
}
