/*
 * Turns pointer drags over a square tile grid into track cells to add or erase, and keeps the
 * per-cell state that the landscaping tools query. Awake hooks the finger input callbacks and
 * starts the DrawTrack coroutine. While a pointer is held in TrackCreator mode, Update maps the
 * hit point to a cell and queues cells into the draw or erase list, filling gaps with a Bresenham
 * line. DrawTrack drains both queues into the shared TrackGenerator. RecreateTrack must build
 * m_AllNodes before any cell query, and SaveCurrentState must run before AreTracksTheSame or
 * RevertCurrentState.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using System.Linq;

public class GridController : Singleton<GridController>
{
    /// <summary>
    /// World size of one tile; CellToWorldPos and WorldPosToCell both use it to centre the grid on
    /// the world origin.
    /// </summary>
    public static float m_TileSize = 3.585f;
    public static int m_GridWidth = 16;
    public static int m_GridHeight = 16;
    /// <summary>
    /// Multiplies half a tile to give the distance from a cell centre within which a single-step
    /// cell is accepted during a drag.
    /// </summary>
    public float m_IgnoreZone = 1f;
	PathFinder m_Finder;

	/// <summary>
	/// Last accepted cell of the current stroke and the start of any gap-filling line;
	/// OnPointerDown resets it.
	/// </summary>
	Cell m_LastPoint = new Cell(-1,-1);
	/// <summary>
	/// Filled by Update and emptied by DrawTrack each frame.
	/// </summary>
	List<GridCell> m_DrawCells = new List<GridCell>();
	List<GridCell> m_EraseCells = new List<GridCell>();
    public FingerInput m_TrackInput;
    /// <summary>
    /// True from pointer-down until the first frame that hits a grid cell, so the first cell of a
    /// stroke skips the centre-distance test.
    /// </summary>
    bool m_StartedDraw = false;

	TrackGenerator m_Generator;
    PhysicsRaycaster m_PhysicsRaycaster;

    /// <summary>
    /// Reused buffer so the fallback physics raycast does not allocate each frame.
    /// </summary>
    List<RaycastResult> m_RaycastResults = new List<RaycastResult>();

    /// <summary>
    /// Returned directly by GetSerializedCells, so each call overwrites what earlier callers hold.
    /// </summary>
    bool[] m_SerializedCell;

	/// <summary>
	/// Track snapshot written by SaveCurrentState; cell (i, j) lives at index m_GridWidth * i + j.
	/// </summary>
	bool[] m_SerializedCell_Revert;
	/// <summary>
	/// Non-null only while a pointer is held; Update returns at once otherwise.
	/// </summary>
	PointerEventData m_PointerData;

	/// <summary>
	/// Indexed [x, y] and null until RecreateTrack runs.
	/// </summary>
	public GridCell[,] m_AllNodes;

	public override void Awake()
	{
		base.Awake();
		m_Generator = new TrackGenerator();
		m_Finder = new PathFinder ();
		// The finder and the controller work on the same generator instance.
		m_Finder.m_Generator = m_Generator;

		m_PhysicsRaycaster = FindObjectOfType<PhysicsRaycaster> ();

        m_TrackInput.Down_Evt = OnPointerDown;
        m_TrackInput.Up_Evt = OnPointerUp;
		
		// Runs for as long as LandscapingManager exists.
		StartCoroutine(DrawTrack());
	}
	
	void Start()
	{
		LandscapingManager.Instance.m_OnStateChanged += StateChanged;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribe only when the manager still exists.
		if(LandscapingManager.Exists())
		{
			LandscapingManager.Instance.m_OnStateChanged -= StateChanged;
		}
	}
	
	void StateChanged(InteractionState i_Interaction, DrawState i_Draw)
	{
		if(i_Interaction == InteractionState.TrackCreator)
		{
			// Entering TrackCreator recomputes paths from the current node types.
			m_Finder.UpdatePaths(m_AllNodes);
		}
	}
	
	void Update()
    {
		if(m_PointerData == null)
		{
			return;
		}
		if(LandscapingManager.Instance.GetInteractionState() == InteractionState.TrackCreator)
		{
			if(m_PointerData.pointerCurrentRaycast.gameObject != null)
			{
				Vector3 raycast = m_PointerData.pointerCurrentRaycast.worldPosition;

				// If the topmost hit came from a different raycaster, the physics raycaster is
				// queried directly and its first hit is used; with no hit, the frame is skipped.
				if(m_PointerData.pointerCurrentRaycast.module != m_PhysicsRaycaster)
				{
					m_RaycastResults.Clear ();
					m_PhysicsRaycaster.Raycast (m_PointerData, m_RaycastResults);
					if(m_RaycastResults.Count == 0)
					{
						return;
					}
					raycast = m_RaycastResults[0].worldPosition;
				}

				Cell cell = WorldPosToCell (raycast);
				GridCell gridCell = GetCell(cell.x, cell.y);
				if(gridCell != null)
				{
					List<Cell> cells = new List<Cell>();
					// A squared distance above 1 means the cell is neither the last cell nor an
					// orthogonal neighbour of it. For example, last (2,2) and now (5,3) give 10,
					// so the cells in between are filled by a line.
					if(Cell.SqrDistance (cell, m_LastPoint) > 1)
					{
						cells = BresenhamsLineAlgorithm.GetPointsOnLine(m_LastPoint.x, m_LastPoint.y, cell.x, cell.y);
					}
					else
					{
						cells.Add(cell);
					}
					if(LandscapingManager.Instance.GetDrawState() == DrawState.Drawing)
					{
						// Two cells or fewer is a single step, which is filtered by distance to
						// the cell centre; longer lines are taken whole.
						if(cells.Count <= 2)
						{
							// With a tile size of 3.585 and m_IgnoreZone 1, the limit is 1.7925. A
							// hit 1.0 from the centre is accepted, while one 2.0 away is dropped
							// and m_LastPoint stays put, so a later frame may draw a longer line
							// from it.
							bool gridValid = m_StartedDraw || Vector3.Distance(raycast, gridCell.worldPos) < m_TileSize/2f*m_IgnoreZone;
							if(gridValid)
							{
								m_DrawCells.Add(gridCell);
								m_LastPoint = cell;
							}
						}
						else
						{
							foreach(Cell calcCell in cells)
							{
								m_DrawCells.Add(GetCell(calcCell));
							}
							m_LastPoint = cell;
						}
					}
					else if(LandscapingManager.Instance.GetDrawState() == DrawState.Erasing)
					{
						foreach(Cell calcCell in cells)
						{
							m_EraseCells.Add(GetCell(calcCell));
						}
						m_LastPoint = cell;
					}
					// Cleared after any frame with a grid hit, even in erase mode.
					m_StartedDraw = false;
				}
			}
		}
	}

	void OnPointerDown(PointerEventData i_EventData)
    {
		m_LastPoint = WorldPosToCell (i_EventData.pointerCurrentRaycast.worldPosition);
		m_StartedDraw = true;
		m_PointerData = i_EventData;
    }
	
	void OnPointerUp(PointerEventData i_EventData)
    {
		m_PointerData = null;
    }

	IEnumerator DrawTrack()
	{
		while(LandscapingManager.Exists())
		{
			if(m_DrawCells.Count > 0 || m_EraseCells.Count > 0)
			{
				// The finder is notified before the generator changes.
				m_Finder.PathsModified();
				while(m_DrawCells.Count > 0)
				{
					m_Generator.AddTrack(m_DrawCells[0]);
					m_DrawCells.RemoveAt(0);
				}

				while(m_EraseCells.Count > 0)
				{
					m_Generator.RemoveTrack(m_EraseCells[0]);
					m_EraseCells.RemoveAt(0);
				}
				// Additions are applied at once; removals wait two end-of-frame yields.
				m_Generator.ApplyAddedTracks();
				
				yield return new WaitForEndOfFrame();
				yield return new WaitForEndOfFrame();
				
				m_Generator.ApplyRemovedTracks();
			}
			// Yields every frame whether or not there was work.
			yield return null;
		}
	}
	
	/// <summary>
	/// Collects the cells the current tool may not use and passes them to LandscapingGrid. For
	/// obstacles, that is every cell that is not track or whose track does not allow an obstacle
	/// rotation.
	/// </summary>
	public void ChangeCellFeedback(bool i_Rewrite = true)
	{
		List<Cell> writeOnCell = new List<Cell>();
		// Here i is y and j is x, the reverse of most loops in this class.
		for(int i = 0; i < m_GridHeight; i++)
		{
			for(int j = 0; j < m_GridWidth; j++)
			{
				switch(LandscapingManager.Instance.GetInteractionState())
				{
				case InteractionState.TrackCreator:
					if(IsCellOfType(j, i, GridType.Decor))
					{
						writeOnCell.Add(new Cell(j,i));
					}
					break;
				case InteractionState.PlacingDecorations:
					if(IsCellOfType(j, i, GridType.Track) || IsCellOfType(j, i, GridType.Decor))
					{
						writeOnCell.Add(new Cell(j,i));
					}
					break;
				case InteractionState.PlacingObstacles:
					if(!(IsCellOfType(j, i, GridType.Track) && ObstacleObject.CanPlaceRotation(j, i)))
					{
						writeOnCell.Add(new Cell(j,i));
					}
					break;
				}
			}
		}
		LandscapingGrid.Instance.SetPermanentCells(writeOnCell, i_Rewrite);
	}

    /// <summary>
    /// Differs when a snapshot track cell is now None or a snapshot non-track cell is now Track; a
    /// snapshot track cell that became Decor still counts as the same. Needs SaveCurrentState to
    /// have run first.
    /// </summary>
    public bool AreTracksTheSame()
    {
		for (int i = 0; i < m_GridWidth; i++)
			for (int j = 0; j < m_GridHeight; j++)
			{
				if (m_SerializedCell_Revert [i * m_GridWidth + j] && m_AllNodes[i,j].m_Type == GridType.None)
					return false;
				if (!m_SerializedCell_Revert [i * m_GridWidth + j] && m_AllNodes[i,j].m_Type == GridType.Track)
					return false;
			}
		return true;
    }

    /// <summary>
    /// Fills the shared buffer in place and returns it.
    /// </summary>
    public bool[] GetSerializedCells()
    {
		if (m_SerializedCell == null) {
			m_SerializedCell = new bool[m_GridWidth * m_GridHeight];
		}
		for (int i = 0; i < m_GridWidth; i++)
			for (int j = 0; j < m_GridHeight; j++) {
				m_SerializedCell [m_GridWidth * i + j] = m_AllNodes [i, j].m_Type == GridType.Track;
			}
        return m_SerializedCell;
    }

    public bool IsCellOfType(Cell i_Cell, GridType i_Type)
    {
        return IsCellOfType(i_Cell.x, i_Cell.y, i_Type);
    }

    /// <summary>
    /// Has no bounds check, so an out-of-range cell throws IndexOutOfRangeException; GetCell
    /// returns null instead.
    /// </summary>
    public bool IsCellOfType(int i_X, int i_Y, GridType i_Type)
    {
        return m_AllNodes[i_X, i_Y].m_Type == i_Type;
    }

    public void SetCellToType(Cell i_Cell, GridType i_Type)
    {
        SetCellToType(i_Cell.x, i_Cell.y, i_Type);
    }

    public void SetCellToType(int i_X, int i_Y, GridType i_Type)
    {
        m_AllNodes[i_X, i_Y].m_Type = i_Type;
    }

    public bool HasObstacle(Cell i_Cell)
    {
        return m_AllNodes[i_Cell.x, i_Cell.y].m_HasObstacle;
    }

    public void SetHasObstacle(Cell i_Cell, bool i_Add)
    {
        m_AllNodes[i_Cell.x, i_Cell.y].m_HasObstacle = i_Add;
    }
	
	public void SaveCurrentState()
	{
		if(LandscapingManager.Instance.GetInteractionState() == InteractionState.TrackCreator)
		{
			// Outside TrackCreator the previous snapshot is kept.
			m_SerializedCell_Revert = new bool[m_GridWidth * m_GridHeight];
			for(int i = 0; i < m_GridWidth; i++)
			{
				for(int j = 0; j < m_GridHeight; j++)
				{
					m_SerializedCell_Revert[m_GridWidth * i + j] = m_AllNodes[i, j].m_Type == GridType.Track;
				}
			}
		}
	}

	public void RevertCurrentState()
	{
		if(LandscapingManager.Instance.GetInteractionState() == InteractionState.TrackCreator)
		{
			// Clears the generator, rewrites node types from the snapshot, reports the changes,
			// then rebuilds the paths.
			m_Generator.ClearAll();
			List<Cell> added = new List<Cell>();
			List<Cell> removed = new List<Cell>();
			for(int i = 0; i < m_GridWidth; i++)
			{
				for(int j = 0; j < m_GridHeight; j++)
				{
					if(m_SerializedCell_Revert[m_GridWidth * i + j])
					{
						// Every snapshot track cell is reported as added, even if it was already
						// track.
						added.Add(new Cell(i, j));
						m_AllNodes[i, j].m_Type = GridType.Track;
					}
					else if(m_AllNodes[i, j].m_Type == GridType.Track)
					{
						removed.Add(new Cell(i, j));
						m_AllNodes[i, j].m_Type = GridType.None;
					}
				}
			}
			if(LandscapingManager.Instance.m_OnTrackOrDecorationPlaced != null)
			{
				LandscapingManager.Instance.m_OnTrackOrDecorationPlaced(added, true);
				LandscapingManager.Instance.m_OnTrackOrDecorationPlaced(removed, false);
			}
			// The generator is rebuilt from the nodes first, so the finder sees the restored
			// track.
			ReloadPaths();
			m_Finder.UpdatePaths(m_AllNodes);
			if(TrackGenerator.m_UpdateTracks != null)
			{
				TrackGenerator.m_UpdateTracks();
			}
		}
	}

    /// <summary>
    /// Creates the grid and any missing cells lazily. A saved array only sets cells to Track and
    /// never clears any, so calling it on a filled grid merges the two.
    /// </summary>
    public void RecreateTrack(bool[] i_Saved = null)
    {
        if (m_AllNodes == null)
        {
            m_AllNodes = new GridCell[m_GridWidth, m_GridHeight];
        }
        for (int i = 0; i < m_GridWidth; i++)
            for (int j = 0; j < m_GridHeight; j++)
            {
                if (m_AllNodes[i, j] == null)
                {
                    m_AllNodes[i, j] = new GridCell(i, j);
                }
                if (i_Saved != null && i_Saved [i * m_GridWidth + j])
                {
                    m_AllNodes [i, j].m_Type = GridType.Track;
                }
            }
    }

	public int NumberOfPaths()
	{
		return m_Generator.m_AllPaths.Count;
	}

    /// <summary>
    /// Returns null when no path contains the cell or when more than one does.
    /// </summary>
    public TrackPath GetUniquePathContaining(GridCell i_Cell)
    {
        TrackPath path = null;
        foreach (TrackPath p in m_Generator.m_AllPaths)
        {
            if (p.Contains(i_Cell))
            {
                if (path != null)
                {
                    return null;
                }
                path = p;
            }
        }
        return path;
    }


    /// <summary>
    /// Counts Track cells among the 8 surrounding cells. The result is true for three or more, or
    /// for exactly two that are not orthogonally adjacent to each other. For cell (5,5), neighbours
    /// (4,5) and (6,5) give dx 2, so the result is true; neighbours (4,5) and (4,6) give false.
    /// </summary>
    public bool CheckIfMoreThanOneNeighbor(GridCell i_Cell)
    {
        List<Cell> neighbors = new List<Cell>();
        for (int i = i_Cell.y - 1; i <= i_Cell.y + 1; i++)
            for (int j = i_Cell.x - 1; j <= i_Cell.x + 1; j++)
            {
                if (j >= 0 && j < m_GridWidth && i >= 0 && i < m_GridHeight)
                {
                    if (j != i_Cell.x || i != i_Cell.y)
                    {
                        if (m_AllNodes[j, i].m_Type == GridType.Track)
                        {
                            neighbors.Add(new Cell(j, i));
                        }
                    }
                }

            }
        if (neighbors.Count == 0 || neighbors.Count == 1) //One or less close to us 
        {
            return false;
        }
        if (neighbors.Count == 2) //2 track - not connecting 2 ends ?
        {
            if (Mathf.Abs(neighbors[0].x - neighbors[1].x) == 1 && Mathf.Abs(neighbors[0].y - neighbors[1].y) == 0 || Mathf.Abs(neighbors[0].x - neighbors[1].x) == 0 && Mathf.Abs(neighbors[0].y - neighbors[1].y) == 1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks only the 8 surrounding in-bounds cells; an obstacle on the cell itself is ignored.
    /// </summary>
    public bool CheckForObstaclesInRadius(GridCell i_Cell)
    {
        for (int i = i_Cell.y - 1; i <= i_Cell.y + 1; i++)
            for (int j = i_Cell.x - 1; j <= i_Cell.x + 1; j++)
            {
                if (j >= 0 && j < m_GridWidth && i >= 0 && i < m_GridHeight)
                {
                    if (m_AllNodes[j, i].m_HasObstacle)
                        if (j != i_Cell.x || i != i_Cell.y)
                        {
                            return true;
                        }
                }

            }
        return false;
    }

	public void PathsModified()
	{
		m_Finder.PathsModified ();
	}

	public 	void UpdatePaths()
	{
		m_Finder.UpdatePaths(m_AllNodes);
	}

	/// <summary>
	/// Applies additions and removals immediately, without the frame waits used by DrawTrack.
	/// </summary>
	public void ReloadPaths()
	{
		m_Generator.ReloadTrack();
		m_Generator.ApplyAddedTracks();
		m_Generator.ApplyRemovedTracks();
	}

	public PathInfo GetPath(Cell i_Cell)
	{
		return m_Finder.GetPath(GetCell(i_Cell));
	}

	/// <summary>
	/// With width 16 and tile size 3.585, cell x 0 maps to (0 - 8) * 3.585 + 1.7925 = -26.8875, and
	/// x 8 maps to 1.7925.
	/// </summary>
	public Vector3 CellToWorldPos(Cell i_Cell)
	{
		return new Vector3((i_Cell.x - m_GridWidth / 2) * m_TileSize + (m_TileSize/2f), 0 , (i_Cell.y - m_GridHeight /2) * m_TileSize + (m_TileSize/2f));
	}

	/// <summary>
	/// Inverse of CellToWorldPos with rounding to the nearest cell, so world x 1.7925 gives (0 /
	/// 3.585) + 8 = 8. The result can be out of range, so callers check it through GetCell.
	/// </summary>
	public Cell WorldPosToCell(Vector3 i_WorldPos)
	{
		int xCoord = Mathf.RoundToInt((i_WorldPos.x - (m_TileSize / 2f)) / m_TileSize) + m_GridWidth / 2;
		int yCoord = Mathf.RoundToInt((i_WorldPos.z - (m_TileSize / 2f)) / m_TileSize) + m_GridHeight / 2;
		return new Cell (xCoord, yCoord);
	}

    /// <summary>
    /// True when the cell is in bounds and None; when the flag is false, Track cells also count.
    /// </summary>
    public bool IsCellAvailable(Cell i_Cell, bool i_ExcludeTrackCell = true)
    {
		if(i_ExcludeTrackCell)
		{
			return i_Cell.x >= 0 && i_Cell.x < m_AllNodes.GetLength(0) && i_Cell.y >= 0 && i_Cell.y < m_AllNodes.GetLength(1) && m_AllNodes[i_Cell.x, i_Cell.y].m_Type == GridType.None;
		}
		return i_Cell.x >= 0 && i_Cell.x < m_AllNodes.GetLength(0) && i_Cell.y >= 0 && i_Cell.y < m_AllNodes.GetLength(1) && (m_AllNodes[i_Cell.x, i_Cell.y].m_Type == GridType.None || m_AllNodes[i_Cell.x, i_Cell.y].m_Type == GridType.Track);
    }

    public GridCell GetCell(Cell i_Cell)
    {
		return GetCell(i_Cell.x, i_Cell.y);
    }

	/// <summary>
	/// Returns null outside the grid, which Update relies on to ignore hits off the board.
	/// </summary>
	public GridCell GetCell(int i_X, int i_Y)
	{
		if(i_X >= 0 && i_X < m_AllNodes.GetLength(0) && i_Y >= 0 && i_Y < m_AllNodes.GetLength(1))
		{
			return m_AllNodes[i_X, i_Y];
		}
		return null;
    }

    public PathFinder GetPathFinder()
    {
        return m_Finder;
    }

#region Debug
	void OnDrawGizmos()
	{
		// The finder exists only after Awake, so gizmos drawn in the editor before play are
		// skipped.
		if(m_Finder != null)
		{
			m_Finder.DrawGizmos ();
		}
	}
#endregion
}
