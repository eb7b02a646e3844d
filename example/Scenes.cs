// The scenes: Unity's scene files are not written; each builder creates the scene's root objects and sets their
// inspector fields, as the scene would. One file a scene: NurtureScene.cs, LandscapingScene.cs, AssetViewerScene.cs.
using System;
using DaltaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZenviTro;

public static partial class Scenes
{
	public const string c_FirstScene = "Nurture";

	public static void Register()
	{
		Host.RegisterScene("Nurture", BuildNurture);
		Host.RegisterScene("Landscaping", BuildLandscaping);
		Host.RegisterScene("AssetViewer", BuildAssetViewer);
	}

	// The host's `scene NAME`, the game's way between its modes: as a mode button, the open windows close, the game is
	// saved and the LoadingWindow loads the mode's scene and opens its window. The asset viewer, which has none of
	// WindowManager's windows, is loaded once they are gone (at the end of a frame).
	public static void Go(string i_Scene)
	{
		SceneID.ID l_Scene = (SceneID.ID)Enum.Parse(typeof(SceneID.ID), i_Scene);
		WindowManager.Instance.CloseAllWindows();
		if (l_Scene == SceneID.ID.AssetViewer)
		{
			Program.RunFrames(1);
			SceneManager.LoadScene(i_Scene);
			return;
		}
		SaveGameManager.Instance.SaveAllData();
		LoadingWindow.m_NextScene = l_Scene;
		LoadingWindow.m_NextWindow = l_Scene == SceneID.ID.Nurture ? WindowID.ID.NurturingWindow : WindowID.ID.LandscapingWindow;
		WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		GameplayManager.Instance.m_BlockLevelUpPopup = true;
	}
}
