// The Landscaping scene's root objects, as the scene file would hold them.
// The camera looks straight down on the 16x16 grid (cells of 3.585 m centred on the origin) with an orthographic size
// that makes a cell 60 px on the 1920x1080 screen: cell (x, y) has its centre at screen (510 + 60x, 90 + 60y).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DaltaZo;
using UnityEngine;
using UnityEngine.EventSystems;
using ZenviTro;

public static partial class Scenes
{
	/// <summary>
	/// Half the 1080 px screen height divided by 60 px per 3.585 m cell: 540 × 3.585 / 60 ≈ 32.27
	/// m, the orthographic half-height at which one cell spans 60 px.
	/// </summary>
	private const float c_LandscapingZoom = 540f / (60f / 3.585f);

	/// <summary>
	/// Flat pairs of cell coordinates, x then y, read two entries at a time: twenty entries make
	/// ten flowers.
	/// </summary>
	private static readonly int[] s_FlowerCells = { 3, 4, 5, 10, 7, 7, 10, 3, 12, 12, 2, 13, 14, 6, 8, 14, 11, 9, 4, 1 };

	/// <summary>
	/// The objects whose fields must be set first are built inactive and switched on together at
	/// the end, so their components only wake once every inspector field is filled.
	/// </summary>
	private static void BuildLandscaping()
	{
		GameObject Inactive(string i_Name)
		{
			GameObject l_Object = new GameObject(i_Name);
			l_Object.SetActive(false);
			return l_Object;
		}
		ResourcesAsset Fx(string i_Name)
		{
			return new ResourcesAsset { m_Path = "FX/" + i_Name };
		}

		// AddGameplay returns at once when a GameplayManager exists, so loading this scene again
		// keeps the one made before.
		AddGameplay();
		AddAudio("Landscaping");
		new GameObject("EventSystem").AddComponent<EventSystem>();
		// Bit mask of the Ground layer, shared by the manager's raycast mask and the camera's
		// masks.
		int l_Ground = LayerMask.GetMask("Ground");

		GameObject l_ManagerObject = Inactive("LandscapingManager");
		LandscapingManager l_Manager = l_ManagerObject.AddComponent<LandscapingManager>();
		l_Manager.m_BaseSpline = Resources.Load<GameObject>("Landscaping/TrackSpline");
		l_Manager.m_LayerMaskRaycast = l_Ground;
		l_Manager.m_FXDrop = Fx("Drop");
		l_Manager.m_FXDragStart = Fx("DragStart");
		l_Manager.m_FXDrawing = Fx("Drawing");
		l_Manager.m_FXErasing = Fx("Erasing");
		l_Manager.m_FXObstacleJump = Fx("ObstacleJump");
		l_Manager.m_FXRaceStart = Fx("RaceStart");
		l_Manager.m_FXPaulaOnHorse = Fx("PaulaOnHorse");

		// The grid's width in world units. The ground collider uses it for both sides, so the grid
		// is treated as square.
		float l_Size = GridController.m_TileSize * GridController.m_GridWidth;
		GameObject l_GroundObject = Inactive("Ground");
		l_GroundObject.layer = LayerMask.NameToLayer("Ground");
		BoxCollider l_Collider = l_GroundObject.AddComponent<BoxCollider>();
		l_Collider.size = new Vector3(l_Size, 1f, l_Size);
		// Centring the 1 m thick box at -0.5 puts its top face at y = 0, the height of the flowers
		// and spawn points.
		l_Collider.center = new Vector3(0f, -0.5f, 0f);
		// The ground's finger input is shared: GridController reads it as m_TrackInput and the
		// camera rig as m_Input.
		FingerInput l_GroundInput = l_GroundObject.AddComponent<FingerInput>();
		l_GroundInput.m_IsMultiTouch = true;
		l_GroundObject.AddComponent<GridController>().m_TrackInput = l_GroundInput;
		// The floor around the grid, where Paula stands: the camera pans on it too (not in the track mode).
		GameObject l_Extension = new GameObject("FloorExtension");
		l_Extension.transform.SetParent(l_GroundObject.transform);
		BoxCollider l_ExtensionCollider = l_Extension.AddComponent<BoxCollider>();
		l_ExtensionCollider.size = new Vector3(l_Size * 4f, 1f, l_Size * 4f);
		// The extension is four times as wide and its top sits 1 cm lower, at -0.01, so a ray from
		// above over the grid meets the grid's collider first.
		l_ExtensionCollider.center = new Vector3(0f, -0.51f, 0f);
		MeshRenderer l_Floor = l_GroundObject.AddComponent<MeshRenderer>();
		l_Floor.sharedMaterial = new Material(Shader.Find("Landscaping/Floor")) { name = "Floor" };
		LandscapingGrid l_Grid = l_GroundObject.AddComponent<LandscapingGrid>();
		// A 4x4 placeholder; LandscapingMap samples the mask only when it is wider than 4 pixels.
		l_Grid.m_MaskTexture = new Texture2D(4, 4) { name = "GridMask" };
		l_Grid.m_Floor = l_Floor;
		l_Grid.m_FloorExtensions = new MeshFilter[0];
		l_Grid.m_VertexColor = new Gradient();

		GameObject l_CameraObject = Inactive("Main Camera");
		l_CameraObject.tag = "MainCamera";
		l_CameraObject.transform.position = new Vector3(0f, 50f, 0f);
		// Pitching 90° about x points the camera straight down from 50 m above the origin.
		l_CameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Camera l_Camera = l_CameraObject.AddComponent<Camera>();
		l_Camera.orthographic = true;
		// Every layer except UI.
		l_Camera.cullingMask = ~(1 << LayerMask.NameToLayer("UI"));
		l_CameraObject.AddComponent<PhysicsRaycaster>();
		LandscapingCamera l_Rig = l_CameraObject.AddComponent<LandscapingCamera>();
		l_Rig.m_CameraType = LandscapingCamera.CameraType.Ortographic;
		l_Rig.m_InitialZoom = c_LandscapingZoom;
		l_Rig.m_ZoomMin = 10f;
		l_Rig.m_ZoomMax = 40f;
		l_Rig.m_Zoom = 15f;
		l_Rig.m_ZoomSpeed = 0.05f;
		l_Rig.m_ImpulseMultiplier = 1f;
		l_Rig.m_Cameras = new List<Camera> { l_Camera };
		l_Rig.m_Input = l_GroundInput;
		l_Rig.m_DefaultRaycastMask = l_Ground;
		l_Rig.m_MaskRaycast = l_Ground;
		l_Rig.m_DummyRaycastY = new GameObject("CameraDummyY");
		int l_Decorations = LayerMask.GetMask("Default");
		// Four raycast masks in a fixed order; each includes Ground, and they add decorations,
		// horses or obstacles.
		l_Rig.m_Modes = new LayerMask[]
		{
			l_Ground | l_Decorations | LayerMask.GetMask("Horse"),
			l_Ground,
			l_Ground | l_Decorations,
			l_Ground | LayerMask.GetMask("Obstacle"),
		};

		GameObject l_Flowers = new GameObject("Flowers");
		for (int i = 0; i < s_FlowerCells.Length; i += 2)
		{
			GameObject l_Flower = new GameObject("Flower " + s_FlowerCells[i] + "," + s_FlowerCells[i + 1]);
			l_Flower.transform.SetParent(l_Flowers.transform);
			// Subtracting 7.5 centres the 16 cells on the origin: cell (3, 4) lands at x = -4.5
			// tiles, z = -3.5 tiles, and cell 0 at -7.5 tiles.
			l_Flower.transform.position = new Vector3((s_FlowerCells[i] - 7.5f) * GridController.m_TileSize, 0f, (s_FlowerCells[i + 1] - 7.5f) * GridController.m_TileSize);
			l_Flower.AddComponent<FlowerObject>();
		}

		GameObject l_PaulaObject = Inactive("PaulaSpawner");
		PaulaSpawner l_Paula = l_PaulaObject.AddComponent<PaulaSpawner>();
		l_Paula.m_PaulaPrefab = Resources.Load<GameObject>("Landscaping/Paula");
		// With 3.585 m cells the grid reaches 28.68 m from the origin, so an x or z of -31 lies on
		// the floor extension, off the grid.
		foreach (Vector3 l_Point in new[] { new Vector3(-31f, 0f, -10f), new Vector3(-10f, 0f, -31f) })
		{
			GameObject l_Spawn = new GameObject("SpawnPoint");
			l_Spawn.transform.SetParent(l_PaulaObject.transform);
			l_Spawn.transform.position = l_Point;
			l_Paula.m_SpawnPoints.Add(l_Spawn.transform);
		}

		// The objects are activated in this order: manager, camera, ground, then Paula's spawner.
		l_ManagerObject.SetActive(true);
		l_CameraObject.SetActive(true);
		l_GroundObject.SetActive(true);
		l_PaulaObject.SetActive(true);

		// From the nurture mode the LoadingWindow opens the HUD once the scene is loaded.
		if (Object.FindObjectOfType<LandscapingWindow>() == null
			&& (Object.FindObjectOfType<LoadingWindow>() == null || LoadingWindow.m_NextWindow != WindowID.ID.LandscapingWindow))
		{
			// Reached only when no LandscapingWindow is open and no LoadingWindow is about to open
			// one.
			WindowManager.Instance.AddWindow(WindowID.ID.LandscapingWindow);
		}
	}

