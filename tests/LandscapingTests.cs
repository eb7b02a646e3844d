/*
 * Drives the landscaping editor through simulated input and reads the results from the grid, the
 * HUD list badges, the overlay mask and the spawned objects. Each test loads the scene fresh on
 * the temporary save that GameTest sets up, then presses HUD buttons by hierarchy path and moves
 * the pointer over screen points computed from cell coordinates. Finger and DragItem press on the
 * ground, while Press and DragFromList start on a list item. Both paths end in Release, which can
 * first hand the pointer to a UI object such as the delete button. Frames run after each input
 * before any state is read.
 */
using System.Collections.Generic;
using DaltaZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenviTro;

// The landscaping scene as the host starts it: the HUD's buttons, a finger on the ground, items dragged from the HUD's list.
public class LandscapingTests : GameTest
{
	// The loop most tests draw: its corners, cell by cell.
	private static readonly int[] s_Loop = { 4, 4, 10, 4, 10, 9, 4, 9, 4, 4 };

	private static GridController Grid
	{
		get { return GridController.Instance; }
	}

	// The scene from the start; the camera tutorial that greets the player is read and closed.
	private static void Open(bool i_CloseTutorial = true)
	{
		SceneManager.LoadScene("Landscaping");
		// Half a second of frames lets the scene start and the greeting popup appear before its
		// close button is looked up by path, since GameObject.Find returns only active objects.
		Wait(0.5f);
		if (i_CloseTutorial)
		{
			EventSystem.Click(GameObject.Find("Windows/TutorialPopup/Close"));
			Frames(2);
		}
	}

	private static new void Click(string i_Path)
	{
		// Paths here are relative to the landscaping window, so callers pass short paths such as
		// "Modes/Track".
		EventSystem.Click(GameObject.Find("Windows/LandscapingWindow/" + i_Path));
		Frames(2);
	}

	// Where a point of the grid is on the screen (cell coordinates; a cell's centre is at x.0, y.0).
	private static Vector3 OnScreen(float i_X, float i_Y)
	{
		// Steps out from cell (0,0) in tile-sized units along world x and z. For example (3.5,
		// 4.5) is the corner shared by cells 3,4, 3,5, 4,4 and 4,5, which is where a two-by-two
		// item is aimed.
		Vector3 l_World = Grid.CellToWorldPos(new Cell(0, 0)) + new Vector3(i_X, 0f, i_Y) * GridController.m_TileSize;
		return Camera.main.WorldToScreenPoint(l_World);
	}

	// A finger down on the ground at the first point, along the others, then up: pairs of cell coordinates.
	private static void Finger(params float[] i_Points)
	{
		Input.SetMousePosition(OnScreen(i_Points[0], i_Points[1]));
		Input.SetMouseButton(0, true);
		Frames(1);
		// Coordinates come in x,y pairs, so the count must be even. Finger(4, 4, 10, 4) presses at
		// cell 4,4 and slides over 8 frames to 10,4.
		for (int i = 2; i < i_Points.Length; i += 2)
		{
			MoveTo(OnScreen(i_Points[i], i_Points[i + 1]), 8);
		}
		Input.SetMouseButton(0, false);
		Frames(4);
	}

	private static void DrawLoop()
	{
		Click("Modes/Track");
		// The stroke goes round the rectangle with corners 4,4 and 10,9 and ends where it began.
		// LoopCells lists the 22 border cells it should produce: 2×7 + 2×6 − 4 corners.
		Finger(4, 4, 10, 4, 10, 9, 4, 9, 4, 4);
		Click("Edit/Done");
	}

	// Presses an item of the HUD's list and drags it up onto the grid; optionally ends over another UI object (the delete button).
	private static void DragFromList(string i_ID, float i_X, float i_Y, string i_Over = null)
	{
		// The press lands low on the screen under the target and is pulled up onto the cell over
		// 10 frames; a null i_Over drops the item on the ground.
		Press("List/Scroll/Content/" + i_ID + "/BG", OnScreen(i_X, i_Y));
		MoveTo(OnScreen(i_X, i_Y), 10);
		Release(i_Over);
	}

