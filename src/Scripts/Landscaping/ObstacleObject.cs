/*
 * A single-cell obstacle that must sit on a track and face along it. CheckCellRotation accepts a
 * cell only when InPath finds a suitable path through it and that path gives a tangent there.
 * CanBePlaced stores that tangent in m_CurrentTangent, and Moving and FinishedMoving use it to
 * rotate the obstacle. Drop handling follows DecorObject, except that any obstacle already
 * recorded on the target cell is removed first.
 */
using System;
using RenneVan;
using UnityEngine;

public class ObstacleObject : LandscapingObject<ObstacleDatas.Data>
{
    [Range(0f, 2f)]
    public float m_HeightValue = 1f;

    /// <summary>
    /// Written as a side effect of CanBePlaced during each drag step, and read by Moving in the
    /// same step.
    /// </summary>
    private Vector3 m_CurrentTangent;

    protected override void Awake()
    {
        base.Awake();
        this.m_DragState = InteractionState.PlacingObstacles;
        this.m_Layer = "Obstacle";
    }

    public override void SetPosition(Cell i_Cell)
    {
        base.SetPosition(i_Cell);
        base.transform.position = Singleton<GridController>.Instance.CellToWorldPos(i_Cell);
        // Faces +x unless a tangent is found for the cell.
        Vector3 forward = Vector3.right;
        CheckCellRotation(i_Cell, ref forward);
        base.transform.rotation = Quaternion.LookRotation(forward);
    }

    protected override bool CanBePlaced(Cell i_Cell)
    {
        // Placement and rotation come from the same check, so a valid cell always leaves a tangent
        // in m_CurrentTangent.
        return CheckCellRotation(i_Cell, ref m_CurrentTangent);
    }

    protected override void StartMoving(bool i_WasPlaced)
    {
        if (i_WasPlaced)
        {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_item_snaptofinger, null);
            Singleton<LandscapingManager>.Instance.RemoveObstacle(this.m_OriginalCell, false);
            Singleton<GridController>.Instance.ChangeCellFeedback(true);
            Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDragStart, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
        }
    }

    protected override void Moving(Cell i_Cell, DropState i_DropState)
    {
        this.m_TempCells.Clear();
        // Rotation only follows Able positions, so over invalid cells the obstacle keeps its last
        // valid facing.
        if (i_DropState == DropState.Able)
        {
            base.transform.rotation = Quaternion.LookRotation(this.m_CurrentTangent);
        }
        // The footprint is always this one cell.
        this.m_TempCells.Add(i_Cell);
        Singleton<LandscapingGrid>.Instance.SetTemporaryCells(this.m_TempCells, i_DropState != DropState.Able, true);
    }

    protected override void FinishedMoving(Cell i_Cell, DropState i_DropState)
    {
        DeleteButton.ResetPointer();
        switch (i_DropState)
        {
            case DropState.Able:
                // Any obstacle already recorded on the target cell is removed before this one is
                // added.
                if (Singleton<GridController>.Instance.HasObstacle(i_Cell))
                {
                    Singleton<LandscapingManager>.Instance.RemoveObstacle(i_Cell, true);
                }
                base.transform.position = Singleton<GridController>.Instance.CellToWorldPos(i_Cell);
                Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDrop, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
                Singleton<LandscapingManager>.Instance.AddObstacle(this, m_Data, i_Cell);
                if (this.m_Data.m_SFX != "NONE")
                {
                    Singleton<AudioManager>.Instance.Play(this.m_Data.m_SFX, null);
                }
                // For a new obstacle m_WasPlaced is still false here, because the base sets it
                // after FinishedMoving, so only moved obstacles refresh their rotation.
                if (this.m_WasPlaced)
                {
                    this.m_OriginalCell = i_Cell;
                    if (CheckCellRotation(i_Cell, ref m_CurrentTangent))
                    {
                        base.transform.rotation = Quaternion.LookRotation(this.m_CurrentTangent);
                    }
                }
                break;
            case DropState.Replace:
                base.transform.position = Singleton<GridController>.Instance.CellToWorldPos(this.m_OriginalCell);
                Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDrop, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
                Singleton<LandscapingManager>.Instance.AddObstacle(this, m_Data, this.m_OriginalCell);
                // The tangent is recomputed for the original cell, because m_CurrentTangent holds
                // the value for the last dragged cell.
                if (CheckCellRotation(this.m_OriginalCell, ref this.m_CurrentTangent))
                {
                    base.transform.rotation = Quaternion.LookRotation(this.m_CurrentTangent);
                }
                if (this.m_Data.m_SFX != "NONE")
                {
                    Singleton<AudioManager>.Instance.Play(this.m_Data.m_SFX, null);
                }
                break;
            case DropState.Delete:
                // False when dropped on the delete button, true when a new obstacle was dropped
                // off a valid track cell.
                if (!this.m_InvalidPlacementDelete)
                {
                    Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_obstacle_recycle, null);
                    if (LandscapingObject<ObstacleDatas.Data>.m_OnReturnItem != null)
                    {
                        LandscapingObject<ObstacleDatas.Data>.m_OnReturnItem();
                    }
                }
                else
                {
                    Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_obstacle_invalidplacement, null);
                    Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDragStart, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
                }
                // Only a previously placed obstacle has a manager entry to remove and counts as a
                // modification.
                if (this.m_WasPlaced)
                {
                    Singleton<LandscapingManager>.Instance.RemoveObstacle(this.m_OriginalCell, true);
                    this.RemoveObject();
                    if (Singleton<LandscapingManager>.Instance.m_OnObjectModification != null)
                    {
                        Singleton<LandscapingManager>.Instance.m_OnObjectModification(1);
                        return;
                    }
                }
                else
                {
                    this.RemoveObject();
                }
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Asks only whether the cell lies on a usable path, without needing a tangent.
    /// </summary>
    public static bool CanPlaceRotation(int i_X, int i_Y)
    {
        return InPath(Singleton<GridController>.Instance.GetCell(i_X, i_Y)) != null;
    }

    public static bool CheckCellRotation(Cell i_Cell, ref Vector3 i_Tangent)
    {
        return CheckCellRotation(Singleton<GridController>.Instance.GetCell(i_Cell), ref i_Tangent);
    }

    public static bool CheckCellRotation(GridCell i_Cell, ref Vector3 i_Tangent)
    {
        TrackPath trackPath = InPath(i_Cell);
        // The tangent is written only when a path is found, and the path's GetTangentAtPoint
        // decides the result.
        return trackPath != null && trackPath.GetTangentAtPoint(i_Cell, ref i_Tangent);
    }

    /// <summary>
    /// Rejects a cell when there are no paths, the cell is null or not Track, there are obstacles
    /// within the radius, or it does not have more than one neighbour. Otherwise it returns
    /// whatever GetUniquePathContaining gives.
    /// </summary>
    private static TrackPath InPath(GridCell i_Cell)
    {
        if (Singleton<GridController>.Instance.NumberOfPaths() == 0 || i_Cell == null || i_Cell.m_Type != GridType.Track)
        {
            return null;
        }
        if (Singleton<GridController>.Instance.CheckForObstaclesInRadius(i_Cell))
        {
            return null;
        }
        if (!Singleton<GridController>.Instance.CheckIfMoreThanOneNeighbor(i_Cell))
        {
            return null;
        }
        return Singleton<GridController>.Instance.GetUniquePathContaining(i_Cell);
    }

    public override void RemoveObject()
    {
        base.RemoveObject();
    }
}
