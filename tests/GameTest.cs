using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

// Base of the tests: a fresh engine, a temporary persistent folder, the shipped assets, the host's scenes.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A folder of its own for each test instance, so no two tests share a save; Dispose deletes
	/// it.
	/// </summary>
	protected readonly string m_DataFolder = Path.Combine(Path.GetTempPath(), "horsegame-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// The engine is reset before the folder is set, so the new folder is not wiped by the
		// reset.
		Host.Reset();
		Host.DataFolder = m_DataFolder;
		Scenes.Register();
		// A fixed seed, so random choices repeat from run to run.
		UnityEngine.Random.InitState(1);
	}

	// Runs frames for the given seconds of game time.
	protected static void Wait(float i_Seconds)
	{
		// Rounded up: a part of a frame runs as a whole one, so at least the given time passes.
		Program.RunFrames(Mathf.CeilToInt(i_Seconds / Program.c_FrameTime));
	}

	protected static void Frames(int i_Count)
	{
		Program.RunFrames(i_Count);
	}

	// A tap on the UI object at the path, as the host's `click`.
	protected static void Click(string i_Path)
	{
		EventSystem.Click(GameObject.Find(i_Path));
		Program.RunFrames(1);
	}

	// The finger goes down at a screen point, on the given UI object if any.
	protected static void Press(Vector3 i_At, GameObject i_UI = null)
	{
		// The pointer moves a frame before the button goes down, so the press lands at the new
		// point and not the old one.
		Input.SetMousePosition(i_At);
		Program.RunFrames(1);
		EventSystem.SetUITarget(i_UI);
		Input.SetMouseButton(0, true);
		Program.RunFrames(1);
	}

	protected static void MoveTo(Vector3 i_To, int i_Steps)
	{
		Vector3 l_From = Input.mousePosition;
		for (int i = 1; i <= i_Steps; ++i)
		{
			// The first step already moves and the last lands exactly on i_To; zero steps run no
			// frame.
			Input.SetMousePosition(Vector3.Lerp(l_From, i_To, (float)i / i_Steps));
			Program.RunFrames(1);
		}
	}

	protected static void Release()
	{
		Input.SetMouseButton(0, false);
		Program.RunFrames(1);
	}

	// A new start of the game on the same save: everything goes, as when the app is closed and opened again.
	protected void Restart()
	{
		// Only the folder survives, so the next start loads the same save.
		Host.Quit();
		Host.Reset();
		Host.DataFolder = m_DataFolder;
		Scenes.Register();
	}

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(m_DataFolder))
		{
			Directory.Delete(m_DataFolder, true);
		}
	}
}