	// The `tree` state of the living part: the animation of a horse or Paula, where it is (cell and screen point), the camera's
	// centre and zoom, where a bubble is on the screen.
	public static string LandscapingState(Component i_Component)
	{
		// Without a camera rig the Animator case's guard fails and an Animator falls through to
		// the default null.
		Camera l_Camera = LandscapingCamera.Exists() ? LandscapingCamera.Instance.MainCam : null;
		switch (i_Component)
		{
			// Only Paula's animator or one on a LandscapingHorse is described; any other Animator
			// returns null.
			case Animator l_Animator when l_Camera != null && (l_Animator == PaulaSpawner.m_Paula || l_Animator.GetComponent<LandscapingHorse>() != null):
				string l_State = "";
				// Every state is tested against layer 0's current state and the last match is
				// kept; if none matches, the name stays empty.
				foreach (AnimatorStateDescription l_Description in l_Animator.runtimeAnimatorController.states)
				{
					l_State = l_Animator.GetCurrentAnimatorStateInfo(0).IsName(l_Description.name) ? l_Description.name : l_State;
				}
				Cell l_Cell = GridController.Instance.WorldPosToCell(l_Animator.transform.position);
				return l_State + " at cell (" + l_Cell.x + ", " + l_Cell.y + ") " + ScreenAt(l_Camera, l_Animator.transform.position);
			case LandscapingCamera l_Rig:
				// Invariant culture with at most one decimal: a rig at x 0, z 12.34 with size
				// 32.265 gives "centre (0, 12.3) zoom 32.3".
				return string.Format(CultureInfo.InvariantCulture, "centre ({0:0.#}, {1:0.#}) zoom {2:0.#}", l_Rig.transform.position.x, l_Rig.transform.position.z, l_Rig.MainCam.orthographicSize);
			case HUDNotification l_Bubble:
				// Bubbles are UI, so they are projected through the UI camera rather than the main
				// one.
				return ScreenAt(WindowManager.Instance.UICamera, l_Bubble.transform.position);
			default:
				return null;
		}
	}

