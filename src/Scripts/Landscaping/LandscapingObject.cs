/*
 * A generic base for pieces the player drags onto the landscaping grid. Awake wires FingerInput
 * press, release and drag events. PointerDown calls StartMoving, then Drag. Drag moves the object
 * to the physics raycast hit, turns that into a cell through GetPositionOffset, works out a
 * DropState and calls Moving. Release runs DragEnd, which calls FinishedMoving and records the
 * cell on a successful drop. m_CanDrag follows the manager's interaction state compared with
 * m_DragState, and subclasses supply the placement test and the three move hooks.
 */
using System;
using System.Collections.Generic;
using ZenviTro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(FingerInput))]
public abstract class LandscapingObject<T> : MonoBehaviour where T : LandscapingData
{
    /// <summary>
    /// While dragging, the scale is Vector3.one plus this value times the camera zoom; a zoom of
    /// 0.5 with the default gives 1.5.
    /// </summary>
    public Vector3 m_ZoomFullScale = Vector3.one;

    protected T m_Data;
    protected Cell m_OriginalCell;
    protected string m_Layer;
    protected InteractionState m_DragState;
    protected bool m_WasPlaced;
    /// <summary>
    /// Stays true until the first StateChanged call arrives.
    /// </summary>
    private bool m_CanDrag = true;

    /// <summary>
    /// Called with true when a drag starts and false when it ends; RegisterObject attaches the
    /// landscaping window's EnableBlocker.
    /// </summary>
    public Action<bool> m_OnHandleBlocker;
    protected List<Cell> m_TempCells = new List<Cell>();
    private List<RaycastResult> m_RaycastResults = new List<RaycastResult>();
    protected bool m_IsDragging;
    protected bool m_InvalidPlacementDelete;
    /// <summary>
    /// Kept so that a focus loss or pause can end the drag with the last known pointer.
    /// </summary>
    private PointerEventData m_LastData;

    /// <summary>
    /// Static fields in a generic class are separate for each T, so decorations and obstacles each
    /// keep their own raycaster and m_OnReturnItem.
    /// </summary>
    private static PhysicsRaycaster m_PhysicsRaycaster = null;
    public static Action m_OnReturnItem;

    public T Data
    {
        get
        {
            return this.m_Data;
        }
    }

    protected virtual void Awake()
    {
        FingerInput input = base.GetComponent<FingerInput>();
        input.Down_Evt += this.PointerDown;
        input.Up_Evt += this.PointerUp;
        input.Drag_Evt += this.Drag;
        if (LandscapingObject<T>.m_PhysicsRaycaster == null)
        {
            LandscapingObject<T>.m_PhysicsRaycaster = UnityEngine.Object.FindObjectOfType<PhysicsRaycaster>();
        }
    }

    protected virtual void Start()
    {
        if (!Singleton<LandscapingManager>.Exists())
        {
            base.enabled = false;
            return;
        }
        Singleton<LandscapingManager>.Instance.m_OnStateChanged += this.StateChanged;

        this.RegisterObject();
    }

    protected virtual void Update()
    {
        if (this.m_IsDragging)
        {
            // The Update scaling only runs while dragging; DragEnd resets the scale to one.
            base.transform.localScale = Vector3.one + this.m_ZoomFullScale * Singleton<LandscapingCamera>.Instance.GetZoom();
        }
    }

