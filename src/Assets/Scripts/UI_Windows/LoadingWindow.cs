using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZenviTro;
using DaltaZo;

// Shown while the game changes mode: loads m_NextScene, then opens m_NextWindow and closes itself.
// It lives under WindowManager's root (kept on load), so its coroutine survives the scene change.
public class LoadingWindow : Window
{
    /// <summary>
    /// Set both fields before this window is added; Start reads them once.
    /// </summary>
    public static SceneID.ID m_NextScene;
    public static WindowID.ID m_NextWindow;

    private void Start()
    {
        StartCoroutine(LoadNextScene(m_NextScene, m_NextWindow));
    }

    private IEnumerator LoadNextScene(SceneID.ID i_Scene, WindowID.ID i_Window)
    {
        // Let the loading screen show for a frame before the load.
        yield return null;

        SceneManager.LoadScene(i_Scene.ToString());

        // LoadScene completes on the next frame, so this wait lets the new scene finish before its
        // window opens.
        yield return null;

        Singleton<WindowManager>.Instance.AddWindow(i_Window);
        Close(false);
    }
}
