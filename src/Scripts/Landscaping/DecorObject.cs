/*
 * A decoration that can be dragged onto the landscaping grid, can cover several tiles, and can
 * produce food from time to time. The base class runs the drag: PointerDown calls StartMoving,
 * each Drag calls Moving, and DragEnd calls FinishedMoving. FinishedMoving then registers the
 * decoration with LandscapingManager at the new cell, snaps it back to its old cell, or destroys
 * it. Once placed, Update counts down a random timer. When the timer runs out, CollectReady raises
 * a HUD food notification and sets m_NotificationPending, which freezes the countdown until a
 * FoodNotification collects the food. Static decorations, already in the scene, register
 * themselves one frame after Start using their inspector size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;

public class DecorObject : LandscapingObject<DecorationDatas.Data>
{
    /// <summary>
    /// Default bounds only; Start overwrites both with the LandscapingManager values.
    /// </summary>
    private float m_FoodTimerMinimumValueInSeconds = 15f;
    private float m_FoodTimerMaximumValueInSeconds = 60f;
    /// <summary>
    /// Seconds left until food is ready. It can go below zero, and a new value is drawn whenever
    /// m_InitiateRandom is set.
    /// </summary>
    private float m_FoodTimer;

    [HideInInspector]
    public bool m_InitiateRandom;
    [HideInInspector]
    public bool m_NotificationPending;

    /// <summary>
    /// Marks a decoration already in the scene rather than dragged in; RegisterSpecialCase
    /// registers it with the manager.
    /// </summary>
    public bool m_Static;
    public string m_IDStatic;
    /// <summary>
    /// Read only by GetOffsettedCellPosition, to turn a static decoration's centre cell into its
    /// first cell.
    /// </summary>
    public int m_SizeXIfStatic;
    public int m_SizeYIfStatic;

    /// <summary>
    /// Food ID meaning "produces nothing"; decorations with this ID never run the food timer.
    /// </summary>
    private string m_NoFoodID = "None";
    private FingerInput m_Input;
    private Vector3 m_ParentPosition;
    /// <summary>
    /// Records whether m_Input is currently registered with LandscapingCamera, so StateChanged
    /// never adds or removes it twice.
    /// </summary>
    private bool m_Subscribed;

    /// <summary>
    /// Invoked when the decoration is pressed; a pending FoodNotification adds its CollectFood
    /// here.
    /// </summary>
    public Action m_CollectFood;

    protected override void Awake()
    {
        base.Awake();
        // The base StateChanged allows dragging only while the manager state equals this value.
        this.m_DragState = InteractionState.PlacingDecorations;
        this.m_Layer = "Default";
    }

    protected override void Start()
    {
        // Without a manager the object is disabled, and base.Start is skipped, so it never
        // subscribes to state changes.
        if (!Singleton<LandscapingManager>.Exists())
        {
            base.enabled = false;
            return;
        }
        base.Start();
        this.m_FoodTimerMinimumValueInSeconds = Singleton<LandscapingManager>.Instance.m_FoodTimerMinimumValueInSeconds;
        this.m_FoodTimerMaximumValueInSeconds = Singleton<LandscapingManager>.Instance.m_FoodTimerMaximumValueInSeconds;
        this.m_InitiateRandom = true;
        this.m_Input = base.GetComponent<FingerInput>();
        base.StartCoroutine(this.RegisterSpecialCase());
    }

    private IEnumerator RegisterSpecialCase()
    {
        // Resumes on the next frame, after this frame's Start calls have run.
        yield return null;
        if (this.m_Static)
        {
            // The transform sits at the centre of the footprint, so it is converted back to the
            // footprint's first cell before registering.
            Singleton<LandscapingManager>.Instance.AddDecor(this, this.GetOffsettedCellPosition(base.transform.position));
        }
        yield break;
    }

    protected override void Update()
    {
        // The timer only runs for a placed decoration that has a food ID and no notification
        // waiting.
        if (this.m_WasPlaced && !this.m_NotificationPending && this.m_Data.m_IDFood != this.m_NoFoodID)
        {
            if (this.m_InitiateRandom)
            {
                // With bounds of 15 and 60, this gives a float between 15 and 60 seconds.
                this.m_FoodTimer = UnityEngine.Random.Range(this.m_FoodTimerMinimumValueInSeconds, this.m_FoodTimerMaximumValueInSeconds);
                this.m_InitiateRandom = false;
            }
            // If the timer has expired while dragging, or with no HUD window, it keeps falling and
            // the check is retried every frame.
            if (this.m_FoodTimer <= 0f && !this.m_IsDragging && HUDNotificationWindow.Instance != null)
            {
                this.CollectReady();
            }
            // The decrement comes after the check, so the notification fires on the first frame
            // that sees a value of zero or less.
            this.m_FoodTimer -= Time.deltaTime;
        }
        base.Update();
    }

    public override void PointerDown(PointerEventData i_Data)
    {
        // Food is collected before the base drag logic. That logic returns early when dragging is
        // not allowed, so a press still collects food outside decoration placement.
        this.CollectFood();
        base.PointerDown(i_Data);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void CollectReady()
    {
        if (this.m_Data == null || this.m_Data.m_IDFood == this.m_NoFoodID)
        {
            return;
        }
        Singleton<TutorialManager>.Instance.ShowTutorial(TutorialId.FOOD_READY, false, 0.2f, null);
        Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_food_ready, null);
        HUDNotificationWindow.Instance.AddFoodNotification(this);
        // Freezes the countdown in Update until the food is collected.
        this.m_NotificationPending = true;
    }

    private void CollectFood()
    {
        if (this.m_CollectFood != null)
        {
            this.m_CollectFood();
        }
    }

    protected override void StateChanged(InteractionState i_Interaction, DrawState i_Draw)
    {
        base.StateChanged(i_Interaction, i_Draw);
        // The input is removed from the camera during decoration placement and handed to it in
        // every other state; m_Subscribed keeps each transition one-shot.
        if (i_Interaction == InteractionState.PlacingDecorations)
        {
            if (this.m_Subscribed)
            {
                Singleton<LandscapingCamera>.Instance.RemoveInput(this.m_Input);
                this.m_Subscribed = false;
            }
        }
        else if (!this.m_Subscribed)
        {
            Singleton<LandscapingCamera>.Instance.SetInput(this.m_Input);
            this.m_Subscribed = true;
        }
    }

    public override void SetPosition(Cell i_Cell)
    {
        base.SetPosition(i_Cell);
        // Moves the object to the centre of its footprint rather than to the first cell.
        base.transform.position = this.GetOffsettedWorldPlacement(i_Cell);
    }

    /// <summary>
    /// Checks every cell of the footprint, extending +x and +y from i_GridCell. For example, a 2×3
    /// decoration at (4,5) checks x 4..5 and y 5..7. Any unavailable cell rejects the drop.
    /// </summary>
    protected override bool CanBePlaced(Cell i_GridCell)
    {
        Cell cell = new Cell();
        for (int i = 0; i < this.m_Data.m_TileSizeY; i++)
        {
            for (int j = 0; j < this.m_Data.m_TileSizeX; j++)
            {
                cell.x = i_GridCell.x + j;
                cell.y = i_GridCell.y + i;
                if (!Singleton<GridController>.Instance.IsCellAvailable(cell, true))
                {
                    return false;
                }
            }
        }
        return true;
    }

    protected override Vector3 GetPositionOffset(Vector3 i_Position)
    {
        // The inverse of GetOffsettedWorldPlacement: it shifts the dragged centre back by half a
        // tile per extra tile in −x and −z, to the first cell. With a tile size of 1 and a width
        // of 3, x moves by −1.
        return i_Position + Vector3.left * (GridController.m_TileSize / 2f) * (this.m_Data.m_TileSizeX - 1)
            + Vector3.back * (GridController.m_TileSize / 2f) * (this.m_Data.m_TileSizeY - 1);
    }

    protected override void StartMoving(bool i_WasPlaced)
    {
        if (i_WasPlaced)
        {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_item_snaptofinger, null);
            // Picking up a placed decoration removes it from the manager at its old cell;
            // FinishedMoving adds it back wherever it lands.
            Singleton<LandscapingManager>.Instance.RemoveDecor(this.m_OriginalCell, false);
            Singleton<GridController>.Instance.ChangeCellFeedback(true);
            Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDragStart, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
        }
    }

    protected override void Moving(Cell i_Cell, DropState i_DropState)
    {
        // Rebuilds the whole footprint each drag step. The second argument of SetTemporaryCells is
        // true whenever the drop would not be Able.
        this.m_TempCells.Clear();
        for (int i = 0; i < this.m_Data.m_TileSizeY; i++)
        {
            for (int j = 0; j < this.m_Data.m_TileSizeX; j++)
            {
                this.m_TempCells.Add(new Cell(j + i_Cell.x, i + i_Cell.y));
            }
        }
        Singleton<LandscapingGrid>.Instance.SetTemporaryCells(this.m_TempCells, i_DropState != DropState.Able, true);
    }

    /// <summary>
    /// Able registers the decoration at the new cell, Replace registers it again at m_OriginalCell,
    /// and Delete plays feedback and destroys it. m_OriginalCell and m_WasPlaced still hold their
    /// pre-drag values here, because the base updates them afterwards.
    /// </summary>
    protected override void FinishedMoving(Cell i_Cell, DropState i_DropState)
    {
        DeleteButton.ResetPointer();
        switch (i_DropState)
        {
            case DropState.Able:
                base.transform.position = this.GetOffsettedWorldPlacement(i_Cell);
                Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDrop, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
                Singleton<LandscapingManager>.Instance.AddDecor(this, this.m_Data, i_Cell);
                if (this.m_Data.m_SFX != "NONE")
                {
                    Singleton<AudioManager>.Instance.Play(this.m_Data.m_SFX, null);
                    return;
                }
                return;
            case DropState.Replace:
                base.transform.position = this.GetOffsettedWorldPlacement(this.m_OriginalCell);
                Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDrop, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
                Singleton<LandscapingManager>.Instance.AddDecor(this, this.m_Data, this.m_OriginalCell);
                if (this.m_Data.m_SFX != "NONE")
                {
                    Singleton<AudioManager>.Instance.Play(this.m_Data.m_SFX, null);
                    return;
                }
                return;
            case DropState.Delete:
                // False when dropped on the delete button, true when a never-placed piece was
                // dropped on a cell where it cannot go.
                if (!this.m_InvalidPlacementDelete)
                {
                    Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_obstacle_recycle, null);
                    if (LandscapingObject<DecorationDatas.Data>.m_OnReturnItem != null)
                    {
                        LandscapingObject<DecorationDatas.Data>.m_OnReturnItem();
                    }
                }
                else
                {
                    Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_obstacle_invalidplacement, null);
                    Singleton<FxManager>.Instance.SpawnFX(Singleton<LandscapingManager>.Instance.m_FXDragStart, 3f, base.transform.position, Quaternion.identity, 0, 0f, AudioID_Global.NONE, null);
                }
                // Only a previously placed decoration has a manager entry to remove and counts as
                // a modification.
                if (this.m_WasPlaced)
                {
                    Singleton<LandscapingManager>.Instance.RemoveDecor(this.m_OriginalCell, true);
                    this.RemoveObject();
                    if (Singleton<LandscapingManager>.Instance.m_OnObjectModification != null)
                    {
                        Singleton<LandscapingManager>.Instance.m_OnObjectModification(1);
                        return;
                    }
                }
                else
                {
                    // A decoration that was never placed has no manager entry, so it is only
                    // destroyed.
                    this.RemoveObject();
                }
                break;
            default:
                return;
        }
    }

    public override void RemoveObject()
    {
        base.RemoveObject();
    }

    private Vector3 GetOffsettedWorldPlacement(Cell i_Cell)
    {
        Vector3 position = Singleton<GridController>.Instance.CellToWorldPos(i_Cell);
        // With a width of 3 and a tile size of 2, x moves by +2, putting the object over the
        // middle of the three tiles.
        position.x += (this.m_Data.m_TileSizeX - 1) * GridController.m_TileSize / 2f;
        position.z += (this.m_Data.m_TileSizeY - 1) * GridController.m_TileSize / 2f;
        return position;
    }

    private Cell GetOffsettedCellPosition(Vector3 i_Position)
    {
        Cell cell = Singleton<GridController>.Instance.WorldPosToCell(i_Position);
        // Integer division: a size of 3 shifts by 1 and a size of 2 shifts by 0, so even sizes
        // keep the cell under the transform as the first cell.
        cell.x -= (this.m_SizeXIfStatic - 1) / 2;
        cell.y -= (this.m_SizeYIfStatic - 1) / 2;
        return cell;
    }
}