	// A finger down on a UI object of the HUD, below a point of the screen: items come out of the list when pulled upwards.
	private static void Press(string i_Path, Vector3 i_Above)
	{
		// The press starts 30 px left of the target at screen height 40, and a frame runs with the
		// pointer there before the button goes down.
		Input.SetMousePosition(new Vector3(i_Above.x - 30f, 40f));
		Frames(1);
		// The UI target is set before the button goes down, so the press starts on that list item.
		EventSystem.SetUITarget(GameObject.Find("Windows/LandscapingWindow/" + i_Path));
		Input.SetMouseButton(0, true);
		Frames(1);
	}

	// Presses a placed item on the grid and drags it to another point.
	private static void DragItem(float i_FromX, float i_FromY, float i_ToX, float i_ToY, string i_Over = null)
	{
		// This presses straight on the ground at the item's cell, with no UI target, and moves to
		// the other point over 6 frames.
		Input.SetMousePosition(OnScreen(i_FromX, i_FromY));
		Input.SetMouseButton(0, true);
		Frames(1);
		MoveTo(OnScreen(i_ToX, i_ToY), 6);
		Release(i_Over);
	}

	private static void Release(string i_Over)
	{
		// When i_Over is given, the pointer is handed to that UI object for one frame before the
		// button comes up. With "List/Delete", the drop ends on the delete button.
		if (i_Over != null)
		{
			EventSystem.SetUITarget(GameObject.Find("Windows/LandscapingWindow/" + i_Over));
			Frames(1);
		}
		Input.SetMouseButton(0, false);
		Frames(3);
	}

	private static string Count(string i_ID)
	{
		// Returns the badge text as shown, so tests compare strings such as "3".
		return GameObject.Find("Windows/LandscapingWindow/List/Scroll/Content/" + i_ID + "/BG/CountBG/Count").GetComponent<Text>().text;
	}

	private static GridType Type(int i_X, int i_Y)
	{
		return Grid.GetCell(i_X, i_Y).m_Type;
	}

	// The cells of a type, as "x,y" in the grid's order.
	private static List<string> Cells(GridType i_Type)
	{
		// The loops run x outer and y inner, so the apple tree's cells come out as "3,4", "3,5",
		// "4,4", "4,5". Expected lists must be written in this same order.
		List<string> l_Cells = new List<string>();
		for (int x = 0; x < GridController.m_GridWidth; ++x)
		{
			for (int y = 0; y < GridController.m_GridHeight; ++y)
			{
				if (Type(x, y) == i_Type)
				{
					l_Cells.Add(x + "," + y);
				}
			}
		}
		return l_Cells;
	}

	private static List<string> LoopCells()
	{
		List<string> l_Cells = new List<string>();
		// Uses the same x-then-y order as Cells, so the two lists compare equal element by
		// element.
		for (int x = 4; x <= 10; ++x)
		{
			for (int y = 4; y <= 9; ++y)
			{
				if (x == 4 || x == 10 || y == 4 || y == 9)
				{
					l_Cells.Add(x + "," + y);
				}
			}
		}
		return l_Cells;
	}

	// The overlay colour of a cell, read where LandscapingGrid writes it in its mask (4 pixels a cell, x and y swapped).
	private static Color Overlay(int i_X, int i_Y)
	{
		// Each cell is a 4×4 block of the mask, and +2 samples inside that block. Cell 8,7 is read
		// at pixel (30, 34).
		return LandscapingGrid.Instance.m_MaskTexture.GetPixel(4 * i_Y + 2, 4 * i_X + 2);
	}

	private static T ObjectAt<T>(int i_X, int i_Y) where T : Component
	{
		// Returns the first object whose position falls in the cell, or null when there is none.
		foreach (T l_Object in Object.FindObjectsOfType<T>())
		{
			Cell l_Cell = Grid.WorldPosToCell(l_Object.transform.position);
			if (l_Cell.x == i_X && l_Cell.y == i_Y)
			{
				return l_Object;
			}
		}
		return null;
	}

