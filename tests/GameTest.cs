using System;
using System.IO;
using UnityEngine;

// Base of the tests: a fresh engine, a temporary persistent folder, the shipped assets, the host's scenes.
public abstract class GameTest : IDisposable
{
	protected readonly string m_DataFolder = Path.Combine(Path.GetTempPath(), "horsegame-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Host.Reset();
		Host.DataFolder = m_DataFolder;
		Scenes.Register();
		UnityEngine.Random.InitState(1);
	}

	// Runs frames for the given seconds of game time.
	protected static void Wait(float i_Seconds)
	{
		Program.RunFrames(Mathf.CeilToInt(i_Seconds / Program.c_FrameTime));
	}

	// A new start of the game on the same save: everything goes, as when the app is closed and opened again.
	protected void Restart()
	{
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
