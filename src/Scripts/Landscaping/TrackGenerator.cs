/*
 * Keeps the grid's track as TrackPath segments that run between junctions and dead ends, and
 * rebuilds only the segments around an edited cell. AddTrack and RemoveTrack change a cell's type
 * and move every segment touching that cell or its eight neighbours from m_AllPaths to m_ToRemove.
 * They then retrace from a nearby junction with CreateAllPaths, which queues new segments in
 * m_ToRedraw and their cells in m_CheckObstacles. Nothing visual changes until ApplyAddedTracks
 * and ApplyRemovedTracks drain those queues. Connectivity comes from RealNeighbours, which links
 * orthogonal track cells and only those diagonals not already reached around a corner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackGenerator {
    /// <summary>
    /// Static, so it is shared by every generator; it is raised at the end of both Apply methods.
    /// </summary>
    public static Action m_UpdateTracks;
    public List<GridCell> m_TrackCells = new List<GridCell>();
    public List<TrackPath> m_AllPaths = new List<TrackPath>();

    /// <summary>
    /// Old segments waiting for Discard in ApplyRemovedTracks.
    /// </summary>
    private List<TrackPath> m_ToRemove = new List<TrackPath>();
    /// <summary>
    /// Newly traced segments, whose splines are started in ApplyAddedTracks and finished in
    /// ApplyRemovedTracks.
    /// </summary>
    private List<TrackPath> m_ToRedraw = new List<TrackPath>();

    /// <summary>
    /// Cells touched by edits or tracing, passed to RecalculateObstacles in ApplyAddedTracks;
    /// AddNoDuplicate keeps each cell once.
    /// </summary>
    private List<GridCell> m_CheckObstacles = new List<GridCell>();

    public TrackGenerator() {
        // Subscribes to the LandscapingManager singleton, so that singleton must exist when the
        // generator is built.
        Singleton<LandscapingManager>.Instance.m_OnDestroyed += SceneChanged;
    }

    /// <summary>
    /// Empties the cell and segment lists and unsubscribes, touching the manager only if Exists
    /// reports it is still there.
    /// </summary>
    private void SceneChanged() {
        m_TrackCells.Clear();
        m_AllPaths.Clear();
        if (Singleton<LandscapingManager>.Exists()) {
            Singleton<LandscapingManager>.Instance.m_OnDestroyed -= SceneChanged;
        }
    }

    /// <summary>
    /// Starts the spline update of every queued segment, recalculates obstacles for all cells
    /// collected since the last call and empties that list, then raises m_UpdateTracks. m_ToRedraw
    /// is kept here for ApplyRemovedTracks.
    /// </summary>
    public void ApplyAddedTracks() {
        foreach (TrackPath path in m_ToRedraw) {
            path.StartUpdateSpline();
        }

        Singleton<LandscapingManager>.Instance.RecalculateObstacles(m_CheckObstacles);
        m_CheckObstacles.Clear();

        if (m_UpdateTracks != null)
            m_UpdateTracks();
    }
    /// <summary>
    /// Finishes the spline update of the same m_ToRedraw segments started in ApplyAddedTracks and
    /// only then empties that list. It then discards every queued old segment and raises
    /// m_UpdateTracks again.
    /// </summary>
    public void ApplyRemovedTracks() {
        foreach (TrackPath path in m_ToRedraw) {
            path.FinishUpdateSpline();
        }
        m_ToRedraw.Clear();


        foreach (TrackPath path in m_ToRemove) {
            path.Discard();
        }
        m_ToRemove.Clear();

        if (m_UpdateTracks != null)
            m_UpdateTracks();
    }

    /// <summary>
    /// Queues every segment for discard on the next ApplyRemovedTracks; cell types and m_TrackCells
    /// are left unchanged.
    /// </summary>
    public void ClearAll() {
        m_ToRemove.AddRange(m_AllPaths);
        m_AllPaths.Clear();
    }

    /// <summary>
    /// Does nothing unless the cell is track. The cell's type is cleared before its neighbours are
    /// retraced, because RealNeighbours links only cells whose type is Track.
    /// </summary>
    public void RemoveTrack(GridCell i_Cell) {
        if (i_Cell.m_Type == GridType.Track) {
            AddNoDuplicate(m_CheckObstacles, i_Cell);
            Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXErasing, 3f, Singleton<GridController>.Instance.CellToWorldPos(i_Cell.pos));
            Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.obj_track_erase, null);

            // CreateAllPaths adds a segment only if m_AllPaths does not already contain it, so
            // every segment touching the cell or its neighbours is taken out first. Dropping it
            // from m_ToRedraw keeps a discarded segment from being redrawn.
            List<TrackPath> paths = GetAllNeighbourPaths(i_Cell);
            foreach (TrackPath path in paths) {
                m_ToRemove.Add(path);
                m_AllPaths.Remove(path);
                m_ToRedraw.Remove(path);
            }
            i_Cell.m_Type = GridType.None;
            m_TrackCells.Remove(i_Cell);

            List<GridCell> neighbours = AllNeighbours(i_Cell.x, i_Cell.y);

            List<Cell> cellsToChange = new List<Cell>();
            cellsToChange.Add(new Cell(i_Cell.x, i_Cell.y));

            if (Singleton<LandscapingManager>.Instance.m_OnTrackOrDecorationPlaced != null) {
                Singleton<LandscapingManager>.Instance.m_OnTrackOrDecorationPlaced(cellsToChange, false);
            }

            // Each remaining track neighbour is retraced on its own, because the erased cell may
            // have split the track into separate pieces.
            foreach (GridCell neighbour in neighbours) {
                if (neighbour != null && neighbour.m_Type == GridType.Track)
                    ReloadTrackSection(neighbour);
            }

            if (Singleton<LandscapingManager>.Instance.m_OnObjectModification != null) {
                Singleton<LandscapingManager>.Instance.m_OnObjectModification(0);
            }
        }
    }

    /// <summary>
    /// Does nothing unless the cell is empty. The type is set to Track first so RealNeighbours sees
    /// the new cell during ReloadTrackSection. The segments around it are discarded because the new
    /// cell can join them or cut them at a new junction.
    /// </summary>
    public void AddTrack(GridCell i_Cell) {
        if (i_Cell.m_Type == GridType.None) {
            i_Cell.m_Type = GridType.Track;
            m_TrackCells.Add(i_Cell);
            Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDrawing, 3f, Singleton<GridController>.Instance.CellToWorldPos(i_Cell.pos));
            Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.obj_track_draw, null);

            List<TrackPath> paths = GetAllNeighbourPaths(i_Cell);

            List<Cell> cellsToChange = new List<Cell>();
            cellsToChange.Add(new Cell(i_Cell.x, i_Cell.y));

            if (Singleton<LandscapingManager>.Instance.m_OnTrackOrDecorationPlaced != null) {
                Singleton<LandscapingManager>.Instance.m_OnTrackOrDecorationPlaced(cellsToChange, true);
            }


            foreach (TrackPath path in paths) {
                m_ToRemove.Add(path);
                m_AllPaths.Remove(path);
                m_ToRedraw.Remove(path);
            }
            ReloadTrackSection(i_Cell);

            if (Singleton<LandscapingManager>.Instance.m_OnObjectModification != null) {
                Singleton<LandscapingManager>.Instance.m_OnObjectModification(0);
            }
        }
    }

    /// <summary>
    /// Largest PathCount among the current segments, or 0 when there are none; this is the value
    /// sent to m_OnTrackCountChange.
    /// </summary>
    private int GetHighestPathCount() {
        int highestCount = 0;
        foreach (TrackPath path in m_AllPaths) {
            if (path.PathCount > highestCount)
                highestCount = path.PathCount;
        }
        return highestCount;
    }
    /// <summary>
    /// Collects each segment that contains i_Cell or any of its eight surrounding cells, once per
    /// segment.
    /// </summary>
    private List<TrackPath> GetAllNeighbourPaths(GridCell i_Cell) {
        List<TrackPath> paths = new List<TrackPath>();
        List<GridCell> neighbours = AllNeighbours(i_Cell.x, i_Cell.y);

        foreach (TrackPath path in m_AllPaths) {
            foreach (GridCell neighbour in neighbours) {
                if (path.Contains(neighbour)) {
                    AddNoDuplicate(paths, path);
                }
            }
            if (path.Contains(i_Cell)) {
                AddNoDuplicate(paths, path);
            }
        }
        return paths;
    }

    /// <summary>
    /// Full rebuild over the whole grid. Each track cell not yet visited starts a trace from its
    /// closest junction, or from itself on a closed ring, and all traces share one visited list so
    /// traced segments are not started again. Every track cell is appended to m_TrackCells, then
    /// listeners receive the longest segment count.
    /// </summary>
    public void ReloadTrack() {
        List<GridCell> visited = new List<GridCell>();
        for (int x = 0; x < GridController.m_GridWidth; x++) {
            for (int y = 0; y < GridController.m_GridHeight; y++) {
                GridCell current = Singleton<GridController>.Instance.GetCell(x, y);
                if (current.m_Type == GridType.Track) {
                    if (!visited.Contains(current)) {
                        GridCell closest = ClosestIntersection(current, new List<GridCell>());
                        closest = closest == null ? current : closest;
                        CreateAllPaths(closest, ref visited);
                    }
                    m_TrackCells.Add(current);
                }
            }
        }
        if (Singleton<LandscapingManager>.Instance.m_OnTrackCountChange != null) {
            Singleton<LandscapingManager>.Instance.m_OnTrackCountChange(GetHighestPathCount());
        }
    }
    private void ReloadTrackSection(GridCell i_Cell) {
        List<GridCell> visited = new List<GridCell>();
        // Find the closest intersection relative to the tile that was added
        // (or a random tile close to the tile that was removed).
        GridCell closest = ClosestIntersection(i_Cell, new List<GridCell>());
        closest = closest == null ? i_Cell : closest;
        CreateAllPaths(closest, ref visited);

        if (Singleton<LandscapingManager>.Instance.m_OnTrackCountChange != null) {
            Singleton<LandscapingManager>.Instance.m_OnTrackCountChange(GetHighestPathCount());
        }
    }

    /// <summary>
    /// Traces one segment from i_Current through each unvisited real neighbour to the next
    /// junction, dead end or loop closure, then recurses into each distinct far end. Besides
    /// i_Current, only interior cells are marked visited, so a junction at a segment's end can
    /// still start its other segments. A segment that ends back at i_Current is a loop and is not
    /// recursed into. A cell with no real neighbours becomes a one-cell segment.
    /// </summary>
    private void CreateAllPaths(GridCell i_Current, ref List<GridCell> i_Visited) {
        i_Visited.Add(i_Current);
        List<GridCell> neighbours = RealNeighbours(i_Current.x, i_Current.y);
        if (neighbours.Count == 0) {
            TrackPath trackPath = new TrackPath();
            trackPath.AddCell(i_Current);
            bool isNew = AddNoDuplicate(m_AllPaths, trackPath);
            if (isNew)
                AddNoDuplicate(m_ToRedraw, trackPath);
        }
        else {
            List<GridCell> neighboursToCheck = new List<GridCell>();
            foreach (GridCell neighbour in neighbours) {
                if (!i_Visited.Contains(neighbour)) {
                    List<GridCell> path = new List<GridCell>() { i_Current };
                    GetPathToNextIntersection(i_Current, neighbour, ref path);
                    TrackPath trackPath = new TrackPath(path);
                    if (!m_AllPaths.Contains(trackPath)) {
                        for (int i = 0; i < path.Count; i++) {
                            if (i != path.Count -1 && i != 0)
                                i_Visited.Add(path[i]);
                            AddNoDuplicate(m_CheckObstacles, path[i]);
                        }

                        GridCell end = path[path.Count - 1];
                        if (end != i_Current && !neighboursToCheck.Contains(end)) {
                            neighboursToCheck.Add(end);
                        }
                        bool isNew = AddNoDuplicate(m_AllPaths, trackPath);
                        if (isNew)
                            AddNoDuplicate(m_ToRedraw, trackPath);
                    }
                }
            }
            foreach (GridCell neighbour in neighboursToCheck) {
                CreateAllPaths(neighbour, ref i_Visited);
            }
        }
    }

    /// <summary>
    /// Appends i_Current and keeps stepping to whichever of its two real neighbours is not
    /// i_Previous. It stops after appending a cell with one, none or more than two neighbours, or a
    /// cell already on the path. For a line A,B,C,D with ends A and D, starting from A toward B
    /// gives A,B,C,D; on a ring started at X, the walk ends by appending X again.
    /// </summary>
    private void GetPathToNextIntersection(GridCell i_Previous, GridCell i_Current, ref List<GridCell> i_Path) {
        List<GridCell> neighbours = RealNeighbours(i_Current.x, i_Current.y);
        if (neighbours.Count <= 1 || neighbours.Count > 2 || i_Path.Contains(i_Current)) {
            i_Path.Add(i_Current);
            return;
        }
        i_Path.Add(i_Current);
        GetPathToNextIntersection(i_Current, neighbours[neighbours[0] == i_Previous ? 1 : 0], ref i_Path);
    }

    private bool AnyPathContains(GridCell i_CellA, GridCell i_CellB) {
        foreach (TrackPath path in m_AllPaths) {
            if (path.Contains(i_CellA) && path.Contains(i_CellB))
                return true;
        }
        return false;
    }

    // Find the closest road intersection relative to the current node.
    // It will return null if there are no intersections present in the path.
    private GridCell ClosestIntersection(GridCell i_Current, List<GridCell> i_PreviousCells) {
        // Goes depth-first along cells with exactly two neighbours, exploring the last listed
        // neighbour's direction fully before the other. Returns the first cell with one, none or
        // more than two neighbours, which is i_Current itself if it qualifies. null means every
        // direction led back to cells already seen, as on a closed ring.
        i_PreviousCells.Add(i_Current);
        List<GridCell> neighbours = RealNeighbours(i_Current.x, i_Current.y);
        if (neighbours.Count <= 1 || neighbours.Count > 2)
            return i_Current;
        for (int i = neighbours.Count - 1; i >= 0; i--) {
            if (!i_PreviousCells.Contains(neighbours[i])) {
                GridCell closest = ClosestIntersection(neighbours[i], i_PreviousCells);
                if (closest != null) {
                    return closest;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The eight surrounding cells in a fixed order, with null for positions off the grid; unlike
    /// RealNeighbours, the type is not checked.
    /// </summary>
    public List<GridCell> AllNeighbours(int i_X, int i_Y) {
        List<GridCell> neighbours = new List<GridCell>();
        neighbours.Add(GetPoint(i_X - 1, i_Y + 1));
        neighbours.Add(GetPoint(i_X - 1, i_Y));
        neighbours.Add(GetPoint(i_X - 1, i_Y - 1));
        neighbours.Add(GetPoint(i_X, i_Y - 1));
        neighbours.Add(GetPoint(i_X, i_Y + 1));
        neighbours.Add(GetPoint(i_X + 1, i_Y + 1));
        neighbours.Add(GetPoint(i_X + 1, i_Y));
        neighbours.Add(GetPoint(i_X + 1, i_Y - 1));

        return neighbours;
    }

    /// <summary>
    /// Orthogonal track cells are always included. A diagonal track cell is included only when
    /// neither of the two orthogonal cells bordering that corner is track, and each flag records
    /// the corners an orthogonal neighbour already covers. With track at (x+1,y) and (x+1,y+1),
    /// only (x+1,y) is returned, so a bend is linked step by step rather than cut across.
    /// </summary>
    public List<GridCell> RealNeighbours(int i_X, int i_Y) {
        List<GridCell> neighbours = new List<GridCell>();

        bool left = false, down = false, right = false, up = false;

        GridCell trackCell = GetPoint(i_X - 1, i_Y);
        if (trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
            left = down = true;
        }
        trackCell = GetPoint(i_X + 1, i_Y);
        if (trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
            right = up = true;
        }
        trackCell = GetPoint(i_X, i_Y - 1);
        if (trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
            down = up = true;
        }
        trackCell = GetPoint(i_X, i_Y + 1);
        if (trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
            left = right = true;
        }

        trackCell = GetPoint(i_X - 1, i_Y + 1);
        if (!left && trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
        }
        trackCell = GetPoint(i_X - 1, i_Y - 1);
        if (!down && trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
        }
        trackCell = GetPoint(i_X + 1, i_Y + 1);
        if (!right && trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
        }
        trackCell = GetPoint(i_X + 1, i_Y - 1);
        if (!up && trackCell != null && trackCell.m_Type == GridType.Track) {
            neighbours.Add(trackCell);
        }
        return neighbours;
    }

    /// <summary>
    /// Bounds-checked lookup that returns null for any coordinate outside the grid, which the
    /// neighbour queries rely on at the edges.
    /// </summary>
    private GridCell GetPoint(int i_X, int i_Y) {
        return (i_X >= 0 && i_X < GridController.m_GridWidth && i_Y >= 0 && i_Y < GridController.m_GridHeight) ? Singleton<GridController>.Instance.GetCell(i_X, i_Y) : null;
    }
    private bool AddNoDuplicate<T>(List<T> i_List, T i_Item) {
        if (!i_List.Contains(i_Item)) {
            i_List.Add(i_Item);
            return true;
        }
        return false;
    }
    private void OnDrawGizmos() {
        foreach (TrackPath path in m_AllPaths) {
            path.DrawGizmos();
        }
    }
}