	[Fact]
	public void NewGameOpensThroughTheLoadingWindowWithAnEmptyGridAndItsHorses()
	{
		// The scene and window to open next are set before the loading window is added, and then a
		// second of frames runs.
		LoadingWindow.m_NextScene = SceneID.ID.Landscaping;
		LoadingWindow.m_NextWindow = WindowID.ID.LandscapingWindow;
		WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
		Wait(1f);

		Assert.Single(WindowManager.Instance.GetWindows(WindowID.ID.LandscapingWindow));
		Assert.True(WindowManager.Instance.WindowOpen(WindowID.ID.HUDNotificationWindow));
		Assert.True(GameObject.Find("Windows/LandscapingWindow/Modes").activeSelf);
		// Find returns null here because the Edit panel is not active in the view mode.
		Assert.Null(GameObject.Find("Windows/LandscapingWindow/Edit"));
		Assert.Equal(GridController.m_GridWidth * GridController.m_GridHeight, Cells(GridType.None).Count);
		List<LandscapingHorse> l_Horses = LandscapingManager.Instance.m_HorseList;
		Assert.Equal(new[] { HorseType.Jumper, HorseType.Bella }, l_Horses.ConvertAll(h => h.m_Type).ToArray());
		Cell l_First = Grid.WorldPosToCell(l_Horses[0].transform.position);
		Cell l_Second = Grid.WorldPosToCell(l_Horses[1].transform.position);
		Assert.True(Grid.IsCellAvailable(l_First) && Grid.IsCellAvailable(l_Second));
		// Quadrant index, split at 8: x adds 0 or 1, y adds 0 or 2. Cell 3,10 gives 2 and cell
		// 12,5 gives 1. The two horses must start in different quadrants.
		Assert.NotEqual((l_First.x < 8 ? 0 : 1) + (l_First.y < 8 ? 0 : 2), (l_Second.x < 8 ? 0 : 1) + (l_Second.y < 8 ? 0 : 2));
		Assert.NotNull(PaulaSpawner.m_Paula);
	}

	[Fact]
	public void ModeButtonsSwitchTheModeAndEverythingFollows()
	{
		Open();
		Transform l_Camera = Camera.main.transform;
		Vector3 l_Start = l_Camera.position;
		// In the view mode a drag on the ground moves the camera and draws nothing.
		Finger(7, 7, 5, 7);
		Assert.NotEqual(l_Start.x, l_Camera.position.x, 1);
		Assert.Empty(Cells(GridType.Track));

		Click("Modes/Track");
		Assert.NotNull(GameObject.Find("Windows/LandscapingWindow/Draw"));
		Assert.Null(GameObject.Find("Windows/LandscapingWindow/Modes"));
		Vector3 l_Panned = l_Camera.position;
		// The same kind of drag in track mode draws cells 7..9 on row 7 and leaves the camera
		// where it was.
		Finger(7, 7, 9, 7);
		Assert.Equal(l_Panned.x, l_Camera.position.x, 1);
		Assert.Equal(new List<string> { "7,7", "8,7", "9,7" }, Cells(GridType.Track));
		Click("Edit/Done");

		Click("Modes/Decorations");
		Assert.Equal(6, GameObject.Find("Windows/LandscapingWindow/List/Scroll/Content").transform.childCount);
		Assert.Equal(Color.green, Overlay(8, 7));
		Assert.Equal(Color.black, Overlay(8, 8));
		DragFromList("Bush", 3, 3);
		Click("Edit/Done");
		Assert.Equal(Color.black, Overlay(8, 7));

		// In the view mode, and then in obstacle mode, the bush stays on 3,3. Only the decorations
		// mode moves it to 3,5.
		DragItem(3, 3, 3, 5);
		Assert.Equal(GridType.Decor, Type(3, 3));
		Click("Modes/Obstacles");
		DragItem(3, 3, 3, 5);
		Assert.Equal(GridType.Decor, Type(3, 3));
		Click("Edit/Done");
		Click("Modes/Decorations");
		DragItem(3, 3, 3, 5);
		Assert.Equal(GridType.None, Type(3, 3));
		Assert.Equal(GridType.Decor, Type(3, 5));
	}

