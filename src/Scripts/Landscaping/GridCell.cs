/*
 * Holds a grid coordinate together with its world position, type, obstacle flag and neighbour
 * list. Every SetPos asks the GridController singleton for the world position, so that singleton
 * must exist before any GridCell is built. Equality and hashing go by coordinate only.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridCell {
    private Cell m_Cell;
    private Vector3 m_WorldPos;
    public GridType m_Type;
    public bool m_HasObstacle = false;
    public List<GridCell> m_Neighbours = new List<GridCell>();

    public GridCell() {
        SetPos(new Cell());
    }
    public GridCell(int i_X, int i_Y) {
        SetPos(i_X, i_Y);
    }
    public GridCell(Cell i_Cell) {
        SetPos(i_Cell);
    }
    public int x {
        get { return m_Cell.x; }
    }
    public int y {
        get { return m_Cell.y; }
    }
    public Cell pos {
        get { return m_Cell; }
    }
    public Vector3 worldPos {
        get { return m_WorldPos; }
    }

    public void SetPos(int i_X, int i_Y) {
        m_Cell = new Cell(i_X, i_Y);
        m_WorldPos = Singleton<GridController>.Instance.CellToWorldPos(m_Cell);
    }
    public void SetPos(Cell i_Cell) {
        m_Cell = i_Cell;
        m_WorldPos = Singleton<GridController>.Instance.CellToWorldPos(m_Cell);
    }
    public void AddNeighbour(GridCell trackCell) {
        if (!m_Neighbours.Contains(trackCell))
            m_Neighbours.Add(trackCell);
    }

    public static int SqrDistance(GridCell i_A, GridCell i_B) {
        return Cell.SqrDistance(i_A.m_Cell, i_B.m_Cell);
    }

    /// <summary>
    /// Equality and hash use only the coordinate, so List.Contains, Remove and dictionary lookups
    /// treat two instances at the same cell as one. == is not overloaded, so it still compares
    /// instances.
    /// </summary>
    public override bool Equals(object obj) {
        GridCell target = (GridCell) obj;
        return target != null && this.m_Cell.Equals(target.m_Cell);
    }
    public override int GetHashCode() {
        return m_Cell.GetHashCode();
    }
    public override string ToString() {
        return "TrackCell : {" + m_Cell.x + " : " + m_Cell.y + "}";
    }
}
