/*
 * Scrolls a camera along a row of character slots spaced m_Spacing apart in x and moves it between
 * a selector framing and a nurture framing. A two-state StateMachine drives the per-frame work:
 * the Selector callbacks add and remove the FingerInput drag, up and down handlers, and its update
 * either eases into the selector target or, when no finger is down, centres on the selected slot.
 * Dragging pans directly within limits while recording recent deltas; release lets NurtureManager
 * choose a slot from the camera x and may step one slot on a flick or reselect on a tap. The
 * Nurture state only eases into its own target. Awake must run first, since every slot position
 * derives from the captured initial position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DRAVATRO_StateMachine;

public class ScrollCamera : MonoBehaviour {

	public enum State
	{
		Selector,
		Nurture
	}

	[Header("Inputs")]
	public FingerInput m_Input;
	public Transform m_CharacterContainer;

	/// <summary>
	/// Drag limits clamp camera x; auto-centering speed scales with the remaining distance up to
	/// m_CenterMaxSpeedThreshold.
	/// </summary>
	[Header("Scroll Cam")]
	public float m_PanSpeed = 5.5f;
	public float m_AutoCenterSpeed = 10f;
	public float m_CenterMaxSpeedThreshold = 1f;
	public float m_LimitLeft = -0.5f;
	public float m_LimitRight = 10f;
	public float m_Spacing = 3f;
	/// <summary>
	/// SmoothDamp time and rotation lerp rate for moves into the selector and nurture framings.
	/// </summary>
	[SerializeField] private float m_SmoothTime = 0.5f;
	[SerializeField] private float m_RotationDamping = 2f;

	//logical values
	private StateMachine m_SM = new StateMachine();
	/// <summary>
	/// Selector target position captured in Awake; every slot position copies its y and z.
	/// </summary>
	private Vector3 m_InitialPos;
	private Transform m_Transform;
	/// <summary>
	/// World x under the finger at the last drag event, shifted by any clamping.
	/// </summary>
	private float m_LastPoint;
	/// <summary>
	/// True between a press and release in Selector; blocks auto-centering.
	/// </summary>
	private bool m_Moving;
	/// <summary>
	/// Recent drag deltas and frame times, at most 50 each, used to judge a flick on release.
	/// </summary>
	private List<float> m_DeltaPos = new List<float>();
	private List<float> m_TimePos = new List<float>();
	/// <summary>
	/// True while easing into a state's framing; touches are ignored meanwhile.
	/// </summary>
	private bool m_InTransition;
	/// <summary>
	/// SmoothDamp velocity, zeroed on each state change.
	/// </summary>
	private Vector3 m_Velocity;
	[SerializeField] private Transform m_SmoothTargetNurture, m_SmoothTargetSelector;
	private NurtureManager m_NurtureManager;
	private Vector3 m_NewPos;
	private PhysicsRaycaster m_Raycaster;

	/// <summary>
	/// Offset SetInitial applies to the starting slot.
	/// </summary>
	[Header("PreScroll")]
	[Range(0,3)]
	public int m_StartPet;





	public Vector3 InitialPosition
	{
		get{ return m_InitialPos; }
	}
	void Awake()
	{
		m_Transform = transform;
		m_InitialPos = m_SmoothTargetSelector.position;

		InitStateMachine ();

		m_Raycaster = GetComponent<PhysicsRaycaster> ();

	}

	void Start()
	{
		m_NurtureManager = NurtureManager.Instance;
	}

	/// <summary>
	/// Selector gets LOAD, UNLOAD and UPDATE callbacks and Nurture only UPDATE, so input handlers
	/// are added and removed only through Selector; the machine starts in Selector.
	/// </summary>
	void InitStateMachine()
	{
		m_SM.AddState ((int)State.Selector);
		m_SM.AddState ((int)State.Nurture);
		m_SM.AddCallback ((int)State.Selector, StateMachine.CallbackType.LOAD, OnEnterSelector);
		m_SM.AddCallback ((int)State.Selector, StateMachine.CallbackType.UNLOAD, OnExitSelector);
		m_SM.AddCallback ((int)State.Selector, StateMachine.CallbackType.UPDATE, UpdateSelector);
		m_SM.AddCallback ((int)State.Nurture, StateMachine.CallbackType.UPDATE, UpdateNurture);
		m_SM.SetState ((int)State.Selector);
	}

	/// <summary>
	/// Zeroes velocity so SmoothDamp starts fresh, then switches state and starts the transition
	/// unless i_IgnoreTransition is set; with it, Selector goes straight to auto-centering and
	/// Nurture does not move.
	/// </summary>
	public void ChangeState(State i_State, bool i_IgnoreTransition = false)
	{
		m_Velocity = Vector3.zero; 
		m_SM.SetState ((int)i_State);
		m_InTransition = !i_IgnoreTransition;
	}

	public bool IsIdle()
	{
		// Idle means no drag and within 0.5 units of the selected slot's x.
		return !m_Moving && Mathf.Abs (GetPosFromIndex (NurtureManager.m_CurrentHorseIndex).x - m_Transform.position.x) < 0.5f;
	}

	void Update()
	{
		m_SM.OnUpdate ();
	}

	public void MouseDown(PointerEventData i_Event)
	{
		if(m_InTransition || m_SM.CurrentState == (int)State.Nurture)
			return;
		// Anchors the drag at the world x the pointer hit; touches are ignored during transitions
		// and in Nurture.
		m_LastPoint = i_Event.pointerCurrentRaycast.worldPosition.x;
		m_Moving = true;
	}

	public void AllowFashionRaycasts(bool i_Allow)
	{
		// Adds or removes the "FashionEquipment" layer bit in the raycaster's event mask.
		if (i_Allow)
			m_Raycaster.eventMask |= 1 << LayerMask.NameToLayer ("FashionEquipment");
		else
			m_Raycaster.eventMask &= ~(1 << LayerMask.NameToLayer ("FashionEquipment"));
	}

	#region Selector State
	public void OnEnterSelector()
	{
		m_Input.Drag_Evt += MouseDrag;  // Delegates are all about Loose coupling
		m_Input.Up_Evt += MouseUp;
		m_Input.Down_Evt += MouseDown;
	}
	
	public void OnExitSelector()
	{
		m_Input.Drag_Evt -= MouseDrag;
		m_Input.Up_Evt -= MouseUp;
		m_Input.Down_Evt -= MouseDown;
	}

	public Vector3 GetPosFromIndex(int index)
	{
		// Slot x is index * m_Spacing with y and z from m_InitialPos: spacing 3 and index 2 give x
		// = 6. The m_NewPos field is reused, and a Vector3 copy is returned.
		m_NewPos = InitialPosition;
		m_NewPos.x = index * m_Spacing; 
		return m_NewPos;
	}

	public Vector3 GetClosest()
	{
		// Same as GetPosFromIndex for NurtureManager.m_CurrentHorseIndex.
		m_NewPos = InitialPosition;
		m_NewPos.x = NurtureManager.m_CurrentHorseIndex * m_Spacing;
		return m_NewPos;
	}

	public void UpdateSelector()
	{
		// Eases into the selector target at the selected slot's x and ends the transition within
		// 0.05 units and 0.2 degrees; afterwards, while no finger is down, centres on the selected
		// slot.
		if (m_InTransition) 
		{
			Vector3 l_NewPosition = m_SmoothTargetSelector.position;
			l_NewPosition.x = GetPosFromIndex(NurtureManager.m_CurrentHorseIndex).x;
			
			transform.position = Vector3.SmoothDamp (transform.position, l_NewPosition, ref m_Velocity, m_SmoothTime);
			transform.rotation = Quaternion.Lerp (transform.rotation, m_SmoothTargetSelector.rotation,Time.deltaTime * m_RotationDamping);
			if (Vector3.Distance (transform.position, l_NewPosition) < 0.05f &&  Quaternion.Angle(transform.rotation , m_SmoothTargetSelector.rotation)  < 0.2f) 
				m_InTransition = false;
		}
		else if(!m_Moving)
			UpdateSwipe ();
	}
	#endregion

	#region Nurture State
	public void UpdateNurture()
	{
		// Only eases into the nurture target at the selected slot's x; nothing else moves the
		// camera in this state.
		if (m_InTransition) 
		{
			Vector3 l_NewPosition = m_SmoothTargetNurture.position;
			l_NewPosition.x = GetPosFromIndex(NurtureManager.m_CurrentHorseIndex).x;

			transform.position = Vector3.SmoothDamp (transform.position, l_NewPosition, ref m_Velocity, m_SmoothTime);
			transform.rotation = Quaternion.Lerp (transform.rotation, m_SmoothTargetNurture.rotation,Time.deltaTime * m_RotationDamping);
			if (Vector3.Distance (transform.position, l_NewPosition) < 0.05f && Quaternion.Angle(transform.rotation,m_SmoothTargetNurture.rotation) < 0.2f )
				m_InTransition = false;
		}
	}

	#endregion

	public void AddScrollValuesToPool( float i_TimeDelta,float i_PosDelta)
	{
		m_DeltaPos.Add (i_PosDelta);
		m_TimePos.Add (i_TimeDelta);

		// Keeps the newest 50 samples of each list.
		if (m_DeltaPos.Count > 50)
			m_DeltaPos.RemoveAt(0);
		if (m_TimePos.Count > 50)
			m_TimePos.RemoveAt(0);
	}

	public void MouseDrag(PointerEventData i_Event)
	{
		if(m_InTransition || m_SM.CurrentState == (int)State.Nurture)
			return;
		
		float l_Point = m_Transform.position.x;
		float l_MouseVec = i_Event.pointerCurrentRaycast.worldPosition.x;
		
		// Moves the camera by how far the pointer's world x moved since the anchor, within the
		// limits.
		float l_Clamp = Mathf.Clamp ( l_Point + (m_LastPoint - l_MouseVec) , m_LimitLeft , m_LimitRight);
		
		AddScrollValuesToPool (Time.deltaTime,m_LastPoint - l_MouseVec);
		
		Vector3 l_Translate = m_Transform.position;
		l_Translate.x = l_Clamp;
		m_Transform.position = l_Translate;
		// Shifts the anchor by whatever the clamp cut off. Example: camera at 9.8, limit 10,
		// anchor 5, pointer at 4: x clamps to 10 instead of 10.8, and the anchor becomes 4 - (9.8
		// - 10) = 4.2.
		m_LastPoint = l_MouseVec - (l_Point - m_Transform.position.x);
	}

	


	public void MouseUp(PointerEventData i_Event)
	{
		if(m_InTransition || m_SM.CurrentState == (int)State.Nurture)
			return;

		m_Moving = false;
		
		// Sums the pooled deltas and times; their ratio is the average drag speed in world units
		// per second.
		float l_SpeedX = 0f;
		float l_TotalTime = 0f;
		for (int i = 0; i < m_DeltaPos.Count; i++)
		{
			l_SpeedX += m_DeltaPos[i];
			l_TotalTime += m_TimePos[i];
		}
		
		int l_InitialPetValue = NurtureManager.m_CurrentHorseIndex;
		// NurtureManager chooses a slot from the camera x first; a flick or a tap only acts when
		// that left the index unchanged.
		m_NurtureManager.UpdateSelection(m_Transform.position.x);
		// Flick: average speed above 2.5 with travel above 0.2 steps one slot in the drag
		// direction, e.g. 0.6 units in 0.15 s is 4 per second. Tap: travel under 0.3 within 0.2 s
		// reselects the current slot; a press with no drag samples has 0 travel and 0 time, fails
		// the flick test and lands in the tap branch.
		if (NurtureManager.m_CurrentHorseIndex == l_InitialPetValue && Mathf.Abs(l_SpeedX) / l_TotalTime > 2.5f && Mathf.Abs(l_SpeedX) > 0.2f)
			NurtureManager.Instance.OnSelectHorse(NurtureManager.m_CurrentHorseIndex + (int)Mathf.Sign(l_SpeedX / l_TotalTime));
		else if (NurtureManager.m_CurrentHorseIndex == l_InitialPetValue && Mathf.Abs(l_SpeedX) < 0.3f && l_TotalTime < 0.2f)
			NurtureManager.Instance.OnSelectHorse(NurtureManager.m_CurrentHorseIndex);
		
		// Cleared so the next drag starts with an empty pool.
		m_TimePos.Clear();
		m_DeltaPos.Clear();
	}
	
	
	
	
	
	private void UpdateSwipe()
	{
		Vector3 l_NewPos = GetPosFromIndex(NurtureManager.m_CurrentHorseIndex);

		// Moves at m_AutoCenterSpeed times the remaining x distance, capped at the threshold: with
		// speed 10 and threshold 1, 0.5 units away moves at 5 per second, and 1 unit or more at
		// 10.
		m_Transform.position = Vector3.MoveTowards( m_Transform.position , l_NewPos ,  m_AutoCenterSpeed * Time.deltaTime * Mathf.Clamp(Mathf.Abs(m_Transform.position.x - l_NewPos.x),0, m_CenterMaxSpeedThreshold));
	}

	public void SetInitial(int i_PetPos)
	{
		// Places the camera at once, without smoothing: positions below 2 add m_StartPet and
		// others subtract it, so with m_StartPet 1, position 0 maps to slot 1 and position 3 to
		// slot 2.
		int l_Value = 0;
		if (i_PetPos < 2)
			l_Value = i_PetPos + m_StartPet;
		else
			l_Value = i_PetPos - m_StartPet;
	
		m_Transform.position = GetPosFromIndex(l_Value);
		m_Transform.rotation = m_SmoothTargetSelector.rotation;
	}
}
