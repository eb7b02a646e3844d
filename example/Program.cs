// The start: plays Unity's part for the game's scripts. It registers a builder for each scene, loads the first scene,
// then runs frames and reads typed commands, one a line, from standard input or from the file given as argument.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
	/// <summary>
	/// Every frame advances the host clock by 1/30 s. The wait command rounds seconds up to frames:
	/// wait 0.11 is 3.3 frames, so it runs 4.
	/// </summary>
	public const float c_FrameTime = 1f / 30f;

	public static int Main(string[] i_Args)
	{
		// With a file argument, commands come from that file; otherwise they come from the
		// console.
		TextReader l_Input = i_Args.Length > 0 ? new StreamReader(i_Args[0]) : Console.In;
		Scenes.Register();
		SceneManager.LoadScene(Scenes.c_FirstScene);
		// Two frames let the first scene's objects start before the first command runs.
		RunFrames(2);
		string l_Line;
		while ((l_Line = l_Input.ReadLine()) != null)
		{
			l_Line = l_Line.Trim();
			// Blank lines and lines starting with # are skipped without being echoed.
			if (l_Line.Length == 0 || l_Line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + l_Line);
			try
			{
				// An exception from a command is printed and reading continues; only quit makes
				// Run return false and stop early.
				if (!Run(l_Line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
				{
					break;
				}
			}
			catch (Exception l_Exception)
			{
				Console.WriteLine("error: " + l_Exception.Message);
			}
		}
		// Reached both at end of input and after quit.
		Host.Quit();
		return 0;
	}

	private static bool Run(string[] i_Words)
	{
		// The words after the command, joined with single spaces, so repeated spaces inside a path
		// collapse to one.
		string l_Rest = i_Words.Length > 1 ? string.Join(" ", i_Words, 1, i_Words.Length - 1) : "";
		switch (i_Words[0])
		{
			case "frames":
				RunFrames(int.Parse(i_Words[1]));
				break;
			case "wait":
				RunFrames(Mathf.CeilToInt(Number(i_Words[1]) / c_FrameTime));
				break;
			case "click":
				EventSystem.Click(Find(l_Rest));
				RunFrames(1);
				break;
			case "down":
				Down(i_Words);
				break;
			case "move":
				Move(new Vector3(Number(i_Words[1]), Number(i_Words[2])), i_Words.Length > 3 ? int.Parse(i_Words[3]) : 1);
				break;
			case "over":
				// Over with no path clears the UI target.
				EventSystem.SetUITarget(l_Rest.Length > 0 ? Find(l_Rest) : null);
				RunFrames(1);
				break;
			case "up":
				Input.SetMouseButton(0, false);
				RunFrames(1);
				break;
			case "touch":
				SetFingers(i_Words);
				break;
			case "release":
				SetFingers(null);
				break;
			case "key":
				// Key names are parsed case-insensitively. The key is held for one frame and
				// released on the next.
				KeyCode l_Key = (KeyCode)Enum.Parse(typeof(KeyCode), i_Words[1], true);
				Input.SetKey(l_Key, true);
				RunFrames(1);
				Input.SetKey(l_Key, false);
				RunFrames(1);
				break;
			case "scene":
				Scenes.Go(i_Words[1]);
				RunFrames(2);
				break;
			case "window":
				ZenviTro.WindowManager.Instance.AddWindow((DaltaZo.WindowID.ID)Enum.Parse(typeof(DaltaZo.WindowID.ID), i_Words[1]));
				RunFrames(1);
				break;
			case "sound":
				Scenes.Sound(i_Words[1], i_Words[2], i_Words.Length > 3 ? string.Join(" ", i_Words, 3, i_Words.Length - 3) : "");
				RunFrames(1);
				break;
			case "tree":
				// Without a path, every root object is printed.
				Tree.Print(l_Rest.Length > 0 ? Find(l_Rest) : null);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + i_Words[0]);
				break;
		}
		return true;
	}

	private static void Down(string[] i_Words)
	{
		float l_X;
		// Two words with a numeric first word are taken as screen X Y; anything else is an object
		// path aimed at through the UI target.
		if (i_Words.Length == 3 && float.TryParse(i_Words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out l_X))
		{
			Input.SetMousePosition(new Vector3(l_X, Number(i_Words[2])));
		}
		else
		{
			GameObject l_Target = Find(string.Join(" ", i_Words, 1, i_Words.Length - 1));
			EventSystem.SetUITarget(l_Target);
		}
		Input.SetMouseButton(0, true);
		RunFrames(1);
	}

	private static void Move(Vector3 i_To, int i_Steps)
	{
		// Interpolates from the current mouse position, one frame per step, and ends exactly on
		// the target: (0, 0) to (100, 0) in 4 steps visits x = 25, 50, 75, 100.
		Vector3 l_From = Input.mousePosition;
		for (int i = 1; i <= i_Steps; ++i)
		{
			Input.SetMousePosition(Vector3.Lerp(l_From, i_To, (float)i / i_Steps));
			RunFrames(1);
		}
	}

	/// <summary>
	/// -1 until the first release, so the first tap always counts as a single tap.
	/// </summary>
	private static float s_LastRelease = -1f;
	private static int s_Taps;

	// Fingers at the given screen points, one frame: a new finger begins (a tap soon after the last release counts as the
	// next tap), a held one moves. Null: every finger is lifted.
	private static void SetFingers(string[] i_Words)
	{
		Touch[] l_Held = Input.touches;
		// On release, the held touches are kept so each can end; otherwise there is one touch per
		// X Y pair, so "touch 10 20 30 40" gives two.
		Touch[] l_Touches = new Touch[i_Words == null ? l_Held.Length : (i_Words.Length - 1) / 2];
		for (int i = 0; i < l_Touches.Length; ++i)
		{
			// A held finger keeps its touch; a new one takes its index as its finger id and
			// begins.
			Touch l_Touch = i < l_Held.Length ? l_Held[i] : new Touch { fingerId = i, phase = TouchPhase.Began };
			if (i_Words == null)
			{
				l_Touch.phase = TouchPhase.Ended;
				s_LastRelease = Time.time;
			}
			else
			{
				Vector2 l_Position = new Vector2(Number(i_Words[2 * i + 1]), Number(i_Words[2 * i + 2]));
				if (i < l_Held.Length)
				{
					l_Touch.phase = TouchPhase.Moved;
					// The delta is measured from the position held in the previous frame.
					l_Touch.deltaPosition = l_Position - l_Touch.position;
				}
				else if (i == 0)
				{
					// A tap within 0.3 s of the last release raises the count, otherwise it
					// restarts at 1; only finger 0 carries a tap count.
					s_Taps = s_LastRelease >= 0f && Time.time - s_LastRelease < 0.3f ? s_Taps + 1 : 1;
					l_Touch.tapCount = s_Taps;
				}
				l_Touch.position = l_Position;
			}
			l_Touches[i] = l_Touch;
		}
		Input.SetTouches(l_Touches);
		RunFrames(1);
	}

	// A path step NAME#N after the first is the Nth (from 1) of the active siblings named NAME.
	public static GameObject Find(string i_Path)
	{
		string[] l_Steps = i_Path.Split('/');
		// Index of the first step containing '#'; GameObject.Find resolves everything before it.
		int l_Step = Array.FindIndex(l_Steps, s => s.Contains('#'));
		GameObject l_Object = GameObject.Find(l_Step < 0 ? i_Path : string.Join("/", l_Steps, 0, l_Step));
		// From that step on, each step picks among the active children only:
		// "Canvas/List/Item#2/Label" finds Canvas/List, then its second active Item, then that
		// Item's first active Label.
		for (int i = l_Step; i > 0 && i < l_Steps.Length && l_Object != null; ++i)
		{
			string[] l_Name = l_Steps[i].Split('#');
			// Numbering starts at 1. An index past the last match gives null, and the check below
			// turns that into an exception.
			l_Object = l_Object.transform.Cast<Transform>().Where(t => t.name == l_Name[0] && t.gameObject.activeInHierarchy)
				.Select(t => t.gameObject).ElementAtOrDefault(l_Name.Length > 1 ? int.Parse(l_Name[1]) - 1 : 0);
		}
		if (l_Object == null)
		{
			throw new ArgumentException("no object at " + i_Path);
		}
		return l_Object;
	}

	private static float Number(string i_Text)
	{
		// Invariant culture, so a dot is always the decimal mark.
		return float.Parse(i_Text, CultureInfo.InvariantCulture);
	}

	public static void RunFrames(int i_Count)
	{
		for (int i = 0; i < i_Count; ++i)
		{
			Host.RunFrame(c_FrameTime);
		}
	}
}
