using System;
using System.Collections.Generic;
using System.Linq;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The living part of the landscaping scene: horses, wishes and races, Paula, the camera, food and the HUD bubbles.
public class LandscapingLifeTests : GameTest
{
	private static GridController Grid
	{
		get { return GridController.Instance; }
	}

	private static List<LandscapingHorse> Horses
	{
		get { return LandscapingManager.Instance.m_HorseList; }
	}

	private static Camera View
	{
		get { return Camera.main; }
	}

	private int m_Level;
	private float m_Bar;

	// The scene from the start, the level bar watched; the camera tutorial that greets the player read and closed or left open.
	private void Open(bool i_CloseTutorial = true)
	{
		SceneManager.LoadScene("Landscaping");
		Wait(0.5f);
		// The callback gives the level and the bar as a fraction of the next threshold.
		GameplayManager.Instance.RegisterLandscapingCallback((l, p) => { m_Level = l; m_Bar = p; });
		if (i_CloseTutorial)
		{
			Click("Windows/TutorialPopup/Close");
		}
	}

	// The experience gathered since the start, read from the level and the bar.
	private int Experience()
	{
		int l_Total = 0;
		// Thresholds of levels 2 up to the current one, plus the bar's share of the next; e.g.
		// level 3 with the bar at 0.5 gives T(2) + T(3) + round(0.5 × T(4)).
		for (int l = 2; l <= m_Level; ++l)
		{
			l_Total += GameplayManager.Instance.GetThresholdForLevel(l);
		}
		return l_Total + Mathf.RoundToInt(m_Bar * GameplayManager.Instance.GetThresholdForLevel(m_Level + 1));
	}

	/// <summary>
	/// Hides the base Click and runs two frames after the click instead of one.
	/// </summary>
	private static new void Click(string i_Path)
	{
		EventSystem.Click(GameObject.Find(i_Path));
		Program.RunFrames(2);
	}

	// Reads and closes the tutorials shown one after the other.
	private static void CloseTutorials()
	{
		// Ends as soon as no close button shows within half a second.
		while (WaitUntil(() => GameObject.Find("Windows/TutorialPopup/Close") != null, 0.5f))
		{
			Click("Windows/TutorialPopup/Close");
		}
	}

	// Runs frames until the condition holds (false if it did not within the given seconds).
	private static bool WaitUntil(Func<bool> i_Condition, float i_Seconds)
	{
		// Checked before each frame and once more at the end, so a zero wait still runs one frame.
		for (float t = 0f; t <= i_Seconds; t += Program.c_FrameTime)
		{
			if (i_Condition())
			{
				return true;
			}
			Frames(1);
		}
		return i_Condition();
	}

	// Where a point of the grid is on the screen (cell coordinates).
	private static Vector3 OnScreen(float i_X, float i_Y)
	{
		// Cell coordinates may be fractional; the grid's y runs along world z.
		return View.WorldToScreenPoint(Grid.CellToWorldPos(new Cell(0, 0)) + new Vector3(i_X, 0f, i_Y) * GridController.m_TileSize);
	}

	// A finger down at a screen point, along the others, then up.
	private static void Finger(params Vector3[] i_Points)
	{
		Input.SetMousePosition(i_Points[0]);
		// Down at the first point, eight frames along each following point, then three frames
		// after release.
		Input.SetMouseButton(0, true);
		Frames(1);
		for (int i = 1; i < i_Points.Length; ++i)
		{
			MoveTo(i_Points[i], 8);
		}
		Input.SetMouseButton(0, false);
		Frames(3);
	}

	private static void Tap(Vector3 i_World)
	{
		Finger(View.WorldToScreenPoint(i_World));
	}

	// A finger on a UI object of the HUD (from a screen point), moved to another point and held for some frames.
	private static void Hold(string i_Path, Vector3 i_From, Vector3 i_To, int i_Frames, System.Action i_WhileHeld = null)
	{
		Input.SetMousePosition(i_From);
		// The UI target is set before the press, so the press goes to that object.
		EventSystem.SetUITarget(GameObject.Find("Windows/LandscapingWindow/" + i_Path));
		Input.SetMouseButton(0, true);
		Frames(1);
		MoveTo(i_To, i_Frames);
		i_WhileHeld?.Invoke();
		Input.SetMouseButton(0, false);
		Frames(2);
	}