    protected virtual void OnDestroy()
    {
        if (Singleton<WindowManager>.Exists())
        {
            LandscapingWindow landscapingWindow = (LandscapingWindow)Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.LandscapingWindow);
            if (landscapingWindow != null)
            {
                this.m_OnHandleBlocker -= landscapingWindow.EnableBlocker;
            }
        }
        if (Singleton<LandscapingManager>.Exists())
        {
            Singleton<LandscapingManager>.Instance.m_OnStateChanged -= this.StateChanged;
        }
    }

    public void RegisterObject()
    {
        LandscapingWindow landscapingWindow = (LandscapingWindow)Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.LandscapingWindow);
        if (landscapingWindow != null)
        {
            this.m_OnHandleBlocker += landscapingWindow.EnableBlocker;
        }
    }

    public virtual void RemoveObject()
    {
        Singleton<GameplayManager>.Instance.ChangeItemCount(this.m_Data, 1);
        UnityEngine.Object.Destroy(base.gameObject);
    }

    protected virtual void StateChanged(InteractionState i_Interaction, DrawState i_Draw)
    {
        // Dragging is allowed only in the interaction state that matches this piece's m_DragState.
        this.m_CanDrag = (i_Interaction == this.m_DragState);
    }

    public virtual void PointerDown(PointerEventData i_Data)
    {
        if (!this.m_CanDrag)
        {
            return;
        }
        if (this.m_OnHandleBlocker != null)
        {
            this.m_OnHandleBlocker(true);
        }
        // Lifts the object into the RenderOverUI layer while it is carried; SetToDefaultLayer
        // restores m_Layer on drop.
        HelperFunctions.SetLayerRecursive(base.transform, LayerMask.NameToLayer("RenderOverUI"));
        // StartMoving is told whether the piece was placed before this drag began.
        this.StartMoving(this.m_WasPlaced);
        // An immediate Drag snaps the object under the finger on the press itself.
        this.Drag(i_Data);
        this.m_IsDragging = true;
    }

    public void PointerUp(PointerEventData i_Data)
    {
        // Clears the dragging flag even when DragEnd returns early because dragging is not
        // allowed.
        this.m_IsDragging = false;
        this.DragEnd(i_Data);
    }

    public void Drag(PointerEventData i_Data)
    {
        if (!this.m_CanDrag)
        {
            return;
        }
        // Uses the current hit when it came from the physics raycaster. Otherwise, for example
        // over UI, it casts into the physics scene directly, and with no hit the position stays
        // unchanged.
        if (i_Data.pointerCurrentRaycast.module == LandscapingObject<T>.m_PhysicsRaycaster)
        {
            base.transform.position = i_Data.pointerCurrentRaycast.worldPosition;
        }
        else
        {
            this.m_RaycastResults.Clear();
            LandscapingObject<T>.m_PhysicsRaycaster.Raycast(i_Data, this.m_RaycastResults);
            if (this.m_RaycastResults.Count > 0)
            {
                base.transform.position = this.m_RaycastResults[0].worldPosition;
            }
        }
        Cell cell = Singleton<GridController>.Instance.WorldPosToCell(this.GetPositionOffset(base.transform.position));
        DropState dropState = this.GetState(i_Data, cell);
        this.m_LastData = i_Data;
        this.Moving(cell, dropState);
    }

    public void SetToDefaultLayer()
    {
        HelperFunctions.SetLayerRecursive(base.transform, LayerMask.NameToLayer(this.m_Layer));
    }

    public void DragEnd(PointerEventData i_Data)
    {
        if (!this.m_CanDrag)
        {
            return;
        }
        this.SetToDefaultLayer();
        Cell cell = Singleton<GridController>.Instance.WorldPosToCell(this.GetPositionOffset(base.transform.position));
        // The drop state is worked out again at the release position rather than reused from the
        // last Drag.
        DropState dropState = this.GetState(i_Data, cell);
        base.transform.localScale = Vector3.one;
        // FinishedMoving still sees the old m_OriginalCell and m_WasPlaced; they are updated only
        // below, and only for Able.
        this.FinishedMoving(cell, dropState);
        if (this.m_OnHandleBlocker != null)
        {
            this.m_OnHandleBlocker(false);
        }
        if (dropState == DropState.Able)
        {
            this.m_OriginalCell = cell;
            this.m_WasPlaced = true;
        }
        // Clears the temporary footprint highlight left by Moving.
        Singleton<LandscapingGrid>.Instance.ClearCells(true);
        Singleton<GridController>.Instance.ChangeCellFeedback(true);
    }

    private void OnApplicationFocus(bool i_Focus)
    {
        // Losing focus or pausing mid-drag ends the drag as a release, using the stored pointer
        // data.
        if (!i_Focus && this.m_IsDragging)
        {
            this.PointerUp(this.m_LastData);
        }
    }

    private void OnApplicationPause(bool i_Pause)
    {
        if (i_Pause && this.m_IsDragging)
        {
            this.PointerUp(this.m_LastData);
        }
    }

    /// <summary>
    /// The delete button has priority. Otherwise an unplaceable cell gives Replace, a snap-back,
    /// for a piece placed before, and Delete for a new piece.
    /// </summary>
    private DropState GetState(PointerEventData i_Data, Cell i_Cell)
    {
        DropState dropState = DropState.Able;
        if (DeleteButton.HasPointer(i_Data))
        {
            dropState = DropState.Delete;
            // FinishedMoving reads this flag to pick the sound and to decide whether
            // m_OnReturnItem fires.
            this.m_InvalidPlacementDelete = false;
        }
        else if (!this.CanBePlaced(i_Cell))
        {
            if (this.m_WasPlaced)
            {
                dropState = DropState.Replace;
            }
            else
            {
                dropState = DropState.Delete;
                this.m_InvalidPlacementDelete = true;
            }
        }
        return dropState;
    }

    /// <summary>
    /// No offset by default; DecorObject overrides this for multi-tile footprints.
    /// </summary>
    protected virtual Vector3 GetPositionOffset(Vector3 i_Position)
    {
        return i_Position;
    }

    protected abstract bool CanBePlaced(Cell i_GridCell);

    protected abstract void StartMoving(bool i_WasPlaced);

    protected abstract void Moving(Cell i_GridCell, DropState i_DropState);

    protected abstract void FinishedMoving(Cell i_GridCell, DropState i_DropState);

    /// <summary>
    /// i_Placed says whether the piece starts out already on the grid.
    /// </summary>
    public virtual void SetupObject(T i_Data, bool i_Placed = false)
    {
        this.m_Data = i_Data;
        this.m_WasPlaced = i_Placed;
    }

    /// <summary>
    /// Marks the piece as placed at i_Cell without any drag; subclasses also move the transform.
    /// </summary>
    public virtual void SetPosition(Cell i_Cell)
    {
        this.m_WasPlaced = true;
        this.m_OriginalCell = i_Cell;
    }

    public enum DropState
    {
        Able,
        Replace,
        Delete
    }
}