	[Fact]
	public void FingerDrawsAndErasesTheTrackAndTheHorsesPathsFollow()
	{
		Open();
		DrawLoop();
		Assert.Equal(LoopCells(), Cells(GridType.Track));
		Assert.Equal(1, Grid.NumberOfPaths());
		Assert.Equal(23, Grid.GetPath(new Cell(7, 9)).m_Count);
		Click("Modes/Obstacles");
		DragFromList("Jump_Log", 7, 4);
		DragFromList("Jump_Fence", 7, 9);
		Assert.Equal("1", Count("Jump_Fence"));
		Click("Edit/Done");

		Click("Modes/Track");
		Click("Draw/Erase");
		// Erasing 8,4 also takes away the log on its neighbour 7,4. The fence on 7,9 stays and
		// still runs along x.
		Finger(8, 4);
		Assert.Equal(GridType.None, Type(8, 4));
		Assert.Equal(21, Cells(GridType.Track).Count);
		Assert.False(Grid.HasObstacle(new Cell(7, 4)));
		Assert.Null(ObjectAt<ObstacleObject>(7, 4));
		Assert.True(Grid.HasObstacle(new Cell(7, 9)));
		Assert.True(Mathf.Abs(ObjectAt<ObstacleObject>(7, 9).transform.forward.x) > 0.99f);
		Click("Draw/Draw");
		Finger(9, 3, 9, 1);
		Click("Edit/Done");
		Assert.Equal(1, Grid.NumberOfPaths());
		Assert.Equal(24, Grid.GetPath(new Cell(7, 9)).m_Count);
		Click("Modes/Obstacles");
		// The erased log went back to the list: 3 again, after 2 while it was placed.
		Assert.Equal("3", Count("Jump_Log"));
	}

	[Fact]
	public void DecorationDraggedFromTheListTakesItsCellsAndGivesExperienceOnce()
	{
		Open();
		float l_Perc = -1f;
		GameplayManager.Instance.RegisterLandscapingCallback((l, p) => l_Perc = p);
		Click("Modes/Decorations");
		Assert.Equal("3", Count("Bush"));
		DragFromList("Bush", 12, 12);
		DragFromList("Bush", 13, 1);
		Assert.Equal("1", Count("Bush"));
		// The bar reads 25 experience against level 2's threshold after the two bushes.
		Assert.Equal(25f / GameplayManager.Instance.GetThresholdForLevel(2), l_Perc, 3);

		Transform l_Flower = GameObject.Find("Flowers").transform.Find("Flower 3,4");
		Assert.True(l_Flower.gameObject.activeSelf);
		DragFromList("AppleTree", 3.5f, 4.5f);
		Assert.Equal("0", Count("AppleTree"));
		Assert.Equal(new List<string> { "3,4", "3,5", "4,4", "4,5", "12,12", "13,1" }, Cells(GridType.Decor));
		// A two-by-two item is centred on the corner between its cells: cell 3,4's position plus
		// half a tile in x and z.
		Assert.Equal(Grid.CellToWorldPos(new Cell(3, 4)) + new Vector3(1f, 0f, 1f) * GridController.m_TileSize / 2f, GameObject.Find("AppleTree(Clone)").transform.position);
		Assert.False(l_Flower.gameObject.activeSelf);
		Assert.Equal(2, GameplayManager.Instance.GetCurrentLevelLandscaping());
	}

