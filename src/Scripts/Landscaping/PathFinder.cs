/*
 * Builds one ordered grid route per connected track region and turns routes into world-space point
 * lists. UpdatePaths floods each region and caches every cell's RealNeighbours from m_Generator in
 * m_Neighbours. It then traces a closed loop by always taking the sharpest turn toward one side,
 * and falls back to the longest chain between dead ends. GetPath and PathContainsCell answer from
 * these routes only after UpdatePaths has run, and PathsModified marks them stale. Point lists
 * come from m_Generator's TrackPath segments between consecutive route cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinder {
    /// <summary>
    /// Must be set before UpdatePaths or GetPath, which read its RealNeighbours and its TrackPath
    /// segments.
    /// </summary>
    public TrackGenerator m_Generator;
    private List<List<GridCell>> m_AllPaths = new List<List<GridCell>>();

    /// <summary>
    /// Flipped by every FindLoop call, so successive regions are traced favouring opposite sides.
    /// </summary>
    private bool m_PullRight = false;
    private bool m_PathsUpdated;

    private GridCell m_CellToReADD;

    public PathFinder() {

    }

    public void DrawGizmos() {
        Gizmos.color = Color.cyan;
        foreach (List<GridCell> path in m_AllPaths) {
            foreach (GridCell cell in path) {
                Gizmos.DrawSphere(cell.worldPos, 1f);
            }
        }
    }
    /// <summary>
    /// Returns the first stored route containing a cell equal to i_Cell by coordinate, or null if
    /// there is none or the routes are stale.
    /// </summary>
    public List<GridCell> PathContainsCell(GridCell i_Cell) {
        if (m_PathsUpdated) {
            foreach (List<GridCell> path in m_AllPaths) {
                if (path.Contains(i_Cell))
                    return path;
            }
        }
        return null;
    }
    public void PathsModified() {
        m_PathsUpdated = false;
    }

    /// <summary>
    /// The whole region of each unvisited track cell is marked visited, so no other cell of that
    /// region seeds a second trace. The seed also serves as the reference position for the trace.
    /// Routes with fewer than two cells are dropped.
    /// </summary>
    public void UpdatePaths(GridCell[,] i_AllNodes) {
        m_AllPaths.Clear();
        List<GridCell> visited = new List<GridCell>();
        for (int x = 0; x < i_AllNodes.GetLength(0); x++) {
            for (int y = 0; y < i_AllNodes.GetLength(1); y++) {
                GridCell current = i_AllNodes[x, y];
                if (current.m_Type == GridType.Track && !visited.Contains(current)) {
                    visited.AddRange(UpdateRegion(current));
                    List<GridCell> path = ExtractGridPath(current, current);
                    if (path.Count > 1) {
                        m_AllPaths.Add(path);
                    }
                }
            }
        }
        m_PathsUpdated = true;
    }

    /// <summary>
    /// PathInfo is a struct, so each branch sets both fields. m_Count is the route's grid cell
    /// count, not its point count.
    /// </summary>
    public PathInfo GetPath(GridCell i_Cell) {
        PathInfo info;
        if (!m_PathsUpdated) {
            Debug.LogError("UpdatePaths must be called before any other method");
            info.m_PointPath = null;
            info.m_Count = 0;
            return info;
        }

        if (i_Cell == null) {
            info.m_PointPath = new List<Vector3>();
            info.m_Count = 0;
            return info;
        }

        // The route owning the cell nearest i_Cell by squared grid distance wins, and on a tie the
        // route met first keeps it.
        List<GridCell> target = null;
        int shortestDistance = int.MaxValue;
        foreach (List<GridCell> path in m_AllPaths) {
            foreach (GridCell cell in path) {
                int distance = Cell.SqrDistance(cell.pos, i_Cell.pos);
                if (distance < shortestDistance) {
                    target = path;
                    shortestDistance = distance;
                }
            }
        }
        if (target != null) {
            List<Vector3> finalPath = ExtractVectorPath(target);
            // The same instance at both ends marks a closed loop from LoopNeighbours. The points
            // are then rotated to begin nearest i_Cell's world position: with 10 points and the
            // nearest at index 3, the order becomes 3..9, 0..2. An empty list leaves the index at
            // -1 and is not rotated.
            if (target[0] == target[target.Count -1]) {
                int closestPointIndex = -1;
                float closestPointDist = int.MaxValue;
                for (int i = 0; i < finalPath.Count; i++) {
                    float tempDist = Vector3.SqrMagnitude(finalPath[i] - i_Cell.worldPos);
                    if (tempDist < closestPointDist) {
                        closestPointDist = tempDist;
                        closestPointIndex = i;
                    }
                }
                if (closestPointIndex != -1) {
                    List<Vector3> temporaryPoints = finalPath.GetRange(0, closestPointIndex);
                    finalPath.RemoveRange(0, closestPointIndex);
                    finalPath.AddRange(temporaryPoints);
                }
            }

            info.m_PointPath = finalPath;
            info.m_Count = target.Count;
        }
        else {
            info.m_PointPath = new List<Vector3>();
            info.m_Count = 0;
        }
        return info;
    }
    /// <summary>
    /// Breadth-first flood from i_Cell that overwrites each reached cell's m_Neighbours with the
    /// generator's current RealNeighbours; the later searches read only this cache. Returns all
    /// reached cells, i_Cell included.
    /// </summary>
    private List<GridCell> UpdateRegion(GridCell i_Cell) {
        List<GridCell> temporaryVisited = new List<GridCell>();
        List<GridCell> process = new List<GridCell>() { i_Cell };
        while (process.Count > 0) {
            GridCell current = process[0];
            temporaryVisited.Add(current);
            process.RemoveAt(0);
            current.m_Neighbours = m_Generator.RealNeighbours(current.x, current.y);
            foreach (GridCell neighbour in current.m_Neighbours) {
                if (!temporaryVisited.Contains(neighbour) && !process.Contains(neighbour)) {
                    process.Add(neighbour);
                }
            }
        }
        return temporaryVisited;
    }

    /// <summary>
    /// For the first two remaining cells, each generator TrackPath is asked for the points between
    /// them. One that answers is asked again for the following pairs until it fails, and then the
    /// next path is tried. If none answers, the first cell's world position is used. Each pass
    /// drops at least one cell, so the loop ends, and the last cell is never added by itself.
    /// </summary>
    private List<Vector3> ExtractVectorPath(List<GridCell> i_GridPath) {
        List<Vector3> result = new List<Vector3>();
        List<GridCell> copyPath = new List<GridCell>(i_GridPath);

        while (copyPath.Count > 1) {
            bool pointsAdded = false;
            if (!pointsAdded) {
                foreach (TrackPath path in m_Generator.m_AllPaths) {
                    List<Vector3> next = null;
                    do {
                        next = path.GetPathBetweenPoints(copyPath[0], copyPath[1]);
                        if (next != null) {
                            pointsAdded = true;
                            result.AddRange(next);
                            copyPath.RemoveAt(0);
                        }
                    }
                    while (next != null && copyPath.Count > 1);
                    if (copyPath.Count <= 1) {
                        break;
                    }
                }
            }
            if (!pointsAdded) {
                result.Add(copyPath[0].worldPos);
                copyPath.RemoveAt(0);
            }
        }
        return result;
    }

    private GridCell ClosestCell(GridCell i_Cell) {
        GridCell target = null;
        int shortestDistance = int.MaxValue;
        foreach (GridCell cell in m_Generator.m_TrackCells) {
            int distance = GridCell.SqrDistance(cell, i_Cell);
            if (distance < shortestDistance) {
                target = cell;
                shortestDistance = distance;
            }
        }
        return target;
    }
    /// <summary>
    /// An empty loop result means no loop was found, so the longest dead-end chain is used instead.
    /// </summary>
    private List<GridCell> ExtractGridPath(GridCell i_StartNode, GridCell i_OriginalPosition) {
        List<GridCell> final = FindLoop(i_StartNode, i_OriginalPosition);
        if (final.Count == 0) {
            final = FindLace(i_StartNode, i_OriginalPosition);
        }
        return final;
    }
    private List<GridCell> FindLoop(GridCell i_StartNode, GridCell i_HorsePosition) {
        m_PullRight = !m_PullRight;
        // The trace starts at the region cell farthest from the reference position, with a new
        // cell mirrored through it as the previous step. Reference (2,3) and farthest (7,5) give
        // (12,7), so the first heading, farthest minus previous, is (-5,-2), pointing back toward
        // the reference. The mirrored cell still compares equal to any grid cell at that
        // coordinate.
        GridCell furthest = FurthestPoint(i_HorsePosition, i_StartNode);
        GridCell start = new GridCell(furthest.x - (i_HorsePosition.x - furthest.x), furthest.y - (i_HorsePosition.y - furthest.y));
        return LoopNeighbours(start, furthest);
    }

    /// <summary>
    /// Breadth-first over the cached m_Neighbours. Returns the reached cell with the largest
    /// squared distance to i_OriginalPosition, keeping the earlier one on ties, or i_Root when no
    /// cell is farther than 0.
    /// </summary>
    private GridCell FurthestPoint(GridCell i_OriginalPosition, GridCell i_Root) {
        List<GridCell> temporaryVisited = new List<GridCell>();
        List<GridCell> process = new List<GridCell>() { i_Root };
        GridCell final = i_Root;
        int finalDistance = 0;

        while (process.Count > 0) {
            GridCell current = process[0];
            temporaryVisited.Add(current);
            process.RemoveAt(0);
            foreach (GridCell neighbour in current.m_Neighbours) {
                if (!temporaryVisited.Contains(neighbour) && !process.Contains(neighbour)) {
                    process.Add(neighbour);
                }
            }
            int distance = GridCell.SqrDistance(i_OriginalPosition, current);
            if (distance > finalDistance) {
                finalDistance = distance;
                final = current;
            }
        }
        return final;

    }

    /// <summary>
    /// Depth-first walk in which process is the trail and followedPath maps each trail cell to the
    /// cell it was entered from, so GetNeighbour knows the heading. Cells that lead nowhere are
    /// popped, so the walk backs up, and gathered in ignoreCells. An empty result means the trail
    /// never returned to i_Current.
    /// </summary>
    private List<GridCell> LoopNeighbours(GridCell i_Previous, GridCell i_Current) {
        Dictionary<GridCell, GridCell> followedPath = new Dictionary<GridCell, GridCell>() { { i_Current, i_Previous } };
        List<GridCell> ignoreCells = new List<GridCell>();
        List<GridCell> process = new List<GridCell>() { i_Current };

        while (process.Count > 0) {
            GridCell current = process[process.Count - 1];
            GridCell next = GetNeighbour(followedPath[current], current, ignoreCells, m_PullRight);

            if (next == null) {
                process.RemoveAt(process.Count - 1);
                if (!ignoreCells.Contains(current))
                    ignoreCells.Add(current);
                continue;
            }
            // Reaching the start again closes the loop. A stem walked out and back shows up
            // mirrored at both ends, and matching is the last index where the two ends still
            // agree. For A,B,C,D,E,C,B,A it is 2, so two cells go from each end, leaving C,D,E,C.
            // == compares instances here.
            if (process[0] == next) {
                process.Add(next);
                int matching = 0;
                for (int i = 0; i < process.Count / 2; i++) {
                    if (process[i] == process[process.Count - i - 1]) {
                        matching = i;
                    }
                    else break;
                }
                process.RemoveRange(process.Count - matching, matching);
                process.RemoveRange(0, matching);
                return process;
            }
            followedPath[next] = current;
            process.Add(next);
        }
        return new List<GridCell>();
    }
    /// <summary>
    /// Picks the unignored neighbour with the smallest angle, which is the rotation about the
    /// vertical axis from the heading (i_Cell minus i_Prev) to the vector from the neighbour back
    /// to i_Cell. Straight on is 180 and turns toward one side fall below it, so the sharpest turn
    /// toward that side wins. i_PullRight uses 360 minus the angle to favour the other side. i_Cell
    /// and i_Prev are ignored only during this call. Returns null when every neighbour is ignored.
    /// </summary>
    private GridCell GetNeighbour(GridCell i_Prev, GridCell i_Cell, List<GridCell> i_Ignore, bool i_PullRight) {
        Vector3 direction = new Vector3(i_Cell.x - i_Prev.x, 0f, i_Cell.y - i_Prev.y);
        i_Ignore.Add(i_Cell);
        i_Ignore.Add(i_Prev);
        GridCell nextNeighbour = null;
        float lowestAngle = float.MaxValue;
        foreach (GridCell neighbour in i_Cell.m_Neighbours) {
            if (!i_Ignore.Contains(neighbour)) {
                Vector3 neighbourDirection = new Vector3(i_Cell.x - neighbour.x, 0f, i_Cell.y - neighbour.y);
                float angle;
                // Exactly opposite diagonal vectors, meaning straight on along a diagonal, are set
                // to 180 directly.
                if (direction.x != neighbourDirection.x && direction.z != neighbourDirection.z && direction + neighbourDirection == Vector3.zero) {
                    angle = 180f;
                }
                else {
                    angle = Quaternion.FromToRotation(direction, neighbourDirection).eulerAngles.y;
                }
                if (i_PullRight)
                    angle = 360f - angle;
                if (angle < lowestAngle) {
                    lowestAngle = angle;
                    nextNeighbour = neighbour;
                }
            }
        }
        i_Ignore.Remove(i_Cell);
        i_Ignore.Remove(i_Prev);
        return nextNeighbour;
    }

    /// <summary>
    /// Keeps the longest chain traced from any dead end of the region, the first one on ties, and
    /// reverses it when needed so the end nearer i_HorsePosition comes first. A region with no dead
    /// ends gives an empty list.
    /// </summary>
    private List<GridCell> FindLace(GridCell i_StartNode, GridCell i_HorsePosition) {
        List<GridCell> ends = FindAllDeadEnds(i_StartNode);
        List<GridCell> final = new List<GridCell>();
        foreach (GridCell end in ends) {
            List<GridCell> longer = FindLongestLace(end);
            if (longer.Count > final.Count) {
                final = longer;
            }
        }
        if (final.Count == 0) {
            return new List<GridCell>();
        }
        if (GridCell.SqrDistance(i_HorsePosition, final[0]) > GridCell.SqrDistance(i_HorsePosition, final[final.Count - 1])) {
            final.Reverse();
        }
        return final;
    }

    /// <summary>
    /// Iterative depth-first search from the dead end i_Current, in which the top of the stack
    /// either pushes its first unvisited neighbour or is popped. followedPath and
    /// followedPathLength hold each cell's parent and depth in that search tree. Dead ends are
    /// compared by their parent's depth, which ranks them the same way their own depth would. The
    /// winner is rebuilt back to the root, whose parent is null, giving a list from root to dead
    /// end.
    /// </summary>
    private List<GridCell> FindLongestLace(GridCell i_Current) {
        Dictionary<GridCell, GridCell> followedPath = new Dictionary<GridCell, GridCell>() { { i_Current, null } };
        Dictionary<GridCell, int> followedPathLength = new Dictionary<GridCell, int>() { { i_Current, 0 } };

        GridCell longest = null;
        int longestLength = 0;

        List<GridCell> visited = new List<GridCell>();
        List<GridCell> temporaryVisited = new List<GridCell>() { i_Current };
        while (temporaryVisited.Count > 0) {
            GridCell current = temporaryVisited[temporaryVisited.Count - 1];
            visited.Add(current);
            bool newPathFound = false;
            foreach (GridCell neighbour in current.m_Neighbours) {
                if (!visited.Contains(neighbour)) {
                    followedPath[neighbour] = current;
                    followedPathLength[neighbour] = followedPathLength[current] + 1;
                    if (neighbour.m_Neighbours.Count == 1) {
                        if (followedPathLength[current] > longestLength || longest == null) {
                            longestLength = followedPathLength[current];
                            longest = neighbour;
                        }
                    }
                    temporaryVisited.Add(neighbour);
                    newPathFound = true;
                    break;
                }
            }
            if (!newPathFound) {
                temporaryVisited.Remove(current);
            }
        }
        if (longest == null) {
            return new List<GridCell>();
        }

        List<GridCell> finalPath = new List<GridCell>();
        GridCell previous = longest;
        while (previous != null) {
            finalPath.Insert(0, previous);
            previous = followedPath[previous];
        }

        return finalPath;
    }

    /// <summary>
    /// Breadth-first over the cached m_Neighbours, collecting cells with exactly one neighbour; an
    /// isolated cell has none and is not collected.
    /// </summary>
    private List<GridCell> FindAllDeadEnds(GridCell i_Current) {
        List<GridCell> deadEnds = new List<GridCell>();
        List<GridCell> visited = new List<GridCell>();
        List<GridCell> temporaryVisited = new List<GridCell>() { i_Current };
        while (temporaryVisited.Count > 0) {
            GridCell current = temporaryVisited[0];
            visited.Add(current);
            temporaryVisited.RemoveAt(0);
            if (current.m_Neighbours.Count == 1) {
                deadEnds.Add(current);
            }
            foreach (GridCell node in current.m_Neighbours) {
                if (!visited.Contains(node) && !temporaryVisited.Contains(node)) {
                    temporaryVisited.Add(node);
                }
            }
        }
        return deadEnds;
    }
}