	private static string ScreenAt(Camera i_Camera, Vector3 i_Position)
	{
		// Positions are rounded to whole pixels.
		Vector3 l_Screen = i_Camera.WorldToScreenPoint(i_Position);
		return "screen (" + Mathf.RoundToInt(l_Screen.x) + ", " + Mathf.RoundToInt(l_Screen.y) + ")";
	}

	// The `tree` state of the grid: its counts, then its rows from y = 15 (top of the screen) to y = 0: '.' free, '#' track,
	// 'O' obstacle, 'D' decoration; beside them the overlay as LandscapingGrid wrote its mask: 'x' blocked, '+' able, '!' not.
	public static string LandscapingMap(GridController i_Grid)
	{
		// Null until the grid has built its nodes, so the tree shows nothing for it.
		if (i_Grid.m_AllNodes == null)
		{
			return null;
		}
		Texture2D l_Mask = i_Grid.GetComponent<LandscapingGrid>().m_MaskTexture;
		StringBuilder l_Map = new StringBuilder();
		int l_Track = 0;
		int l_Decor = 0;
		int l_Obstacles = 0;
		// Rows are printed from the top index down, so the first printed line is y = 15.
		for (int y = GridController.m_GridHeight - 1; y >= 0; --y)
		{
			// Each overlay row sits two spaces to the right of its map row on the same line.
			StringBuilder l_Overlay = new StringBuilder("  ");
			l_Map.Append("\n    ");
			for (int x = 0; x < GridController.m_GridWidth; ++x)
			{
				GridCell l_Cell = i_Grid.m_AllNodes[x, y];
				l_Track += l_Cell.m_Type == GridType.Track ? 1 : 0;
				l_Decor += l_Cell.m_Type == GridType.Decor ? 1 : 0;
				l_Obstacles += l_Cell.m_HasObstacle ? 1 : 0;
				// An obstacle hides the cell's type: an obstacle on track prints 'O', not '#'.
				l_Map.Append(l_Cell.m_HasObstacle ? 'O' : l_Cell.m_Type == GridType.Track ? '#' : l_Cell.m_Type == GridType.Decor ? 'D' : '.');
				// The mask holds 4 pixels per cell, indexed with x and y swapped, and the centre
				// pixel of each block is sampled. Cell (1, 3) reads pixel (14, 6). The 4x4
				// placeholder reads as black.
				Color l_Colour = l_Mask.width > 4 ? l_Mask.GetPixel(4 * y + 2, 4 * x + 2) : Color.black;
				// Blue is checked first, then red, then green; a pixel with none above 0.5 prints
				// '.'.
				l_Overlay.Append(l_Colour.b > 0.5f ? '+' : l_Colour.r > 0.5f ? '!' : l_Colour.g > 0.5f ? 'x' : '.');
			}
			l_Map.Append(l_Overlay);
		}
		// Each map row starts with a newline, so the summary counts form the first line.
		return "track " + l_Track + " cells in " + i_Grid.NumberOfPaths() + " paths, " + l_Obstacles + " obstacles, decor " + l_Decor
			+ " cells; rows y=15..0, overlay" + l_Map;
	}
}