	// Two fingers from two screen x (on the middle row) to two others.
	private static void Pinch(float i_A, float i_B, float i_ToA, float i_ToB)
	{
		// Seven steps, with Began only on the first, then both fingers end at their targets.
		for (int i = 0; i <= 6; ++i)
		{
			float l_T = i / 6f;
			Input.SetTouches(new[] { Finger(0, Mathf.Lerp(i_A, i_ToA, l_T), i == 0), Finger(1, Mathf.Lerp(i_B, i_ToB, l_T), i == 0) });
			Frames(1);
		}
		Input.SetTouches(new[] { Finger(0, i_ToA, false, TouchPhase.Ended), Finger(1, i_ToB, false, TouchPhase.Ended) });
		Frames(2);
	}

	private static Touch Finger(int i_ID, float i_X, bool i_Began, TouchPhase i_Phase = TouchPhase.Moved)
	{
		return new Touch { fingerId = i_ID, position = new Vector2(i_X, 540f), phase = i_Began ? TouchPhase.Began : i_Phase };
	}

	// Draws the loop (4,4) (10,4) (10,9) (4,9) and puts a log on (7,4) and a fence on (4,7), as the HUD does.
	private static void LoopWithObstacles()
	{
		Click("Windows/LandscapingWindow/Modes/Track");
		// Ends back on (4,4) so the track closes into a loop.
		Finger(OnScreen(4, 4), OnScreen(10, 4), OnScreen(10, 9), OnScreen(4, 9), OnScreen(4, 4));
		Click("Windows/LandscapingWindow/Edit/Done");
		Click("Windows/LandscapingWindow/Modes/Obstacles");
		FromList("Jump_Log", 7, 4);
		FromList("Jump_Fence", 4, 7);
		Click("Windows/LandscapingWindow/Edit/Done");
	}

	// An item of the HUD's list pulled up onto a cell.
	private static void FromList(string i_ID, float i_X, float i_Y)
	{
		// Starts 30 px left of the cell and near the bottom edge, then moves up onto the cell over
		// ten frames.
		Hold("List/Scroll/Content/" + i_ID + "/BG", new Vector3(OnScreen(i_X, i_Y).x - 30f, 40f), OnScreen(i_X, i_Y), 10);
	}

	private static string State(Animator i_Animator)
	{
		// Null when the current state of layer 0 matches no state name of the controller.
		return i_Animator.runtimeAnimatorController.states.Select(s => s.name).FirstOrDefault(n => i_Animator.GetCurrentAnimatorStateInfo(0).IsName(n));
	}

	private static Vector2 Flat(Vector3 i_Position)
	{
		return new Vector2(i_Position.x, i_Position.z);
	}

	private static List<GameObject> Bubbles(string i_Name)
	{
		Transform l_Window = GameObject.Find("Windows/HUDNotificationWindow").transform;
		return Enumerable.Range(0, l_Window.childCount).Select(i => l_Window.GetChild(i).gameObject).Where(o => o.name.StartsWith(i_Name)).ToList();
	}

	// The bubble shown over an object: where HUDNotificationWindow puts it, above the object on the screen.
	private static GameObject BubbleOf(Transform i_Target)
	{
		Vector3 l_Anchor = View.WorldToScreenPoint(i_Target.position + Vector3.up * 2.5f + Vector3.left * 0.5f);
		Camera l_UI = ZenviTro.WindowManager.Instance.UICamera;
		// Compared on the UI camera's screen, within one pixel of the anchor.
		return Bubbles("").FirstOrDefault(b => b.GetComponent<HUDNotification>() != null
			&& Vector2.Distance(l_UI.WorldToScreenPoint(b.transform.position), l_Anchor) < 1f);
	}

	// The cells a path's points go through, each once.
	private static List<Cell> Cells(PathInfo i_Path)
	{
		// Distinct keeps the order in which the cells are first met.
		return i_Path.m_PointPath.Select(p => Grid.WorldPosToCell(p)).Distinct().ToList();
	}