	[Fact]
	public void ObstacleDraggedOntoTheTrackTurnsAlongIt()
	{
		Open();
		DrawLoop();
		Click("Modes/Obstacles");
		DragFromList("Jump_Log", 7, 4);
		Assert.True(Grid.HasObstacle(new Cell(7, 4)));
		Assert.True(Mathf.Abs(ObjectAt<ObstacleObject>(7, 4).transform.forward.x) > 0.99f);
		// The log on the loop's bottom edge runs along x, and the fence on its left side at 4,7
		// runs along z.
		Assert.Equal("2", Count("Jump_Log"));
		DragFromList("Jump_Fence", 4, 7);
		Assert.True(Mathf.Abs(ObjectAt<ObstacleObject>(4, 7).transform.forward.z) > 0.99f);

		// Neither drop is taken: 6,4 sits beside the log and 7,7 is off the track. The count stays
		// 2 and only two obstacles exist.
		DragFromList("Jump_Log", 6, 4);
		DragFromList("Jump_Log", 7, 7);
		Assert.Equal("2", Count("Jump_Log"));
		Assert.False(Grid.HasObstacle(new Cell(6, 4)));
		Assert.Equal(2, Object.FindObjectsOfType<ObstacleObject>().Length);
	}

	[Fact]
	public void ObstacleMayGoOnlyOnATrackCellWithNeighboursOnOnePathAndNoObstacleAround()
	{
		Open();
		DrawLoop();
		Click("Modes/Track");
		Finger(13, 2, 13, 6);
		Finger(1, 12, 2, 12, 2, 13);
		// Added here are a straight line along x = 13, an L-shaped stroke 1,12 → 2,12 → 2,13, and
		// a spur from 7,10 that meets the loop at 7,9.
		Finger(7, 10, 7, 12);
		Click("Edit/Done");
		Click("Modes/Obstacles");
		DragFromList("Jump_Log", 7, 4);

		Assert.True(ObstacleObject.CanPlaceRotation(5, 9));
		Assert.True(ObstacleObject.CanPlaceRotation(4, 4));
		Assert.True(ObstacleObject.CanPlaceRotation(13, 4));
		Assert.True(ObstacleObject.CanPlaceRotation(7, 4));
		Assert.False(ObstacleObject.CanPlaceRotation(1, 1));
		// The refused cells are the line ends 13,2 and 2,13, the junction 7,9, the cell 8,4 beside
		// the log, and 1,1, which is off the track.
		Assert.False(ObstacleObject.CanPlaceRotation(13, 2));
		Assert.False(ObstacleObject.CanPlaceRotation(2, 13));
		Assert.False(ObstacleObject.CanPlaceRotation(7, 9));
		Assert.False(ObstacleObject.CanPlaceRotation(8, 4));
		Assert.Equal(Color.green, Overlay(8, 4));
		Assert.Equal(Color.black, Overlay(5, 9));
	}

	[Fact]
	public void PlacedItemMovesGoesBackWhereItCannotGoAndReturnsToTheListOnTheDeleteButton()
	{
		Open();
		Click("Modes/Decorations");
		DragFromList("Bush", 4, 5);
		DragFromList("Bush", 6, 5);
		DragItem(4, 5, 4, 8);
		Assert.Equal(GridType.None, Type(4, 5));
		Assert.Equal(GridType.Decor, Type(4, 8));

		// Moving onto the occupied cell 6,5 fails, so the bush snaps back to the exact world
		// position of 4,8.
		DragItem(4, 8, 6, 5);
		Assert.Equal(GridType.Decor, Type(4, 8));
		Assert.Equal(Grid.CellToWorldPos(new Cell(4, 8)), ObjectAt<DecorObject>(4, 8).transform.position);

		DragItem(6, 5, 7, 2, "List/Delete");
		Assert.Equal(GridType.None, Type(6, 5));
		Assert.Equal("2", Count("Bush"));
		// Dropping from the list onto the occupied 4,8 is refused: the count stays 2 and one
		// decoration remains.
		DragFromList("Bush", 4, 8);
		Assert.Equal("2", Count("Bush"));
		Assert.Single(Object.FindObjectsOfType<DecorObject>());
	}

