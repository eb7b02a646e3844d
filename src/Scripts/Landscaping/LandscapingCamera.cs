/*
 * Moves a set of landscaping cameras, either orthographic or perspective. A one-finger drag pans
 * the view and a two-finger pinch zooms it, and releasing a pan leaves a decaying glide. A small
 * state machine decides what runs each frame. Normal handles touch, FollowHorse tracks m_Target,
 * and Transition eases back to the stored zoom; Unity's FixedUpdate and LateUpdate hand off to
 * whichever state is current. Every move is kept inside a box rotated 45° about Y, whose center
 * and size are blended between a min-zoom box and a max-zoom box by the zoom fraction. FingerInput
 * events fill the pointer list, and LandscapingManager state changes turn touch handling on or off
 * and pick the raycast layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using RenneVan;
using DRAVATRO_StateMachine;
 
/// <summary>
/// Singleton, so other code reaches it through Instance; the cameras in m_Cameras all get the same
/// zoom and moves, and the first counts as the main one.
/// </summary>
public class LandscapingCamera : Singleton<LandscapingCamera>
{
    public enum CameraType
    {
        Ortographic,
        Perspective
    }

	/// <summary>
	/// Read in Awake, Start and every zoom path, so it must be set before Awake; the bounds built
	/// in Start only fit the type chosen then.
	/// </summary>
	public LandscapingCamera.CameraType m_CameraType;

	[Header("Camera Interface Movements")]
	public float m_UIMoveSpeed = 5f;

	public float m_UIZoomSpeed = 5f;

	[Header("Movement")]
	public float m_ZoomSpeed = 0.5f;

	/// <summary>
	/// Orthographic size range; GetZoom maps it to 0..1, e.g. size 30 with range 10..50 gives 0.5.
	/// </summary>
	public float m_ZoomMin = 10f;

	public float m_ZoomMax = 50f;

	public float m_InitialZoom = 25f;

	public float m_ImpulseForce = 0.95f;

	public int m_ImpulseSpeed = 4;

	[Header("Zoom Perspective")]
	public float m_ZoomMinPerspective = 10f;

	public float m_ZoomMaxPerspective = 50f;

	public float m_InitialZoomPerspective = 25f;

	[HideInInspector]
	public float m_CurrentZoom = 10f;

	[Header("Follow")]
	public Transform m_Target;

	public Vector3 m_Offset;

	public float m_SmoothTime = 0.3f;

	public GameObject m_DummyRaycastY;

	public Vector3 m_OrientationRaycast;

	public LayerMask m_MaskRaycast;

	/// <summary>
	/// Orthographic size used while following, and restored as the target by
	/// SetCurrentZoomToRaceHeight.
	/// </summary>
	public float m_Zoom = 4f;

	public float m_Height;

	/// <summary>
	/// SmoothDamp velocities; ChangeState zeroes them so a new state starts without the old
	/// momentum.
	/// </summary>
	private Vector3 m_Velocity = Vector3.zero;

	private float m_SizeVelocity;

	[Header("Cameras")]
	public float m_OutsideVisible = 10f;

	public float m_OutsideVisiblePerspective = 20f;

	public Vector2 m_OffsetVisible;

	public Vector2 m_OffsetVisiblePerspective;

	public List<Camera> m_Cameras;

	public LayerMask m_DefaultRaycastMask;

	[Header("Input")]
	public FingerInput m_Input;

	[FollowEnum(typeof(InteractionState), 0)]
	public LayerMask[] m_Modes;

	/// <summary>
	/// Compared with sqrMagnitude, so the glide vector's length is capped at sqrt(2500) = 50.
	/// </summary>
	public const float m_MagnitudeMax = 2500f;

	public float m_ImpulseMultiplier = 0.05f;

	/// <summary>
	/// Starts false, so drags are ignored until the first StateChanged call; it is false only in
	/// TrackCreator.
	/// </summary>
	private bool m_UseTouchInput;

	/// <summary>
	/// Active drags in arrival order; index 0 pans, and indices 0 and 1 pinch.
	/// </summary>
	private List<PointerEventData> m_Pointers = new List<PointerEventData>();

	private List<RaycastResult> m_RaycastResults = new List<RaycastResult>();

	/// <summary>
	/// While false, the next one-finger frame only records m_PreviousPoint instead of moving, so
	/// the view doesn't jump on a new or remaining finger.
	/// </summary>
	private bool m_Moving;

	private bool m_Zooming;

	/// <summary>
	/// Screen-pixel distance between the two pinch fingers on the previous frame.
	/// </summary>
	private float m_PreviousDistance;

	/// <summary>
	/// World point under the panning finger last frame; GetWorldPos also returns it when nothing is
	/// hit, which yields a zero pan step.
	/// </summary>
	private Vector3 m_PreviousPoint;

	private Bounds m_CurrentBounds;

	private Bounds m_MinBounds;

	private Bounds m_MaxBounds;

	private PhysicsRaycaster m_PhysicsRaycaster;

	private StateMachine m_SM = new StateMachine();

	private Transform m_Transform;

	private bool m_DoImpulse;

	private Vector3 m_TotalImpulse;

	private Vector3 m_ImpulseDirection;

	private Vector3 m_LastMovementDeltas = Vector3.zero;

	/// <summary>
	/// Countdown between glide decay steps; DragStart and DragEnd reset it to 0 so the first decay
	/// comes at once.
	/// </summary>
	private float m_TimerMagnitude = 0.7f;

	public Camera MainCam
	{
		get
		{
			// Returns null on an empty list, and the orthographic follow path reads from it
			// without a check.
			if (this.m_Cameras.Count > 0)
			{
				return this.m_Cameras[0];
			}
			return null;
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.m_Transform = base.transform;
		this.m_PhysicsRaycaster = base.GetComponent<PhysicsRaycaster>();
		this.m_Input.BeginDrag_Evt += this.DragStart;
		this.m_Input.EndDrag_Evt += this.DragEnd;
		// Perspective cameras start at x = z = -20, at the initial height, with a fixed FOV and
		// fixed clip planes.
		if (this.m_CameraType == LandscapingCamera.CameraType.Perspective)
		{
			this.m_CurrentZoom = this.m_InitialZoomPerspective;
			foreach (Camera current in this.m_Cameras)
			{
				current.transform.position = new Vector3(-20f, this.m_CurrentZoom, -20f);
				current.orthographic = false;
				current.fieldOfView = 40f;
				current.nearClipPlane = 5f;
				current.farClipPlane = 100f;
				current.transparencySortMode = TransparencySortMode.Orthographic;
			}
		}
		else
		{
			this.m_CurrentZoom = this.m_InitialZoom;
			foreach (Camera current in this.m_Cameras)
			{
				current.orthographicSize = this.m_CurrentZoom;
			}
		}
		// Transition has no LateUpdate callback, so the machine must start in Normal for input to
		// work.
		this.InitiateStateMachine();
	}

	/// <summary>
	/// Adds handlers for another FingerInput, including PointerDown; pair it with RemoveInput on
	/// the same instance, or the handlers stay attached.
	/// </summary>
	public void SetInput(FingerInput i_Input)
	{
		i_Input.BeginDrag_Evt += this.DragStart;
		i_Input.EndDrag_Evt += this.DragEnd;
		i_Input.Down_Evt += this.PointerDown;
	}

	public void RemoveInput(FingerInput i_Input)
	{
		i_Input.BeginDrag_Evt -= this.DragStart;
		i_Input.EndDrag_Evt -= this.DragEnd;
		i_Input.Down_Evt -= this.PointerDown;
	}

	public enum States
	{
		Normal,
		FollowHorse,
		Transition
	}

	private void InitiateStateMachine()
	{
		this.m_SM.AddState((int)LandscapingCamera.States.Normal);
		this.m_SM.AddState((int)LandscapingCamera.States.FollowHorse);
		this.m_SM.AddState((int)LandscapingCamera.States.Transition);
		this.m_SM.AddCallback((int)LandscapingCamera.States.Normal, StateMachine.CallbackType.LATE_UPDATE, this.LateUpdateNormal);
		this.m_SM.AddCallback((int)LandscapingCamera.States.FollowHorse, StateMachine.CallbackType.LATE_UPDATE, this.LateUpdateFollow);
		// Transition runs on the physics step, while the other two states run in LateUpdate.
		this.m_SM.AddCallback((int)LandscapingCamera.States.Transition, StateMachine.CallbackType.FIXED_UPDATE, this.FixedUpdateTransition);
		this.m_SM.SetState((int)LandscapingCamera.States.Normal);
	}

	/// <summary>
	/// Builds the allowed camera boxes. Ortho example: grid 40×40, margin 10, zoom 10..30, aspect
	/// 1.5 gives a min box of (40, 0, 40) and a max box of 40+10−30 = 20 by 40+(10−30)×1.5 = 10.
	/// Zooming out shrinks the box, since more of the grid is already in view.
	/// </summary>
	private void Start()
	{
		float gridSizeX = GridController.m_TileSize * GridController.m_GridWidth;
		float gridSizeZ = GridController.m_TileSize * GridController.m_GridHeight;
		float minSizeX;
		float minSizeZ;
		float maxSizeX;
		float maxSizeZ;
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			minSizeX = gridSizeX + this.m_OutsideVisible - this.m_ZoomMin;
			minSizeZ = gridSizeZ + (this.m_OutsideVisible - this.m_ZoomMin) * ((float)Screen.width / (float)Screen.height);
			maxSizeX = gridSizeX + this.m_OutsideVisible - this.m_ZoomMax;
			maxSizeZ = gridSizeZ + (this.m_OutsideVisible - this.m_ZoomMax) * ((float)Screen.width / (float)Screen.height);
			this.m_MinBounds = new Bounds(new Vector3(this.m_OffsetVisible.x, this.m_Transform.position.y, this.m_OffsetVisible.y), new Vector3(minSizeX, 0f, minSizeZ));
			this.m_MaxBounds = new Bounds(new Vector3(this.m_OffsetVisible.x / 50f, this.m_Transform.position.y, this.m_OffsetVisible.y / 50f), new Vector3(maxSizeX, 0f, maxSizeZ));
		}
		else
		{
			minSizeX = gridSizeX + this.m_OutsideVisiblePerspective - this.m_ZoomMinPerspective / 10f;
			minSizeZ = gridSizeZ + (this.m_OutsideVisiblePerspective - this.m_ZoomMinPerspective / 10f) * ((float)Screen.width / (float)Screen.height);
			maxSizeX = gridSizeX + this.m_OutsideVisiblePerspective - this.m_ZoomMaxPerspective / 4f;
			maxSizeZ = gridSizeZ + (this.m_OutsideVisiblePerspective - this.m_ZoomMaxPerspective / 4f) * ((float)Screen.width / (float)Screen.height);
			// Perspective boxes are as tall as the height range and centred halfway up it, so
			// height is clamped along with x and z.
			this.m_MinBounds = new Bounds(new Vector3(this.m_OffsetVisiblePerspective.x / 2f, this.m_ZoomMinPerspective + (this.m_ZoomMaxPerspective - this.m_ZoomMinPerspective) / 2f, this.m_OffsetVisiblePerspective.y / 2f), new Vector3(minSizeX, this.m_ZoomMaxPerspective - this.m_ZoomMinPerspective, minSizeZ));
			this.m_MaxBounds = new Bounds(new Vector3(this.m_OffsetVisiblePerspective.x * 2f, this.m_ZoomMinPerspective + (this.m_ZoomMaxPerspective - this.m_ZoomMinPerspective) / 2f, this.m_OffsetVisiblePerspective.y * 2f), new Vector3(maxSizeX * 0.62f, this.m_ZoomMaxPerspective - this.m_ZoomMinPerspective, maxSizeZ * 0.62f));
		}
		// The working box starts from the current zoom fraction; later zoom changes must repeat
		// this blend before clamping.
		this.m_CurrentBounds = new Bounds(this.m_MinBounds.center, this.m_MinBounds.size);
		this.m_CurrentBounds.center = Vector3.Lerp(this.m_MinBounds.center, this.m_MaxBounds.center, this.GetZoom());
		this.m_CurrentBounds.size = Vector3.Lerp(this.m_MinBounds.size, this.m_MaxBounds.size, this.GetZoom());
		// PointerDown is hooked here rather than in Awake, next to the manager subscription that
		// OnDestroy removes.
		this.m_Input.Down_Evt += this.PointerDown;
		LandscapingManager.Instance.m_OnStateChanged += this.StateChanged;
	}

	/// <summary>
	/// Only changes the target zoom; Transition, or any later code reading m_CurrentZoom, does the
	/// actual move.
	/// </summary>
	public void SetCurrentZoomToRaceHeight()
	{
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			this.m_CurrentZoom = this.m_Zoom;
		}
		else
		{
			this.m_CurrentZoom = this.m_Height;
		}
	}

	public void ChangeState(LandscapingCamera.States i_State)
	{
		// Transition is refused while in Normal, so it can only be entered from FollowHorse or
		// Transition.
		if (i_State == LandscapingCamera.States.Transition && this.m_SM.CurrentState == (int)LandscapingCamera.States.Normal)
		{
			return;
		}
		this.m_SM.SetState((int)i_State);
		this.m_Velocity = Vector3.zero;
		this.m_SizeVelocity = 0f;
	}

	public override void OnDestroy()
	{
		// The manager may already be gone during teardown, so unsubscribe only while it still
		// exists.
		if (LandscapingManager.Exists())
		{
			LandscapingManager.Instance.m_OnStateChanged -= this.StateChanged;
		}
		base.OnDestroy();
	}

	private void StateChanged(InteractionState i_Interaction, DrawState i_Draw)
	{
		this.m_UseTouchInput = (i_Interaction != InteractionState.TrackCreator);
		// Swaps the layers the physics raycaster reports, per interaction mode.
		this.m_PhysicsRaycaster.eventMask = this.m_Modes[(int)i_Interaction];
	}

	public void ReleaseInputs()
	{
		// Drops the tracked drags but leaves m_Moving and m_Zooming as they are.
		this.m_Pointers.Clear();
	}

	public void Move(Vector2 i_Move)
	{
		// Rotates input 45° about Y to match the rotated bounds: (1,0) at speed 5 becomes (3.54,
		// 0, −3.54).
		Vector3 delta = Quaternion.Euler(0f, 45f, 0f) * new Vector3(i_Move.x, 0f, i_Move.y) * this.m_UIMoveSpeed;
		Vector3 position = this.m_Transform.position + delta;
		position = this.ClosestPoint(position);
		this.m_Transform.position = position;
	}

	public void SetZoom(float i_Percentage)
	{
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			// Mathf.Lerp clamps the percentage, so values outside 0..1 stop at the limits.
			this.m_CurrentZoom = Mathf.Lerp(this.m_ZoomMin, this.m_ZoomMax, i_Percentage);
			foreach (Camera current in this.m_Cameras)
			{
				current.orthographicSize = this.m_CurrentZoom;
			}
		}
		else
		{
			this.m_CurrentZoom = Mathf.Lerp(this.m_ZoomMinPerspective, this.m_ZoomMaxPerspective, i_Percentage);
			Vector3 zoomPosition = this.m_Transform.position;
			zoomPosition.y = this.m_CurrentZoom;
			// Slides the camera back along x and z by half the height change: rising from 25 to 35
			// shifts both by −5.
			zoomPosition += (Vector3.right * (zoomPosition.y - this.m_Transform.transform.position.y) * -0.5f + Vector3.forward * (zoomPosition.y - this.m_Transform.position.y) * -0.5f);
			// A lower camera counts as zooming in for the sound.
			if (this.m_Transform.position.y > zoomPosition.y)
			{
				this.HandleZoomSound(true);
			}
			else if (this.m_Transform.position.y < zoomPosition.y)
			{
				this.HandleZoomSound(false);
			}
			this.m_Transform.position = zoomPosition;
		}
		// Uses i_Percentage directly rather than GetZoom, then clamps the position to the new box.
		this.m_CurrentBounds.center = Vector3.Lerp(this.m_MinBounds.center, this.m_MaxBounds.center, i_Percentage);
		this.m_CurrentBounds.size = Vector3.Lerp(this.m_MinBounds.size, this.m_MaxBounds.size, i_Percentage);
		this.m_Transform.position = this.ClosestPoint(this.m_Transform.position);
	}

	/// <summary>
	/// Starts the sound for the current direction unless it is already playing, and stops the
	/// opposite one.
	/// </summary>
	public void HandleZoomSound(bool i_ZoomIn)
	{
		if (i_ZoomIn)
		{
			if (!AudioManager.Instance.IsPlaying(AudioID_Global.ui_zoom_in))
			{
				AudioManager.Instance.Play(AudioID_Global.ui_zoom_in, null);
			}
			if (AudioManager.Instance.IsPlaying(AudioID_Global.ui_zoom_out))
			{
				AudioManager.Instance.Stop(AudioID_Global.ui_zoom_out);
			}
		}
		else
		{
			if (!AudioManager.Instance.IsPlaying(AudioID_Global.ui_zoom_out))
			{
				AudioManager.Instance.Play(AudioID_Global.ui_zoom_out, null);
			}
			if (AudioManager.Instance.IsPlaying(AudioID_Global.ui_zoom_in))
			{
				AudioManager.Instance.Stop(AudioID_Global.ui_zoom_in);
			}
		}
	}

	public float GetZoom()
	{
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			return (this.m_CurrentZoom - this.m_ZoomMin) / (this.m_ZoomMax - this.m_ZoomMin);
		}
		// Perspective reads the real height, not the target, so during easing the fraction follows
		// the camera.
		return (this.m_Transform.position.y - this.m_ZoomMinPerspective) / (this.m_ZoomMaxPerspective - this.m_ZoomMinPerspective);
	}

	/// <summary>
	/// Turns the point +45° about the box center into the box frame, clamps it there, and turns it
	/// back by −45°. A point already inside is returned unchanged.
	/// </summary>
	private Vector3 ClosestPoint(Vector3 i_Position)
	{
		Vector3 position = i_Position;
		position -= this.m_CurrentBounds.center;
		position = Quaternion.AngleAxis(45f, Vector3.up) * position;
		position += this.m_CurrentBounds.center;
		if (!this.m_CurrentBounds.Contains(position))
		{
			position = this.m_CurrentBounds.ClosestPoint(position);
			position -= this.m_CurrentBounds.center;
			position = Quaternion.AngleAxis(-45f, Vector3.up) * position;
			position += this.m_CurrentBounds.center;
			return position;
		}
		return i_Position;
	}

	private void PointerDown(PointerEventData i_Data)
	{
		// Any press stops the glide; in FollowHorse it also hands control back to Normal, with
		// bounds and zoom reset for where the camera is.
		this.m_DoImpulse = false;
		if (this.m_SM.CurrentState == (int)LandscapingCamera.States.FollowHorse)
		{
			this.m_PreviousPoint = this.GetWorldPos(i_Data);
			this.m_CurrentBounds.center = Vector3.Lerp(this.m_MinBounds.center, this.m_MaxBounds.center, this.GetZoom());
			this.m_CurrentBounds.size = Vector3.Lerp(this.m_MinBounds.size, this.m_MaxBounds.size, this.GetZoom());
			this.SetCurrentZoomToRaceHeight();
			this.ChangeState(LandscapingCamera.States.Normal);
		}
	}

	public void DragStart(PointerEventData i_Data)
	{
		if (!this.m_UseTouchInput)
		{
			return;
		}
		// Zero makes the first decay step happen at once if a glide later runs.
		this.m_TimerMagnitude = 0f;
		if (this.m_Pointers.Count == 0)
		{
			this.m_Pointers.Add(i_Data);
		}
		else
		{
			this.m_Pointers.Add(i_Data);
			// With a second finger down, panning must reseed once the count drops back to one.
			this.m_Moving = false;
		}
		if (this.m_SM.CurrentState == (int)LandscapingCamera.States.FollowHorse)
		{
			this.m_PreviousPoint = this.GetWorldPos(this.m_Pointers[0]);
			this.m_CurrentBounds.center = Vector3.Lerp(this.m_MinBounds.center, this.m_MaxBounds.center, this.GetZoom());
			this.m_CurrentBounds.size = Vector3.Lerp(this.m_MinBounds.size, this.m_MaxBounds.size, this.GetZoom());
			this.SetCurrentZoomToRaceHeight();
			this.ChangeState(LandscapingCamera.States.Normal);
		}
	}

	public void DragEnd(PointerEventData i_Data)
	{
		if (LandscapingManager.Instance.GetInteractionState() == InteractionState.TrackCreator)
		{
			return;
		}
		int previousCount = this.m_Pointers.Count;
		if (this.m_Pointers.Contains(i_Data))
		{
			this.m_Pointers.Remove(i_Data);
		}
		// Glide comes from recent pan motion: deltas (2000,0,0) × 0.05 = (100,0,0), which the cap
		// cuts to length 50.
		this.m_TotalImpulse = this.m_LastMovementDeltas;
		this.m_TotalImpulse *= this.m_ImpulseMultiplier;
		if (this.m_TotalImpulse.sqrMagnitude >= m_MagnitudeMax)
		{
			this.m_TotalImpulse = this.m_TotalImpulse.normalized * Mathf.Sqrt(m_MagnitudeMax);
		}
		this.m_LastMovementDeltas = Vector3.zero;
		this.m_DoImpulse = true;
		this.m_TimerMagnitude = 0f;
		int currentCount = this.m_Pointers.Count;
		// If going from two fingers to one, both flags are false, so the remaining finger reseeds
		// its anchor and the pinch restarts cleanly.
		this.m_Moving = (currentCount == 1 && previousCount == 1);
		this.m_Zooming = (currentCount >= 2 && previousCount >= 2);
	}

	private void LateUpdateFollow()
	{
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			// Ortho follow: eases toward the target's x and z at its own height while easing the
			// size toward m_Zoom.
			Vector3 position = this.m_Target.position;
			position.y = base.transform.position.y;
			float size = Mathf.SmoothDamp(this.MainCam.orthographicSize, this.m_Zoom, ref this.m_SizeVelocity, this.m_SmoothTime);
			base.transform.position = Vector3.SmoothDamp(base.transform.position, position, ref this.m_Velocity, this.m_SmoothTime);
			foreach (Camera current in this.m_Cameras)
			{
				current.orthographicSize = size;
			}
			return;
		}
		Vector3 dummyPosition = Vector3.zero;
		dummyPosition.y = this.m_Height;
		this.m_DummyRaycastY.transform.position = dummyPosition;
		RaycastHit raycastHit;
		// Perspective follow: casts from the target along m_OrientationRaycast and eases each
		// camera toward the hit point; with no hit, the cameras stay put.
		if (Physics.Raycast(this.m_Target.position, this.m_OrientationRaycast, out raycastHit, 1000f, this.m_MaskRaycast))
		{
			foreach (Camera current in this.m_Cameras)
			{
				current.transform.position = Vector3.Lerp(current.transform.position, raycastHit.point, Time.deltaTime * 5f);
			}
		}
	}

	private void FixedUpdateTransition()
	{
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			foreach (Camera current in this.m_Cameras)
			{
				// m_SizeVelocity is shared by every camera in this loop.
				current.orthographicSize = Mathf.SmoothDamp(current.orthographicSize, this.m_CurrentZoom, ref this.m_SizeVelocity, this.m_SmoothTime * 1.5f);
			}
		}
		else
		{
			Vector3 zoomPosition = this.m_Transform.position;
			zoomPosition.y = this.m_CurrentZoom;
			zoomPosition += (Vector3.right * (zoomPosition.y - this.m_Transform.transform.position.y) * -0.5f + Vector3.forward * (zoomPosition.y - this.m_Transform.position.y) * -0.5f);
			foreach (Camera current in this.m_Cameras)
			{
				// In FixedUpdate, Time.deltaTime is the fixed step, so this eases by a fixed
				// fraction each physics tick.
				current.transform.position = Vector3.Lerp(current.transform.position, zoomPosition, Time.deltaTime * 3f);
			}
		}
		this.m_CurrentBounds.center = Vector3.Lerp(this.m_MinBounds.center, this.m_MaxBounds.center, this.GetZoom());
		this.m_CurrentBounds.size = Vector3.Lerp(this.m_MinBounds.size, this.m_MaxBounds.size, this.GetZoom());
		// Pulls the rig back into the box at up to 3 units per second.
		this.m_Transform.position = Vector3.MoveTowards(this.m_Transform.position, this.ClosestPoint(this.m_Transform.position), Time.deltaTime * 3f);
		// Normal resumes only once the rig is within 0.1 of its clamped spot and the zoom is
		// within 0.08 of the target.
		if (Vector3.Distance(this.m_Transform.position, this.ClosestPoint(this.m_Transform.position)) > 0.1f)
		{
			return;
		}
		if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
		{
			if (Mathf.Abs(this.m_Cameras[0].orthographicSize - this.m_CurrentZoom) < 0.08f)
			{
				this.ChangeState(LandscapingCamera.States.Normal);
			}
		}
		else if (Mathf.Abs(this.m_Transform.position.y - this.m_CurrentZoom) < 0.08f)
		{
			this.ChangeState(LandscapingCamera.States.Normal);
		}
		// While fingers are down, the target takes the current zoom, so the easing settles where
		// it is.
		if (this.m_Pointers.Count > 0)
		{
			if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
			{
				// Expects a Camera on this same object.
				this.m_CurrentZoom = this.m_Transform.GetComponent<Camera>().orthographicSize;
			}
			else
			{
				this.m_CurrentZoom = this.m_Transform.position.y;
			}
		}
	}

	private void LateUpdateNormal()
	{
		// Touch is off, for example in TrackCreator, so stale drags are dropped.
		if (!this.m_UseTouchInput && this.m_Pointers.Count > 0)
		{
			this.m_Pointers.Clear();
		}
		if (this.m_DoImpulse && this.m_TotalImpulse != Vector3.zero)
		{
			// Decays the glide by 0.92 per step; the timer is also reduced at the shared decrement
			// below, so it runs down at twice real time while gliding.
			if (this.m_TimerMagnitude <= 0f)
			{
				this.m_TotalImpulse *= 0.92f;
				this.m_TimerMagnitude = 0.08f + this.m_TimerMagnitude;
			}
			this.m_TimerMagnitude -= Time.deltaTime;
			// Lerping from p toward p + impulse by deltaTime moves impulse × deltaTime: 50 × 0.016
			// = 0.8 units per frame.
			this.m_Transform.position = Vector3.Lerp(this.m_Transform.position, this.m_Transform.position + this.m_TotalImpulse, Time.deltaTime);
		}
		// Old pan motion fades each frame, so only the last moments before release feed the glide.
		this.m_LastMovementDeltas *= 0.8f;
		this.m_TimerMagnitude -= Time.deltaTime;
		if (this.m_Pointers.Count == 1)
		{
			Vector3 worldPos = this.GetWorldPos(this.m_Pointers[0]);
			if (this.m_Moving)
			{
				Vector3 position = this.m_Transform.position;
				// Moves opposite to the finger's world motion: the finger going from (10,0,10) to
				// (12,0,10) moves the camera by (−2,0,0).
				Vector3 newPosition = position + (this.m_PreviousPoint - worldPos);
				newPosition = this.ClosestPoint(newPosition);
				newPosition.y = this.m_Transform.position.y;
				this.m_LastMovementDeltas += newPosition - position;
				this.m_Transform.position = newPosition;
				// worldPos was sampled before the move, so adding the camera shift keeps the same
				// ground point as the anchor: 12 − 2 = 10.
				this.m_PreviousPoint = worldPos + (newPosition - position);
			}
			else
			{
				this.m_Moving = true;
				this.m_PreviousPoint = worldPos;
			}
		}
		else if (this.m_Pointers.Count >= 2)
		{
			// A pinch cancels any glide.
			this.m_DoImpulse = false;
			this.m_TotalImpulse = Vector3.zero;
			if (this.m_Zooming)
			{
				// Screen positions of each finger's current raycast; shrinking distance gives a
				// positive delta, which zooms out.
				float distance = Vector3.Distance(this.m_Pointers[0].pointerCurrentRaycast.screenPosition, this.m_Pointers[1].pointerCurrentRaycast.screenPosition);
				float zoomDelta = (this.m_PreviousDistance - distance) * this.m_ZoomSpeed;
				if (this.m_CameraType == LandscapingCamera.CameraType.Ortographic)
				{
					this.m_CurrentZoom = Mathf.Clamp(this.m_CurrentZoom + zoomDelta, this.m_ZoomMin, this.m_ZoomMax);
					foreach (Camera current in this.m_Cameras)
					{
						current.orthographicSize = this.m_CurrentZoom;
					}
				}
				else
				{
					this.m_CurrentZoom = Mathf.Clamp(this.m_CurrentZoom + zoomDelta, this.m_ZoomMinPerspective, this.m_ZoomMaxPerspective);
					Vector3 zoomPosition = this.m_Transform.position;
					zoomPosition.y = this.m_CurrentZoom;
					// Same half-height back-shift as SetZoom.
					zoomPosition += (Vector3.right * (zoomPosition.y - this.m_Transform.transform.position.y) * -0.5f + Vector3.forward * (zoomPosition.y - this.m_Transform.position.y) * -0.5f);
					if (this.m_Transform.position.y > zoomPosition.y)
					{
						this.HandleZoomSound(true);
					}
					else if (this.m_Transform.position.y < zoomPosition.y)
					{
						this.HandleZoomSound(false);
					}
					this.m_Transform.position = zoomPosition;
				}
				this.m_PreviousDistance = distance;
				this.m_CurrentBounds.center = Vector3.Lerp(this.m_MinBounds.center, this.m_MaxBounds.center, this.GetZoom());
				this.m_CurrentBounds.size = Vector3.Lerp(this.m_MinBounds.size, this.m_MaxBounds.size, this.GetZoom());
				this.m_Transform.position = this.ClosestPoint(this.m_Transform.position);
			}
			else
			{
				// The first pinch frame only stores the distance, so zooming starts from zero
				// change.
				this.m_Zooming = true;
				this.m_PreviousDistance = Vector3.Distance(this.m_Pointers[0].pointerCurrentRaycast.screenPosition, this.m_Pointers[1].pointerCurrentRaycast.screenPosition);
			}
		}
		// Clamps every frame, so a glide can't carry the view out of bounds.
		this.m_Transform.position = this.ClosestPoint(this.m_Transform.position);
	}

	private void FixedUpdate()
	{
		// The machine runs the callback registered for its current state.
		this.m_SM.OnFixedUpdate();
	}

	private void LateUpdate()
	{
		this.m_SM.OnLateUpdate();
	}

	private Vector3 GetWorldPos(PointerEventData i_EventData)
	{
		Vector3 worldPosition = Vector3.zero;
		GameObject hitObject = i_EventData.pointerCurrentRaycast.gameObject;
		// The event's hit may come from another raycaster, so the ray is recast with this camera's
		// own physics raycaster; if that finds nothing, the event's own result is used.
		if (i_EventData.pointerCurrentRaycast.module != this.m_PhysicsRaycaster)
		{
			this.m_RaycastResults.Clear();
			this.m_PhysicsRaycaster.Raycast(i_EventData, this.m_RaycastResults);
			if (this.m_RaycastResults.Count > 0)
			{
				hitObject = this.m_RaycastResults[0].gameObject;
				worldPosition = this.m_RaycastResults[0].worldPosition;
			}
			else
			{
				worldPosition = i_EventData.pointerCurrentRaycast.worldPosition;
			}
		}
		else
		{
			worldPosition = i_EventData.pointerCurrentRaycast.worldPosition;
		}
		if (hitObject == null)
		{
			return this.m_PreviousPoint;
		}
		// Hits on Horse or Decoration objects are recast to the surface behind them, so a raised
		// object doesn't shift the pan anchor.
		if (hitObject.layer == LayerMask.NameToLayer("Horse") || hitObject.layer == LayerMask.NameToLayer("Decoration"))
		{
			return this.CheckWorldPositionFromHorse(worldPosition);
		}
		return worldPosition;
	}

	private Vector3 CheckWorldPositionFromHorse(Vector3 i_WorldPosition)
	{
		RaycastHit raycastHit = default(RaycastHit);
		// Casts from this object through the hit point onto m_DefaultRaycastMask; with no hit, the
		// original point is kept.
		if (Physics.Raycast(base.transform.position, (i_WorldPosition - base.transform.position).normalized, out raycastHit, 1000f, this.m_DefaultRaycastMask))
		{
			return raycastHit.point;
		}
		return i_WorldPosition;
	}

	private void OnDrawGizmos()
	{
		// Draws the three boxes rotated 45° (gray current, white min, black max) and the follow
		// ray.
		Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(45f, Vector3.up), Vector3.one);
		Gizmos.color = Color.gray;
		Gizmos.DrawWireCube(this.m_CurrentBounds.center, this.m_CurrentBounds.size);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(this.m_MinBounds.center, this.m_MinBounds.size);
		Gizmos.color = Color.black;
		Gizmos.DrawWireCube(this.m_MaxBounds.center, this.m_MaxBounds.size);
		if (this.m_Target != null)
		{
			Gizmos.DrawRay(this.m_Target.position, this.m_OrientationRaycast);
		}
	}
}