	private static bool Playing(string i_Clip)
	{
		return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip.name.StartsWith(i_Clip));
	}

	private static int Apples()
	{
		return GameplayManager.Instance.GetItemCount(GameplayManager.Instance.FoodDatas.GetData("Apple"));
	}

	[Fact]
	public void HorsesIdleThenWalkToAFreeCellNearbyAndIdleAgain()
	{
		Open();
		Assert.All(Horses, h => Assert.Equal("Idle", State(h.GetComponent<Animator>())));
		Dictionary<LandscapingHorse, Vector3> l_Start = Horses.ToDictionary(h => h, h => h.transform.position);
		Wait(1f);
		Assert.All(Horses, h => Assert.Equal(l_Start[h], h.transform.position));

		LandscapingHorse l_Walker = null;
		Assert.True(WaitUntil(() => (l_Walker = Horses.FirstOrDefault(h => State(h.GetComponent<Animator>()) == "Locomotion")) != null, 90f));
		Assert.True(WaitUntil(() => State(l_Walker.GetComponent<Animator>()) == "Idle", 30f));
		Cell l_From = Grid.WorldPosToCell(l_Start[l_Walker]);
		Cell l_To = Grid.WorldPosToCell(l_Walker.transform.position);
		Assert.NotEqual(l_From, l_To);
		Assert.True(Grid.IsCellAvailable(l_To));
		Assert.True(Vector3.Distance(Grid.CellToWorldPos(l_To), l_Walker.transform.position) < 0.2f);
		Assert.InRange(Mathf.Max(Mathf.Abs(l_To.x - l_From.x), Mathf.Abs(l_To.y - l_From.y)), 1, 4);
	}

	[Fact]
	public void WishAfterTheCameraTutorialThenRaceAlongTheLoopOverTheObstaclesForExperience()
	{
		Open(false);
		LandscapingHorse l_Horse = Horses[0];
		// A chance of int.MaxValue keeps the horses where they are put.
		Horses.ForEach(h => h.m_HorseChanceToMove = int.MaxValue);
		l_Horse.transform.position = Grid.CellToWorldPos(new Cell(7, 11));
		// No wish comes while the camera tutorial stays open, even after 70 s.
		Wait(70f);
		Assert.Empty(Bubbles("TrackWish"));
		Click("Windows/TutorialPopup/Close");
		LoopWithObstacles();
		Click("Windows/TutorialPopup/Close");
		Assert.True(WaitUntil(() => l_Horse.m_WishActivated, 61f));
		Assert.NotEmpty(Bubbles("TrackWish"));
		Assert.Equal("Race", GameObject.Find("Windows/TutorialPopup/Scroll/Viewport/Content/PanelHelp(Clone)/Title").GetComponent<UnityEngine.UI.Text>().text);
		Assert.NotNull(BubbleOf(l_Horse.transform));

		int l_Experience = Experience();
		Vector3 l_Spawn = PaulaSpawner.m_Paula.transform.position;
		int l_Count = Grid.GetPath(new Cell(7, 11)).m_Count;
		Tap(l_Horse.transform.position + Vector3.up);
		Animator l_Animator = l_Horse.GetComponent<Animator>();
		Assert.Equal("Hale", State(l_Animator));
		Assert.True(LandscapingManager.Instance.RunningTrack);
		Assert.True(WaitUntil(() => PaulaSpawner.m_Paula.transform.parent == l_Horse.m_PaulaPosition && State(PaulaSpawner.m_Paula) == "Ride", 3f));
		Assert.True(WaitUntil(() => l_Horse.IsOnTrack, 5f));
		Assert.True(Playing("music_to_racing") || Playing("music_racing"));

		int l_Jumps = 0;
		bool l_Followed = false;
		string l_Previous = null;
		while (l_Horse.IsOnTrack)
		{
			Frames(1);
			string l_State = State(l_Animator);
			// Counts only where Jump begins, so a jump lasting several frames counts once; two
			// obstacles give two.
			l_Jumps += l_State == "Jump" && l_Previous != "Jump" ? 1 : 0;
			l_Previous = l_State;
			l_Followed |= Mathf.Abs(View.orthographicSize - 15f) < 0.5f && Vector2.Distance(Flat(View.transform.position), Flat(l_Horse.transform.position)) < 3f;
			Cell l_Cell = Grid.WorldPosToCell(l_Horse.transform.position);
			// The loop spans 4..10 by 4..9; the horse stays within a cell of it.
			Assert.InRange(l_Cell.x, 3, 11);
			Assert.InRange(l_Cell.y, 3, 10);
		}
		Assert.Equal(2, l_Jumps);
		Assert.True(l_Followed);
		Frames(1);
		// 10 per path cell, 5 for each of the two obstacles, 100 for the wish; the 22-cell loop
		// gives 220 + 5 + 5 + 100 = 330.
		Assert.Equal(l_Experience + 10 * l_Count + 5 + 5 + 100, Experience());
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.RACE_READY));
		Assert.False(l_Horse.m_WishActivated);
		Assert.True(WaitUntil(() => Playing("music_to_landscaping"), 10f));

		Assert.True(WaitUntil(() => State(l_Animator) == "Idle" && !LandscapingManager.Instance.RunningTrack, 20f));
		Assert.Equal(GridType.None, Grid.GetCell(Grid.WorldPosToCell(l_Horse.transform.position)).m_Type);
		Assert.Null(PaulaSpawner.m_Paula.transform.parent);
		Assert.StartsWith("Idle", State(PaulaSpawner.m_Paula));
		// Paula is back on the same spawn point, not on another.
		Assert.Equal(l_Spawn, PaulaSpawner.m_Paula.transform.position);
		Assert.True(WaitUntil(() => Mathf.Abs(View.orthographicSize - LandscapingCamera.Instance.m_InitialZoom) < 0.1f, 10f));
		Assert.Null(BubbleOf(l_Horse.transform));
	}
	[Fact]
	public void PaulaStandsAtASpawnPointIdlesWithVariationsAndHerTapFocusesTheHorses()
	{
		Open();
		Vector3 l_Paula = PaulaSpawner.m_Paula.transform.position;
		Assert.Contains(l_Paula, UnityEngine.Object.FindObjectOfType<PaulaSpawner>().m_SpawnPoints.Select(p => p.position));
		Assert.Equal("Idle", State(PaulaSpawner.m_Paula));

		// Before any wish each tap goes to the next horse; then to the horse with a wish.
		TapPaulaAndFollow(Horses[0]);
		TapPaulaAndFollow(Horses[1]);
		Assert.True(WaitUntil(() => Horses.Any(h => h.m_WishActivated), 61f));
		TapPaulaAndFollow(Horses.First(h => h.m_WishActivated));

		Assert.True(WaitUntil(() => State(PaulaSpawner.m_Paula) == "IdleVariation", 100f));
		Assert.True(WaitUntil(() => State(PaulaSpawner.m_Paula) == "Idle", 4f));
		Assert.Equal(l_Paula, PaulaSpawner.m_Paula.transform.position);
	}

	// Paula tapped wherever she is (as the host's `click`: the camera may be far from her).
	private static void TapPaulaAndFollow(LandscapingHorse i_Horse)
	{
		EventSystem.Click(PaulaSpawner.m_Paula.gameObject);
		Wait(3f);
		Assert.True(Vector2.Distance(Flat(View.transform.position), Flat(i_Horse.transform.position)) < 1.5f);
		// Precision 0: the size is compared after rounding to whole units.
		Assert.Equal(15f, View.orthographicSize, 0);
	}
	[Fact]
	public void CameraMovesByJoystickZoomsBySliderAndPinchAndPansWithInertiaInsideZoomBounds()
	{
		Open();
		Transform l_Camera = View.transform;
		// The horses (whose input takes no second finger) stay out of the fingers' way.
		Horses.ForEach(h => { h.m_HorseChanceToMove = int.MaxValue; h.transform.position = Grid.CellToWorldPos(new Cell(Horses.IndexOf(h), 0)); });
		RectTransform l_Knob = (RectTransform)GameObject.Find("Windows/LandscapingWindow/Joystick/Knob").transform;
		// The knob moves only sideways while held, and the camera moves along world x = -z.
		Hold("Joystick", new Vector3(960f, 540f), new Vector3(1200f, 540f), 10, () => Assert.True(l_Knob.anchoredPosition.x > 1f && Mathf.Abs(l_Knob.anchoredPosition.y) < 0.01f));
		Assert.True(l_Camera.position.x > 1f);
		Assert.Equal(l_Camera.position.x, -l_Camera.position.z, 3);

		// The slider's ends (screen x 744 to 1176) and its three quarters.
		foreach (float[] l_Slide in new[] { new[] { 1176f, 10f }, new[] { 744f, 40f }, new[] { 1068f, 17.5f } })
		{
			Hold("Slider", new Vector3(l_Slide[0], 108f), new Vector3(l_Slide[0], 108f), 60);
			Assert.Equal(l_Slide[1], View.orthographicSize, 1);
		}
		// Two spreading pinches reach the closest zoom of 10 and stop there.
		Pinch(860f, 1060f, 700f, 1220f);
		Pinch(860f, 1060f, 700f, 1220f);
		Assert.Equal(10f, View.orthographicSize);

		// A flick glides on after the finger leaves; a long drag stops at the bounds, which are wider zoomed in than out.
		Vector3 l_Start = l_Camera.position;
		Input.SetMousePosition(new Vector3(960f, 540f));
		Input.SetMouseButton(0, true);
		Frames(1);
		MoveTo(new Vector3(960f, 700f), 4);
		Input.SetMouseButton(0, false);
		Frames(1);
		// Read one frame after release, so the drift over the next 20 frames is inertia alone.
		float l_Released = l_Camera.position.z;
		Frames(20);
		Assert.True(l_Released < l_Start.z - 1f && l_Camera.position.z < l_Released - 0.3f);
		float l_In = FarthestPan();
		// Two closing pinches reach the farthest zoom of 40.
		Pinch(700f, 1220f, 900f, 1020f);
		Pinch(700f, 1220f, 900f, 1020f);
		Assert.Equal(40f, View.orthographicSize);
		float l_Out = FarthestPan();
		Assert.True(l_In > l_Out + 5f && l_Out > 1f);
	}

	// How far from the grid's centre the camera gets when dragged far towards each side.
	private static float FarthestPan()
	{
		float l_Farthest = 0f;
		foreach (Vector3 l_To in new[] { new Vector3(1900f, 540f), new Vector3(20f, 540f), new Vector3(960f, 1060f), new Vector3(960f, 20f) })
		{
			// Three drags towards each side, each with a second to settle, so the camera reaches
			// the bound.
			for (int i = 0; i < 3; ++i)
			{
				Finger(new Vector3(960f, 540f), l_To);
				Wait(1f);
			}
			l_Farthest = Mathf.Max(l_Farthest, Flat(View.transform.position).magnitude);
		}
		return l_Farthest;
	}
	[Fact]
	public void DecorationGrowsFoodAndItsBubbleOrItselfTappedFillsTheFoodInventory()
	{
		Open();
		Click("Windows/LandscapingWindow/Modes/Decorations");
		FromList("AppleTree", 3.5f, 4.5f);
		Click("Windows/LandscapingWindow/Edit/Done");
		DecorObject l_Tree = UnityEngine.Object.FindObjectOfType<DecorObject>();
		int l_Apples = Apples();
		Assert.True(WaitUntil(() => Bubbles("DecorFood").Count > 0, 61f));
		GameObject l_Bubble = BubbleOf(l_Tree.transform);
		Assert.Equal(l_Bubble, Bubbles("DecorFood")[0]);

		Vector3 l_From = l_Bubble.transform.position;
		EventSystem.Click(l_Bubble);
		Frames(1);
		// Each collection yields 1 to 3 apples.
		Assert.InRange(Apples() - l_Apples, 1, 3);
		Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.ui_food_pickup));
		Wait(1f);
		// A destroyed Unity object compares equal to null while the reference itself is not null,
		// so Assert.Null would fail here.
		Assert.True(l_Bubble == null);
		Vector3 l_Button = GameObject.Find("Windows/LandscapingWindow/Modes/Nurture").transform.position;
		Vector3 l_Trail = GameObject.Find("Windows/HUDNotificationWindow/Trail(Clone)").transform.position;
		// After a second the trail is within a tenth of its starting distance from the Nurture
		// button.
		Assert.True(Vector3.Distance(l_Trail, l_Button) < 0.1f * Vector3.Distance(l_From, l_Button));

		l_Apples = Apples();
		Assert.True(WaitUntil(() => BubbleOf(l_Tree.transform) != null, 61f));
		Tap(l_Tree.transform.position + Vector3.up);
		Assert.InRange(Apples() - l_Apples, 1, 3);
		Wait(1f);
		Assert.Empty(Bubbles("DecorFood"));
	}

	[Fact]
	public void FoodCollectedIsEachTimeWithinTheDecorationsRange()
	{
		Open();
		Click("Windows/LandscapingWindow/Modes/Decorations");
		FromList("AppleTree", 3.5f, 4.5f);
		Click("Windows/LandscapingWindow/Edit/Done");
		DecorObject l_Tree = UnityEngine.Object.FindObjectOfType<DecorObject>();
		HashSet<int> l_Amounts = new HashSet<int>();
		for (int i = 0; i < 30; ++i)
		{
			int l_Apples = Apples();
			// The tree is forced ready each round, so all 30 collections happen.
			l_Tree.CollectReady();
			Frames(1);
			EventSystem.Click(BubbleOf(l_Tree.transform));
			l_Amounts.Add(Apples() - l_Apples);
			Wait(0.6f);
		}
		// Every amount from 1 to 3 must occur, and no other.
		Assert.Equal(new[] { 1, 2, 3 }, l_Amounts.OrderBy(a => a));
	}

	[Fact]
	public void BubblesFollowTheirObjectsComeBackAfterARevertAndGoWithTheirObject()
	{
		Open();
		Click("Windows/LandscapingWindow/Modes/Decorations");
		FromList("AppleTree", 3.5f, 4.5f);
		// No Done yet: the tree is still part of this edit.
		DecorObject l_Tree = UnityEngine.Object.FindObjectOfType<DecorObject>();
		Assert.True(WaitUntil(() => BubbleOf(l_Tree.transform) != null && Horses.Any(h => h.m_WishActivated), 61f));
		LandscapingHorse l_Horse = Horses.First(h => h.m_WishActivated);
		GameObject l_Wish = BubbleOf(l_Horse.transform);
		Hold("Joystick", new Vector3(960f, 540f), new Vector3(1100f, 600f), 10);
		Assert.NotNull(BubbleOf(l_Tree.transform));
		// The same bubble objects remain after the camera moves.
		Assert.Equal(l_Wish, BubbleOf(l_Horse.transform));

		// The tree was placed in this edit: the revert takes it and its bubble away; the horse keeps its wish.
		Click("Windows/LandscapingWindow/Edit/Revert");
		Wait(0.5f);
		Assert.True(l_Tree == null);
		Assert.Empty(Bubbles("DecorFood"));
		Assert.Equal(l_Wish, BubbleOf(l_Horse.transform));

		// A tree placed before the edit is made again by the revert, its bubble back over it.
		FromList("AppleTree", 3.5f, 4.5f);
		Click("Windows/LandscapingWindow/Edit/Done");
		l_Tree = UnityEngine.Object.FindObjectOfType<DecorObject>();
		Assert.True(WaitUntil(() => BubbleOf(l_Tree.transform) != null, 61f));
		GameObject l_Food = BubbleOf(l_Tree.transform);
		Click("Windows/LandscapingWindow/Modes/Decorations");
		FromList("Bush", 12, 12);
		Click("Windows/LandscapingWindow/Edit/Revert");
		Wait(0.5f);
		DecorObject l_Again = UnityEngine.Object.FindObjectOfType<DecorObject>();
		// The revert rebuilds the tree as a new object, yet it keeps the old bubble.
		Assert.True(l_Tree == null);
		Assert.Equal(l_Food, BubbleOf(l_Again.transform));
		int l_Apples = Apples();
		// No frame runs before the count: the food is counted at the click itself.
		EventSystem.Click(l_Food);
		Assert.InRange(Apples() - l_Apples, 1, 3);

		// Pressed while its bubble shows (which collects the food) and dropped at once on the delete button: both go.
		Wait(1f);
		l_Again.CollectReady();
		Frames(1);
		Input.SetMousePosition(View.WorldToScreenPoint(l_Again.transform.position + Vector3.up));
		Input.SetMouseButton(0, true);
		Frames(1);
		MoveTo(new Vector3(300f, 300f), 4);
		// The delete button becomes the UI target only after the drag, just before release.
		EventSystem.SetUITarget(GameObject.Find("Windows/LandscapingWindow/List/Delete"));
		Frames(1);
		Input.SetMouseButton(0, false);
		Wait(1f);
		Assert.True(l_Again == null);
		Assert.Empty(Bubbles("DecorFood"));
	}
	[Fact]
	public void PathIsTheNearestTrackAsALoopFromItsClosestPointOrAsItsLongestLace()
	{
		Open();
		Click("Windows/LandscapingWindow/Modes/Track");
		// Three tracks: the loop, a row along y = 12 from x = 2 to 12, and a branch up x = 7 from
		// y = 12 to 14.
		Finger(OnScreen(4, 4), OnScreen(10, 4), OnScreen(10, 9), OnScreen(4, 9), OnScreen(4, 4));
		Finger(OnScreen(2, 12), OnScreen(12, 12));
		Finger(OnScreen(7, 12), OnScreen(7, 14));
		Click("Windows/LandscapingWindow/Edit/Done");

		// A cell inside the loop, one left of it and one below and right of it: the nearest track
		// is the loop for each.
		foreach (Cell l_Cell in new[] { new Cell(7, 7), new Cell(1, 6), new Cell(12, 2) })
		{
			PathInfo l_Loop = Grid.GetPath(l_Cell);
			// The edge of 7 by 6 cells has 2 × 7 + 2 × 6 - 4 = 22 cells.
			Assert.Equal(22, Cells(l_Loop).Count(c => c.x == 4 || c.x == 10 || c.y == 4 || c.y == 9));
			Assert.Equal(22, Cells(l_Loop).Count);
			Vector3 l_At = Grid.CellToWorldPos(l_Cell);
			Assert.Equal(l_Loop.m_PointPath.Min(p => Vector3.Distance(p, l_At)), Vector3.Distance(l_Loop.m_PointPath[0], l_At));
			// The last point lies within a tile of the first, so the path closes.
			Assert.True(Vector3.Distance(l_Loop.m_PointPath[0], l_Loop.m_PointPath[l_Loop.m_PointPath.Count - 1]) < GridController.m_TileSize);
		}

		// The lace: from one end of the row to the other (11 cells), not into the shorter branch up to (7,14).
		PathInfo l_Lace = Grid.GetPath(new Cell(7, 11));
		Assert.Equal(11, l_Lace.m_Count);
		Assert.Equal(Enumerable.Range(2, 11).Select(x => new Cell(x, 12)), Cells(l_Lace).OrderBy(c => c.x));
		Assert.Equal(new[] { 2, 12 }, new[] { l_Lace.m_PointPath[0], l_Lace.m_PointPath.Last() }.Select(p => Grid.WorldPosToCell(p).x).OrderBy(x => x));
	}

	[Fact]
	public void HorseRacesOnlyAfterTheCameraTutorialThenWithoutAWishOnceRacesAreKnownForNoBonus()
	{
		Open(false);
		Horses.ForEach(h => h.m_HorseChanceToMove = int.MaxValue);
		Horses[0].transform.position = Grid.CellToWorldPos(new Cell(7, 11));
		Horses[1].transform.position = Grid.CellToWorldPos(new Cell(8, 11));
		LoopWithObstacles();
		Tap(Horses[0].transform.position + Vector3.up);
		// No race while the camera tutorial is open.
		Assert.False(LandscapingManager.Instance.RunningTrack);

		Click("Windows/TutorialPopup/Close");
		Tap(Horses[0].transform.position + Vector3.up);
		// No race either before the race tutorial has been read.
		Assert.False(LandscapingManager.Instance.RunningTrack);

		// The first wish brings the race tutorial; once read, a horse without a wish races too, for no bonus.
		// (The other horse's own wish may come meanwhile, seldom: then it is the bonus of its wish.)
		Assert.True(WaitUntil(() => Horses.Any(h => h.m_WishActivated), 61f));
		CloseTutorials();
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.RACE_READY));
		// False sorts first, so a horse without a wish is taken when there is one.
		LandscapingHorse l_Plain = Horses.OrderBy(h => h.m_WishActivated).First();
		int l_Bonus = l_Plain.m_WishActivated ? 100 : 0;
		int l_Experience = Experience();
		int l_Count = Grid.GetPath(Grid.WorldPosToCell(l_Plain.transform.position)).m_Count;
		Tap(l_Plain.transform.position + Vector3.up);
		Assert.True(LandscapingManager.Instance.RunningTrack);
		Assert.True(WaitUntil(() => l_Plain.IsOnTrack, 5f));
		Assert.True(WaitUntil(() => !l_Plain.IsOnTrack, 30f));
		Frames(1);
		Assert.Equal(l_Experience + 10 * l_Count + 5 + 5 + l_Bonus, Experience());
	}
}