	[Fact]
	public void OverlayShowsWhereTheMovingItemCanGoAndClearsInTheViewMode()
	{
		Open();
		Click("Modes/Track");
		Finger(2, 2, 5, 2);
		Click("Edit/Done");
		Click("Modes/Decorations");
		Assert.Equal(Color.green, Overlay(3, 2));

		Press("List/Scroll/Content/Bush/BG", OnScreen(8, 8));
		MoveTo(OnScreen(8, 8), 10);
		// While an item is carried, its cells show blue; over the track cell 3,2 they show red,
		// and the old spot turns black again.
		Assert.Equal(Color.blue, Overlay(8, 8));
		// The moving item's cells are drawn a pixel wider, but not past the mask's edge into the row before.
		MoveTo(OnScreen(5, 0), 6);
		Assert.Equal(Color.blue, Overlay(5, 0));
		Assert.Equal(Color.black, LandscapingGrid.Instance.m_MaskTexture.GetPixel(67, 20));
		MoveTo(OnScreen(3, 2), 6);
		Assert.Equal(Color.red, Overlay(3, 2));
		Assert.Equal(Color.black, Overlay(8, 8));
		Release(null);
		// The release on red leaves nothing placed: 3,2 returns to green and the bush count stays
		// 3.
		Assert.Equal(Color.green, Overlay(3, 2));
		Assert.Equal("3", Count("Bush"));

		Click("Edit/Done");
		Assert.Equal(Color.black, Overlay(3, 2));
	}

	// Off the grid the edit modes' raycasts hit nothing: the stroke, the item and the camera keep their last point.
	[Fact]
	public void FingerGoingOffTheGridWhereNothingIsHitBreaksNoStrokeDragOrPan()
	{
		Open();
		List<string> l_Log = new List<string>();
		// Every log message is kept so the test can check that no exception was logged while the
		// pointer was off the grid.
		Application.logMessageReceived += (i_Message, i_Stack, i_Type) => l_Log.Add(i_Message);
		Click("Modes/Track");
		// The stroke runs off the grid to x = −4 and ends over the joystick. Only cells 0..2 of
		// row 7 become track.
		DragItem(2, 7, -4, 7, "Joystick");
		Assert.Equal(new List<string> { "0,7", "1,7", "2,7" }, Cells(GridType.Track));
		Click("Edit/Done");

		Click("Modes/Obstacles");
		Press("List/Scroll/Content/Jump_Log/BG", OnScreen(7, 12));
		MoveTo(OnScreen(7, 12), 10);
		MoveTo(OnScreen(-4, 12), 6);
		Release(null);
		// The log released off the grid goes back to the list, so the count stays 3.
		Assert.Equal("3", Count("Jump_Log"));
		Finger(8, 7.5f, -8, 7.5f);
		Assert.True(Camera.main.transform.position.x > 10f);
		Assert.DoesNotContain(l_Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void TutorialsShowInTheirOrderAndEditObjectsCompletesOnTheFirstPlacement()
	{
		Open(false);
		Assert.Equal("Your estate", GameObject.Find("Windows/TutorialPopup/Scroll/Viewport/Content/PanelHelp(Clone)/Title").GetComponent<Text>().text);
		Assert.False(TutorialManager.Instance.IsTutorialComplete(TutorialId.MOVE_CAMERA));
		EventSystem.Click(GameObject.Find("Windows/TutorialPopup/Close"));
		Frames(2);
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.MOVE_CAMERA));

		Click("Modes/Decorations");
		Wait(0.5f);
		Assert.NotNull(GameObject.Find("Windows/TutorialPopup"));
		Assert.False(TutorialManager.Instance.IsTutorialComplete(TutorialId.EDIT_OBJECTS));
		DragFromList("Bush", 6, 6);
		Assert.True(TutorialManager.Instance.IsTutorialComplete(TutorialId.EDIT_OBJECTS));
	}

