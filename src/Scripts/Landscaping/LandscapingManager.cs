/*
 * Runs the landscaping scene. It keeps, for each placed decoration and obstacle, the data ID saved
 * to disk and the live scene component, both keyed by the item's origin cell, and it mirrors their
 * footprints into the GridController singleton. Start registers load, save and reset callbacks
 * with SaveGameManager. Loading reads track cells, decorations, obstacles and experience flags in
 * that order, then rebuilds the scene objects and spawns horses. Entering an editing state from
 * None takes a snapshot of the two ID maps and the grid, which RevertCurrentState restores. Other
 * code listens through the public Action fields.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DravatroSerialization;
using UnityEngine.EventSystems;
using RenneVan;
using ZenviTro;

public class LandscapingManager : Singleton<LandscapingManager>
{
	/// <summary>
	/// Prefix for Resources.Load; ResetData combines it with "DecorationData".
	/// </summary>
	private const string m_ResourcesPath = "Data/";

	[Header("Track Prefabs")]
	public GameObject m_BaseSpline = null;
	public LayerMask m_LayerMaskRaycast;
	/// <summary>
	/// Backing field for RunningTrack; write through the property so that m_OnStartRace fires.
	/// </summary>
	private bool m_RunningTrack = false;
	/// <summary>
	/// Set to true in Start only when the MOVE_CAMERA tutorial is complete and RACE_READY is not.
	/// </summary>
	public bool m_SpawnWishOnRendererVisible = false;

	public ResourcesAsset m_FXDrop;
	public ResourcesAsset m_FXDragStart;
	public ResourcesAsset m_FXDrawing;
	public ResourcesAsset m_FXErasing;
	public ResourcesAsset m_FXObstacleJump;
	public ResourcesAsset m_FXRaceStart;
	public ResourcesAsset m_FXPaulaOnHorse;

	/// <summary>
	/// Index into m_HorseList that TapPaula cycles through, wrapping back to 0 at the list count.
	/// </summary>
	public int m_CurrentHorseFocus = 0;

	private DrawState m_DrawState = DrawState.Drawing;
	private InteractionState m_InteractionState = InteractionState.TrackCreator;

	public List<LandscapingHorse> m_HorseList = new List<LandscapingHorse>();

	/// <summary>
	/// Maps a placed item's origin cell (its lowest x and lowest y, since footprints extend toward
	/// higher x and y) to its data ID; SaveGame writes this map and m_ObstacleList.
	/// </summary>
	private Dictionary<Cell, string> m_DecorList = new Dictionary<Cell, string>();
	private Dictionary<Cell, string> m_ObstacleList = new Dictionary<Cell, string>();

	public Action<InteractionState, DrawState> m_OnStateChanged = null;
	public Action m_OnDestroyed = null;
	public Action<bool> m_OnStartRace = null;
	public Action<List<Cell>, bool> m_OnTrackOrDecorationPlaced = null;
	public Action<int> m_OnObjectModification = null;
	public Action<int> m_OnTrackCountChange = null;

	[Header("Horse Gameplay")]
	public float m_WishBubbleTimerMinimumValueInSeconds = 15.0f;
	public float m_WishBubbleTimerMaximumValueInSeconds = 60.0f;
	public int m_BaseEXPCompletingTrack = 10;
	public int m_AddedExpOnTrackWish = 100;

	[Header("Decor Gameplay")]
	public float m_FoodTimerMinimumValueInSeconds = 15.0f;
	public float m_FoodTimerMaximumValueInSeconds = 60.0f;

	/// <summary>
	/// Records, per decoration ID, whether experience has been granted; only the first placement of
	/// each ID rewards the player.
	/// </summary>
	private Dictionary<string, bool> m_DecorExpGiven = new Dictionary<string, bool>();

	// Revert
	private Dictionary<Cell, string> m_DecorList_Revert = new Dictionary<Cell, string>();
	private Dictionary<Cell, string> m_ObstacleList_Revert = new Dictionary<Cell, string>();

	/// <summary>
	/// Live components, keyed by the same origin cells as the ID maps.
	/// </summary>
	private Dictionary<Cell, DecorObject> m_Decorations = new Dictionary<Cell, DecorObject>();
	private Dictionary<Cell, ObstacleObject> m_Obstacles = new Dictionary<Cell, ObstacleObject>();

    /// <summary>
    /// The setter invokes m_OnStartRace on every assignment, including one with an unchanged value.
    /// </summary>
    public bool RunningTrack
	{
		get { return m_RunningTrack; }
		set
		{
			m_RunningTrack = value;

			if (m_OnStartRace != null)
				m_OnStartRace(m_RunningTrack);
		}
	}

	void Start ()
	{
		// Registered under the class name; OnDestroy unregisters with that same key.
		Singleton<SaveGameManager>.Instance.Register(GetType().Name, LoadGame, SaveGame, ResetData);

		StartCoroutine(PlayAmbiance());
		Singleton<AudioManager>.Instance.Play(AudioID_Global.music_landscaping);

		LevelUpPopup popup = (LevelUpPopup)Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.LevelUpPopup);
		if (popup != null)
		{
			popup.Close(false);
		}

		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.RACE_READY)
			&& Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialId.MOVE_CAMERA))
		{
			m_SpawnWishOnRendererVisible = true;
		}
	}

	public void Update()
    {
        // Calls PlayerPrefs.Save and logs on every frame while K is held, not only once per key
        // press.
        if (Input.GetKey(KeyCode.K))
        {
            PlayerPrefs.Save();
            Debug.LogError("PLAYPREFS SAVE");
        }
    }

    public IEnumerator PlayAmbiance()
    {
        // Waits one frame before the ambiance sound starts.
        yield return null;
        Singleton<AudioManager>.Instance.Play(AudioID_Global.amb_landscaping);
    }

	public override void OnDestroy()
	{
		base.OnDestroy();

		if (Singleton<SaveGameManager>.Exists())
			Singleton<SaveGameManager>.Instance.Unregister(GetType().Name);

		if (m_OnDestroyed != null)
			m_OnDestroyed();
	}

	#region State
	public DrawState GetDrawState()
	{
		return m_DrawState;
	}

	public InteractionState GetInteractionState()
	{
		return m_InteractionState;
	}

    /// <summary>
    /// Has no unchanged-state check: each call saves all data, notifies listeners and refreshes
    /// cell feedback.
    /// </summary>
    public void SwitchDrawState(DrawState i_State)
    {
        m_DrawState = i_State;

        Singleton<SaveGameManager>.Instance.SaveAllData();

		if (m_OnStateChanged != null)
			m_OnStateChanged(m_InteractionState, m_DrawState);

        Singleton<GridController>.Instance.ChangeCellFeedback(true);
    }

    public void SwitchState(InteractionState i_State)
	{
        if (m_InteractionState != i_State)
            Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_landscaping_changemode);

        // A snapshot is taken only when entering TrackCreator, PlacingDecorations or
        // PlacingObstacles from None. For example, None to PlacingObstacles takes one, but
        // PlacingDecorations to PlacingObstacles does not, so a revert returns to the state at the
        // start of editing.
        bool savePreviousState = ((i_State == InteractionState.PlacingDecorations ||
			i_State == InteractionState.PlacingObstacles) && m_InteractionState == InteractionState.None)
			 || (i_State == InteractionState.TrackCreator && m_InteractionState == InteractionState.None);

		m_InteractionState = i_State;

		Singleton<SaveGameManager>.Instance.SaveAllData();

		if (m_OnStateChanged != null)
			m_OnStateChanged(m_InteractionState, m_DrawState);

		if (savePreviousState)
		{
			SaveCurrentState();
		}

		// Returning to None clears the grid cells and reruns the rotation check on every live
		// obstacle, dropping any obstacle whose cell no longer allows one.
		if (i_State == InteractionState.None)
		{
			Singleton<LandscapingGrid>.Instance.ClearCells(true);
			RecalculateObstacles(m_Obstacles);
		}
		else
		{
			Singleton<GridController>.Instance.ChangeCellFeedback(true);
		}
	}
	#endregion

	#region DecorationAndObstacles
	/// <summary>
	/// Compares the maps in both directions, so they are equal only with the same keys mapped to
	/// the same IDs; two empty maps count as equal.
	/// </summary>
	public bool AreDecorationsTheSame()
    {
        foreach(var item in m_DecorList_Revert)
        {
            if (!m_DecorList.ContainsKey(item.Key) || m_DecorList[item.Key] != item.Value)
                return false;
        }

        foreach(var item in m_DecorList)
        {
            if (!m_DecorList_Revert.ContainsKey(item.Key) || m_DecorList_Revert[item.Key] != item.Value)
                return false;
        }

		return true;
    }

	public bool AreObstaclesTheSame()
	{
		foreach (var item in m_ObstacleList_Revert)
		{
			if (!m_ObstacleList.ContainsKey(item.Key) || m_ObstacleList[item.Key] != item.Value)
				return false;
		}

		foreach (var item in m_ObstacleList)
		{
			if (!m_ObstacleList_Revert.ContainsKey(item.Key) || m_ObstacleList_Revert[item.Key] != item.Value)
				return false;
		}

		return true;
	}

	private void SaveCurrentState()
	{
		Singleton<GridController>.Instance.SaveCurrentState();

		// Copies the maps, so later placements do not alter the snapshot.
		m_DecorList_Revert = new Dictionary<Cell, string>(m_DecorList);
		m_ObstacleList_Revert = new Dictionary<Cell, string>(m_ObstacleList);
	}

	public void RevertCurrentState()
	{
		Singleton<GridController>.Instance.RevertCurrentState();

        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_landscaping_revertchanges);

		var windowNotification = (HUDNotificationWindow)Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.HUDNotificationWindow);

		// The decor and obstacle rebuild runs only in the three editing states; in None only the
		// grid revert and feedback refresh take place.
		switch (m_InteractionState)
		{
			case InteractionState.TrackCreator:
			case InteractionState.PlacingDecorations:
			case InteractionState.PlacingObstacles:
				{
					// Notification transforms are saved before the objects are destroyed,
					// reapplied to the recreated decorations and to the horses, and then any
					// unused ones are cleaned up.
					windowNotification.SaveTransforms();

					// Decorations
					Cell[] decorationKeys = new Cell[m_DecorList.Count];
					m_DecorList.Keys.CopyTo(decorationKeys, 0);

					for (int i = 0; i < decorationKeys.Length; ++i)
					{
						RemoveDecor(decorationKeys[i], true);
					}
					m_Decorations.Clear();
					m_DecorList = new Dictionary<Cell, string>(m_DecorList_Revert);
					// With i_AddCount true, each restored decoration lowers its item count by 1
					// through ChangeItemCount.
					RecreateDecorations(m_DecorList, true, true);

					// Obstacles
					Cell[] obstacleKeys = new Cell[m_ObstacleList.Count];
					m_ObstacleList.Keys.CopyTo(obstacleKeys, 0);

					for (int i = 0; i < obstacleKeys.Length; ++i)
					{
						RemoveObstacle(obstacleKeys[i], true);
					}

					m_Obstacles.Clear();
					m_ObstacleList = new Dictionary<Cell, string>(m_ObstacleList_Revert);
					RecreateObstacles(m_ObstacleList, true);

					foreach (LandscapingHorse horse in m_HorseList)
						windowNotification.RestoreTransform(horse.transform);

					windowNotification.CleanUnused();

					break;
				}
		}

		Singleton<GridController>.Instance.ChangeCellFeedback(true);
	}

	/// <summary>
	/// Searches by reference and returns a fresh new Cell() when the object is not registered.
	/// </summary>
	public Cell GetObstacleCell(ObstacleObject i_Object)
	{
		foreach (var item in m_Obstacles)
		{
			if (item.Value == i_Object)
				return item.Key;
		}

		return new Cell();
	}

	/// <summary>
	/// m_DecorList.Add throws if the cell already holds a decoration. The footprint marked in the
	/// grid follows the tile size: origin (3,5) with size 2x1 marks (3,5) and (4,5) as Decor.
	/// </summary>
	public void AddDecor(DecorObject i_Object, DecorationDatas.Data i_Data, Cell i_Cell)
	{
		if (!m_Decorations.ContainsKey(i_Cell))
			m_Decorations.Add(i_Cell, i_Object);

		m_DecorList.Add(i_Cell, i_Data.m_ID);

		// Experience is granted when the ID is missing or still false, and the flag is then set to
		// true.
		if (!m_DecorExpGiven.ContainsKey(i_Data.m_ID) || !m_DecorExpGiven[i_Data.m_ID])
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_xp_landscape_increase);
			Singleton<GameplayManager>.Instance.GainExperience(i_Data.m_ExpGiven);
            m_DecorExpGiven[i_Data.m_ID] = true;
		} 
		
    
        List<Cell> cells = new List<Cell>();
        for (int y = i_Cell.y; y < i_Cell.y + i_Data.m_TileSizeY; ++y)
        {
            for (int x = i_Cell.x; x < i_Cell.x + i_Data.m_TileSizeX; x++)
            {
                cells.Add(new Cell(x, y));
                Singleton<GridController>.Instance.SetCellToType(x, y, GridType.Decor);
            }
        }

        if (m_OnTrackOrDecorationPlaced != null)
            m_OnTrackOrDecorationPlaced(cells, true);

		if (m_OnObjectModification != null)
			m_OnObjectModification(1);

		Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.EDIT_OBJECTS);
	}

	/// <summary>
	/// Registers a decoration placed in the scene from its static ID and sizes. Unlike the other
	/// overload, it skips duplicate cells and does not touch m_Decorations, grant experience or
	/// fire events.
	/// </summary>
	public void AddDecor(DecorObject i_Object, Cell i_Cell)
	{
		if (!m_DecorList.ContainsKey(i_Cell))
			m_DecorList.Add(i_Cell, i_Object.m_IDStatic);

		for (int y = i_Cell.y; y < i_Cell.y + i_Object.m_SizeYIfStatic; ++y)
		{
			for (int x = i_Cell.x; x < i_Cell.x + i_Object.m_SizeXIfStatic; x++)
			{
				Singleton<GridController>.Instance.SetCellToType(x, y, GridType.Decor);
			}
		}
	}

	public void RemoveDecor(Cell i_Cell, bool i_Destroy)
	{
		if (m_DecorList.ContainsKey(i_Cell))
		{
            var data = GetDecoData(m_DecorList[i_Cell]);
            if (data != null)
            {
                List<Cell> cells = new List<Cell>();
                // Recomputes the footprint from the data's tile size, so the same cells that
                // AddDecor marked as Decor are cleared.
                for (int y = i_Cell.y; y < i_Cell.y + data.m_TileSizeY; ++y)
                {
                    for (int x = i_Cell.x; x < i_Cell.x + data.m_TileSizeX; x++)
                    {
                        cells.Add(new Cell(x, y));
                        Singleton<GridController>.Instance.SetCellToType(x, y, GridType.None);
                    }
                }

                if (m_OnTrackOrDecorationPlaced != null)
                    m_OnTrackOrDecorationPlaced(cells, false);

                m_DecorList.Remove(i_Cell);
            }
		}

		// When i_Destroy is false the scene object stays alive, but its m_Decorations entry is
		// removed either way.
		if (i_Destroy && m_Decorations.ContainsKey(i_Cell))
			m_Decorations[i_Cell].RemoveObject();

		m_Decorations.Remove(i_Cell);
	}

	/// <summary>
	/// Obstacles occupy a single cell. m_ObstacleList.Add throws on a duplicate cell, and
	/// PathsModified runs after the obstacle flag is set.
	/// </summary>
	public void AddObstacle(ObstacleObject i_Obstacle, ObstacleDatas.Data i_Data, Cell i_Cell)
	{
		if (!m_Obstacles.ContainsKey(i_Cell))
			m_Obstacles.Add(i_Cell, i_Obstacle);

		m_ObstacleList.Add(i_Cell, i_Data.m_ID);
		Singleton<GridController>.Instance.SetHasObstacle(i_Cell, true);
		Singleton<GridController>.Instance.PathsModified();

		if (m_OnObjectModification != null)
			m_OnObjectModification(1);

        Singleton<TutorialManager>.Instance.CompleteTutorial(TutorialId.EDIT_OBJECTS);
    }

	/// <summary>
	/// Clears the obstacle flag and calls PathsModified even if the cell held no obstacle.
	/// </summary>
	public void RemoveObstacle(Cell i_Cell, bool i_Destroy)
	{
		if (m_ObstacleList.ContainsKey(i_Cell))
			m_ObstacleList.Remove(i_Cell);
		
		if (i_Destroy && m_Obstacles.ContainsKey(i_Cell))
			m_Obstacles[i_Cell].RemoveObject();
		
		m_Obstacles.Remove(i_Cell);
		Singleton<GridController>.Instance.SetHasObstacle(i_Cell, false);
		Singleton<GridController>.Instance.PathsModified();
	}

	public void RecalculateObstacles(Dictionary<Cell, ObstacleObject> i_Obstacles)
	{
		// Builds a separate list first, so the overload below can remove entries from m_Obstacles
		// even when that same dictionary was passed in, as SwitchState does.
		List<GridCell> obstacleCells = new List<GridCell>();

		foreach(var item in i_Obstacles)
			obstacleCells.Add(Singleton<GridController>.Instance.GetCell(item.Key));

		RecalculateObstacles(obstacleCells);
	}

	public void RecalculateObstacles(List<GridCell> i_Cells)
	{
		// Recalculate Obstacles
		foreach (var cell in i_Cells)
		{
			if (m_Obstacles.ContainsKey(cell.pos))
			{
				// CheckCellRotation fills in Direction. On success the obstacle turns to face it;
				// otherwise the obstacle is destroyed and removed from both maps, and
				// m_HasObstacle is cleared directly on the GridCell.
				Vector3 Direction = Vector3.right;
				if (ObstacleObject.CheckCellRotation(cell, ref Direction))
				{
					m_Obstacles[cell.pos].transform.rotation = Quaternion.LookRotation(Direction);
				}
				else
				{
					cell.m_HasObstacle = false;

					m_Obstacles[cell.pos].RemoveObject();
					m_ObstacleList.Remove(cell.pos);
					m_Obstacles.Remove(cell.pos);
				}
			}
		}
	}

	#endregion

	#region Save
	/// <summary>
	/// New-game path: an empty track, spawned horses, and every decoration ID marked as not yet
	/// rewarded.
	/// </summary>
	private void ResetData()
	{
		Singleton<GridController>.Instance.RecreateTrack(null);
		StartCoroutine(SpawnHorses());

		DecorationDatas datas = Resources.Load<DecorationDatas>(m_ResourcesPath + "DecorationData");
		foreach (DecorationDatas.Data data in datas.m_Items)
			m_DecorExpGiven.Add(data.m_ID, false);
	}

	private void SaveGame(BinaryWriter ao_OutputStream)
	{
		// The write order must match the read order in LoadGame: cells, decorations, obstacles,
		// then experience flags.
		DravatroSerialization.DravatroSerializer<bool[]>.Write(ao_OutputStream, Singleton<GridController>.Instance.GetSerializedCells(), false);
		DravatroSerialization.DravatroSerializer<Dictionary<Cell, string>, Cell, string>.Write(ao_OutputStream, m_DecorList);
		DravatroSerialization.DravatroSerializer<Dictionary<Cell, string>, Cell, string>.Write(ao_OutputStream, m_ObstacleList);
		DravatroSerialization.DravatroSerializer<Dictionary<string,bool>, string, bool >.Write(ao_OutputStream, m_DecorExpGiven);
	}

	public void LoadGame(BinaryReader ao_InputStream)
	{
		// The buffer holds one bool per grid cell, width times height.
		bool[] savedCells = new bool[GridController.m_GridWidth * GridController.m_GridHeight];
		DravatroSerialization.DravatroSerializer<bool[]>.Read(ao_InputStream, ref savedCells, false);

		DravatroSerialization.DravatroSerializer<Dictionary<Cell, string>, Cell, string>.Read(ao_InputStream, ref m_DecorList);
		DravatroSerialization.DravatroSerializer<Dictionary<Cell, string>, Cell, string>.Read(ao_InputStream, ref m_ObstacleList);
		DravatroSerializer<Dictionary<string, bool>, string, bool>.Read(ao_InputStream, ref m_DecorExpGiven);

		// Rebuild order: track, decorations, path reload and update, obstacles, then horses.
		Singleton<GridController>.Instance.RecreateTrack(savedCells);
		RecreateDecorations(m_DecorList);
		Singleton<GridController>.Instance.ReloadPaths();
		Singleton<GridController>.Instance.UpdatePaths();

		RecreateObstacles(m_ObstacleList);
		StartCoroutine(SpawnHorses());
	}

	/// <summary>
	/// For each horse with an unlock level of 0, random quadrants are drawn (one frame per draw)
	/// until one unused among 0 to 3 comes up. Once all four are used, the loop is skipped and
	/// randomQuadrant stays at -1, so that horse tries the whole grid. If the spawn fails, it
	/// retries the whole grid every frame, including track cells, until it succeeds.
	/// </summary>
	private IEnumerator SpawnHorses()
	{
		List<int> usedQuadrants = new List<int>();

		foreach (HorseDatas.Data data in Singleton<GameplayManager>.Instance.HorseDatas.m_Items)
		{
			if (Singleton<GameplayManager>.Instance.m_HorseUnlockLevel[(int)data.m_Type] == 0)
			{
				int randomQuadrant = -1;
				while ((randomQuadrant == -1 || usedQuadrants.Contains(randomQuadrant)) && usedQuadrants.Count < 4)
				{
					randomQuadrant = UnityEngine.Random.Range(0, 4);
					yield return null;
				}

				if (SpawnInQuadrant(data, randomQuadrant))
				{
					usedQuadrants.Add(randomQuadrant);
				}
				else
				{
					while (!SpawnInQuadrant(data, -1, false))
					{
                        yield return null;
					}
				}
			}
		}
	}

    public bool SpawnInQuadrant(HorseDatas.Data data, int i_Quadrant, bool i_ExcludeTrackCells = true)
	{
		// Quadrant 0 is low x and low y, 1 is high x and low y, 2 is low x and high y, 3 is high x
		// and high y, and -1 is the whole grid.
		int MinimumX = i_Quadrant == 0 || i_Quadrant == 2 || i_Quadrant == -1 ? 0 : GridController.m_GridWidth / 2;
		int MinimumY = i_Quadrant == 0 || i_Quadrant == 1 || i_Quadrant == -1 ? 0 : GridController.m_GridHeight / 2;
		int MaximumX = i_Quadrant == 1 || i_Quadrant == 3 || i_Quadrant == -1 ? GridController.m_GridWidth : GridController.m_GridWidth / 2;
		int MaximumY = i_Quadrant == 2 || i_Quadrant == 3 || i_Quadrant == -1 ? GridController.m_GridHeight : GridController.m_GridHeight / 2;

		// After 250 random cells that are all unavailable, the method returns false.
		int attemptsCount = 250;
		for (int i = 0; i < attemptsCount; ++i)
		{
			// Random.Range on ints excludes the maximum. On a 20x20 grid, quadrant 3 gives
			// Range(11,19), so x and y fall between 11 and 18, leaving a margin on each side.
			Cell randomCell = new Cell(UnityEngine.Random.Range(MinimumX + 1, MaximumX - 1),
								UnityEngine.Random.Range(MinimumY + 1, MaximumY - 1));

			if (Singleton<GridController>.Instance.IsCellAvailable(randomCell, i_ExcludeTrackCells))
			{
				m_HorseList.Add(data.m_PrefabLandscaping.Instantiate<GameObject>(Singleton<GridController>.Instance.CellToWorldPos(randomCell), Quaternion.identity).GetComponent<LandscapingHorse>());
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Entries whose ID resolves to no data are skipped but stay in the map. m_Decorations.Add
	/// throws on an existing key, which is why RevertCurrentState clears that map first.
	/// </summary>
	private void RecreateDecorations(Dictionary<Cell, string> i_Saved, bool i_AddCount = false, bool i_RestoreNotifications = false)
	{
		foreach (var item in i_Saved)
		{
			var decorData = GetDecoData(item.Value);
			if(decorData != null)
			{
				var gameObject = decorData.m_Prefab.Instantiate();

				List<Cell> cells = new List<Cell>();
				for (int y = item.Key.y; y < item.Key.y + decorData.m_TileSizeY; ++y)
				{
					for (int x = item.Key.x; x < item.Key.x + decorData.m_TileSizeX; x++)
						cells.Add(new Cell(x, y));
				}

				if (m_OnTrackOrDecorationPlaced != null)
					m_OnTrackOrDecorationPlaced(cells, true);

				var comp = gameObject.GetComponent<DecorObject>();
				comp.SetupObject(decorData, false);
				comp.SetPosition(item.Key);
				comp.SetToDefaultLayer();

				if (i_RestoreNotifications)
				{
					var windowNotification = (HUDNotificationWindow)Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.HUDNotificationWindow);
					windowNotification.RestoreTransform(comp.transform);
				}

				m_Decorations.Add(item.Key, comp);

                if (i_AddCount)
					Singleton<GameplayManager>.Instance.ChangeItemCount(decorData, -1);

				FillGridWithDecoration(item.Key, decorData.m_TileSizeX, decorData.m_TileSizeY);
			}
		}
	}

	/// <summary>
	/// Entries that fail the rotation check get no object, but they remain in the passed map.
	/// </summary>
	private void RecreateObstacles(Dictionary<Cell, string> i_Saved, bool i_AddCount = false)
	{
		foreach (var item in i_Saved)
		{
			Vector3 Direction = Vector3.right;
			if (ObstacleObject.CheckCellRotation(item.Key, ref Direction))
			{
				var datas = GetObstacleData(item.Value);
				var gameObject = datas.m_Prefab.Instantiate();
				var comp = gameObject.GetComponent<ObstacleObject>();
				comp.SetupObject(datas, true);
				comp.SetPosition(item.Key);
				comp.SetToDefaultLayer();

				if (i_AddCount)
					Singleton<GameplayManager>.Instance.ChangeItemCount(datas, -1);

				m_Obstacles.Add(item.Key, comp);
				Singleton<GridController>.Instance.SetHasObstacle(item.Key, true);
			}
		}
	}

	/// <summary>
	/// Marks the same footprint that AddDecor marks, for decorations rebuilt from saved data.
	/// </summary>
	private void FillGridWithDecoration(Cell i_Cell, int i_SizeX, int i_SizeY)
	{
		for (int y = i_Cell.y; y < i_Cell.y + i_SizeY; ++y)
		{
			for (int x = i_Cell.x; x < i_Cell.x + i_SizeX; ++x)
			{
				Singleton<GridController>.Instance.SetCellToType(x, y, GridType.Decor);
			}
		}
	}
	#endregion

	#region Misc
	/// <summary>
	/// Linear search over the decoration data; returns null when no ID matches.
	/// </summary>
	public DecorationDatas.Data GetDecoData(string i_ID)
	{
		foreach (DecorationDatas.Data data in Singleton<GameplayManager>.Instance.DecorDatas.m_Items)
		{
			if (data.m_ID == i_ID)
				return data;
		}

		return null;
	}

	/// <summary>
	/// Linear search over the obstacle data; returns null when no ID matches.
	/// </summary>
	public ObstacleDatas.Data GetObstacleData(string i_ID)
	{
		foreach (ObstacleDatas.Data data in Singleton<GameplayManager>.Instance.ObstacleDatas.m_Items)
		{
			if (data.m_ID == i_ID)
				return data;
		}

		return null;
	}

	/// <summary>
	/// Casts from the main camera through the mouse position for up to 1000 units against
	/// m_LayerMaskRaycast. On a miss, i_Position is left unchanged.
	/// </summary>
	public bool RaycastGroundPosition(ref UnityEngine.Vector3 i_Position)
	{
		RaycastHit hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(ray, out hit, 1000, m_LayerMaskRaycast))
		{
			i_Position = hit.point;
			return true;
		}

		return false;
	}

	public void TapPaula(PointerEventData i_Data)
	{
		LandscapingCamera.Instance.ChangeState(LandscapingCamera.States.FollowHorse);

		// A horse with an active wish takes priority, and in that case m_CurrentHorseFocus is not
		// advanced.
		LandscapingHorse horseToHighLight = CheckIfAnyWishBubble();
		if (horseToHighLight != null)
		{
			LandscapingCamera.Instance.m_Target = horseToHighLight.transform;
		}
		else
		{
			LandscapingCamera.Instance.m_Target = m_HorseList[m_CurrentHorseFocus].transform;
			// With three horses and the focus at 2, horse 2 is targeted, then 3 is at least the
			// count, so the focus wraps to 0.
			m_CurrentHorseFocus++;
			if (m_CurrentHorseFocus >= m_HorseList.Count)
				m_CurrentHorseFocus = 0;
		}
	}

	/// <summary>
	/// Returns the first horse in list order whose wish is active, or null.
	/// </summary>
	public LandscapingHorse CheckIfAnyWishBubble()
	{
		foreach (LandscapingHorse horse in m_HorseList)
		{
			if (horse.m_WishActivated)
				return horse;
		}

		return null;
	}
	#endregion
}