	[Fact]
	public void RevertAfterSeveralEditsPutsTheLayoutAndTheInventoryBack()
	{
		Open();
		DrawLoop();
		Click("Modes/Obstacles");
		DragFromList("Jump_Log", 7, 4);
		Click("Edit/Done");
		Click("Modes/Decorations");
		DragFromList("Bush", 1, 1);
		Click("Edit/Done");

		Click("Modes/Decorations");
		// Within one edit, a new apple tree, a moved bush, and a bush placed and then deleted are
		// all undone by the revert.
		DragFromList("AppleTree", 12.5f, 12.5f);
		DragItem(1, 1, 2, 2);
		DragFromList("Bush", 14, 14);
		DragItem(14, 14, 14, 12, "List/Delete");
		Click("Edit/Revert");
		Assert.Equal(new List<string> { "1,1" }, Cells(GridType.Decor));
		Assert.Equal("2", Count("Bush"));
		Assert.Equal("1", Count("AppleTree"));
		Assert.Single(Object.FindObjectsOfType<DecorObject>());
		Click("Edit/Done");

		Click("Modes/Track");
		Click("Draw/Erase");
		Finger(8, 4, 9, 4);
		Click("Draw/Draw");
		Finger(10, 3, 13, 3);
		Transform l_Flower = GameObject.Find("Flowers").transform.Find("Flower 10,3");
		// Drawing over 10,3 hides that cell's flower; the revert shows it again.
		Assert.False(l_Flower.gameObject.activeSelf);
		Assert.False(Grid.HasObstacle(new Cell(7, 4)));
		Click("Edit/Revert");
		Assert.True(l_Flower.gameObject.activeSelf);
		Assert.Equal(LoopCells(), Cells(GridType.Track));
		Assert.True(Grid.HasObstacle(new Cell(7, 4)));
		Assert.True(Mathf.Abs(ObjectAt<ObstacleObject>(7, 4).transform.forward.x) > 0.99f);
		Click("Edit/Done");
		Click("Modes/Obstacles");
		Assert.Equal("2", Count("Jump_Log"));
	}

	[Fact]
	public void SavedLayoutComesBackExactlyWithItsPathsOnTheNextStart()
	{
		Open();
		DrawLoop();
		Click("Modes/Obstacles");
		DragFromList("Jump_Log", 7, 9);
		Click("Edit/Done");
		Click("Modes/Decorations");
		DragFromList("AppleTree", 2.5f, 3.5f);
		Click("Edit/Done");

		// Restart keeps m_DataFolder, so the next Open reads the save written above.
		Restart();
		Open();
		Assert.Equal(LoopCells(), Cells(GridType.Track));
		Assert.Equal(new List<string> { "2,3", "2,4", "3,3", "3,4" }, Cells(GridType.Decor));
		Assert.True(Grid.HasObstacle(new Cell(7, 9)));
		Assert.True(Mathf.Abs(ObjectAt<ObstacleObject>(7, 9).transform.forward.x) > 0.99f);
		Assert.False(GameObject.Find("Flowers").transform.Find("Flower 3,4").gameObject.activeSelf);
		Assert.Equal(23, Grid.GetPath(new Cell(4, 6)).m_Count);
		Click("Modes/Decorations");
		Assert.Equal("0", Count("AppleTree"));
		Click("Edit/Done");

		// A save of an older game, whose table of the decorations' first experience has no bush: a bush goes down all the same.
		Restart();
		string l_Path = System.IO.Path.Combine(m_DataFolder, "SaveGame.dat");
		string l_Save = System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(l_Path));
		int l_Bush = l_Save.IndexOf("\u0004Bush", l_Save.IndexOf("LandscapingManager"));
		// Latin1 maps each byte to one character and back. The five matched characters are swapped
		// for five others, so the file's length and every other byte stay the same. The search
		// starts after "LandscapingManager" so that the first match after that marker is the one
		// changed.
		System.IO.File.WriteAllBytes(l_Path, System.Text.Encoding.Latin1.GetBytes(l_Save.Remove(l_Bush, 5).Insert(l_Bush, "\u0004Busk")));
		Open();
		Click("Modes/Decorations");
		DragFromList("Bush", 12, 12);
		Assert.Equal(GridType.Decor, Type(12, 12));
		// The bush is placed and the list drops from 3 to 2, as with a fresh save.
		Assert.Equal("2", Count("Bush"));
	}
}
