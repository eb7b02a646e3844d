/*
 * Drives a horse in a grid-based landscaping scene through a three-state machine: Idle, walking on
 * the navmesh, and running a drawn track. While idle, the horse now and then picks a random free
 * cell and walks there, and a wish bubble can appear on a timer or when the horse is near the
 * screen centre. A tap fetches a track path from GridController; the horse rears up, walks on the
 * navmesh to the first point, then follows the points directly with two PID controllers, jumping
 * obstacles for experience. At the end it walks on the navmesh to a cell picked beyond the track's
 * end and returns to Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO_StateMachine;
using RenneVan;

/// <summary>
/// Expects a FingerInput and a NavMeshAgent on the same GameObject, and uses the
/// LandscapingManager, LandscapingCamera, TutorialManager, AudioManager and PaulaSpawner
/// singletons.
/// </summary>
public class LandscapingHorse : MonoBehaviour
{
	public enum State
	{
		Idle,
		MoveTrack,
		MoveNavmesh
	}

	/// <summary>
	/// Track speed is recomputed every frame in UpdateMovingTrack, and EndTrack copies it to the
	/// agent's speed for the walk after the track.
	/// </summary>
	public float m_Speed = 5f;
	public float m_MaxSpeed = 10f;
	public float m_SlowingDownMin = 6f;
	public float m_RotationSpeed = 5f;
	public Animator m_Animator;
	[AnimatorParameter("m_Animator")]
	public int m_LocomotionParameter;
	[AnimatorParameter("m_Animator")]
	public int m_SideParameter;
	[AnimatorParameter("m_Animator")]
	public int m_SpeedParameter;
	[AnimatorParameter("m_Animator")]
	public int m_IdleParameter;
	[AnimatorParameter("m_Animator")]
	public int m_HeightParameter;
	[AnimatorParameter("m_Animator")]
	public int m_JumpParameter;
	[AnimatorParameter("m_Animator")]
	public int m_HaleParameter;
	public HorseType m_Type;
	public Animator m_FXAnimatorRun;
	public Transform m_CameraAnchorPosition;
	public Transform m_PaulaPosition;
	/// <summary>
	/// In Idle, each fixed step starts a move with probability 1 / m_HorseChanceToMove, because
	/// Random.Range(0, 500) returns 0..499 and only 1 triggers it.
	/// </summary>
	public int m_HorseChanceToMove = 500;
	/// <summary>
	/// Each axis controller turns the gap between m_FollowPoint and the horse's position into a
	/// per-frame move on that axis.
	/// </summary>
	public PID m_PIDx = new PID(0.09f, 0.1f, 0.0f);
	public PID m_PIDz = new PID(0.09f, 0.1f, 0.0f);
	/// <summary>
	/// True only while the state machine is in MoveTrack, not during the navmesh walk to or from
	/// the track.
	/// </summary>
	public bool IsOnTrack
	{
		get
		{
			return m_SM.CurrentState == (int)State.MoveTrack;
		}
	}
    /// <summary>
    /// Empty whenever no race is in progress; ClickHorse and FixedUpdateIdle both refuse to start
    /// anything while it has points, and EndTrack clears it.
    /// </summary>
    List<Vector3> m_CurrentPath = new List<Vector3>();
    int m_CurrentPathIndex = 0;
    float m_CurrentAngle = 0;
    /// <summary>
    /// Point that slides along the track at m_Speed; the horse chases it through the PID
    /// controllers rather than moving on the path itself.
    /// </summary>
    Vector3 m_FollowPoint;
    FingerInput m_FingerInput;
	StateMachine m_SM;
    UnityEngine.AI.NavMeshAgent m_Agent;

	/// <summary>
	/// Experience granted by EndTrack: the base amount per path cell, plus each jumped obstacle's
	/// reward.
	/// </summary>
	int m_TrackExpSum = 0;
	/// <summary>
	/// Converts track speed to the animator's 0..1 speed value, and also serves as the damp time
	/// when the lean moves back toward straight.
	/// </summary>
	const float SPEED_ANIM_RATIO = 0.3f;
	bool m_EndTrackSlowdown = false;
	/// <summary>
	/// True from EndTrack until StopRunningTrackAfterDelay clears it 2.5 s later; it lets the
	/// navmesh arrival stop the running sound in that window.
	/// </summary>
	bool m_EndOfTrack = false;
	Vector3 m_InitialPosition;
	/// <summary>
	/// Destination for the walk after the track, written by the RandomPosition coroutines and the
	/// fallback in RandomEndOfPath.
	/// </summary>
	Vector3 m_RandomedLastPosition;
	bool m_CanTap = true;
    const float ANIMATOR_HIGH_THRESHOLD = 1.0f;
    const float ANIMATOR_LOW_THRESHOLD = 0.0f;
	float m_AnimatorLastSpeed = 0.0f;
	float m_AnimatorCurrentSpeedBlend = 0.0f;
	/// <summary>
	/// RandomPosition waits for this before walking; IdleStart clears it and IdleComplete sets it.
	/// </summary>
	bool m_IdleComplete = false;
	/// <summary>
	/// Seconds Idle must wait before a random move can roll; reset to 2 on each navmesh arrival.
	/// </summary>
	float m_TimerBetweenMoves = 2;
	bool m_Jumping = false;
	/// <summary>
	/// Lets FindPathTendencyAverage skip ahead only once per track point; it is cleared each time
	/// the follow point reaches a point.
	/// </summary>
	bool m_RotationShortened = false;
	/// <summary>
	/// Set while the rear-up plays after a tap; StartRace and the navmesh-to-track switch both wait
	/// for FinishHaling to clear it.
	/// </summary>
	bool m_Haling = false;
	/// <summary>
	/// Obstacle being jumped, kept so repeated trigger hits from the same collider cannot start a
	/// second jump.
	/// </summary>
	GameObject m_CurrentObstacle;
	PathInfo m_PathInfo;
	float m_TimerHappy;
	bool m_RunningTrack = false;
	float m_WishTimer;
	bool m_RandomingAPosition = false;
	float m_WishBubbleTimerMinimumValueInSeconds = 15.0f;
	float m_WishBubbleTimerMaximumValueInSeconds = 60.0f;
	bool m_TutorialFinished = true;
	/// <summary>
	/// When true, HandleWish draws a new random wish delay on its next call.
	/// </summary>
	public bool m_InitiateRandom = true;
	/// <summary>
	/// Arms HandleRunSound to start the running loop once; entering either move state or jumping
	/// arms it again.
	/// </summary>
	bool m_HandleNextRunSound = false;
	public bool m_WishActivated = false;
	/// <summary>
	/// Target acceleration that the navmesh agent ramps toward while heading to the track.
	/// </summary>
	int m_AccelerationMax = 50;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // The follow point starts at the horse so the PID error is zero until a track starts.
        m_FollowPoint = this.transform.position;
        m_FingerInput = GetComponent<FingerInput>();

        m_Agent = GetComponent<UnityEngine.AI.NavMeshAgent>();

        m_FingerInput.Tap_Evt += ClickHorse;

        // Send the Input
        LandscapingCamera.Instance.SetInput(m_FingerInput);

		// StateChanged decides whether taps reach ClickHorse; OnDestroy removes both manager
		// subscriptions.
		LandscapingManager.Instance.m_OnStateChanged += StateChanged;
		LandscapingManager.Instance.RunningTrack = false;

		m_RunningTrack = false;
		m_InitiateRandom = true;

		InitStateMachine();

		TutorialManager.Instance.m_OnTutorialComplete += OnTutorialComplete;
		// Until the MOVE_CAMERA tutorial is done, the wish timer is frozen.
		if (!TutorialManager.Instance.IsTutorialComplete(TutorialId.MOVE_CAMERA))
		{
			m_TutorialFinished = false;
		}

		m_WishBubbleTimerMinimumValueInSeconds = LandscapingManager.Instance.m_WishBubbleTimerMinimumValueInSeconds;
		m_WishBubbleTimerMaximumValueInSeconds = LandscapingManager.Instance.m_WishBubbleTimerMaximumValueInSeconds;
    }

	/// <summary>
	/// Each state gets a LOAD callback and one per-tick callback: Idle ticks in FixedUpdate, while
	/// both move states tick in Update.
	/// </summary>
	void InitStateMachine()
	{
		// Add Calls
		m_SM = new StateMachine();

		m_SM.AddState((int)State.Idle);
		m_SM.AddCallback((int)State.Idle, StateMachine.CallbackType.LOAD, OnBeginIdle);
		m_SM.AddCallback((int)State.Idle, StateMachine.CallbackType.FIXED_UPDATE, FixedUpdateIdle);

		m_SM.AddState((int)State.MoveTrack);
		m_SM.AddCallback((int)State.MoveTrack, StateMachine.CallbackType.LOAD, OnBeginMovingTrack);
		m_SM.AddCallback((int)State.MoveTrack, StateMachine.CallbackType.UPDATE, UpdateMovingTrack);

		m_SM.AddState((int)State.MoveNavmesh);
		m_SM.AddCallback((int)State.MoveNavmesh, StateMachine.CallbackType.LOAD, OnBeginMovingNavMesh);
		m_SM.AddCallback((int)State.MoveNavmesh, StateMachine.CallbackType.UPDATE, UpdateMovingNavmesh);

		// Start the SM
		m_SM.SetState((int)State.Idle);
	}
	private void Update()
	{
		// The machine calls only the UPDATE callbacks of its current state, so Idle logic is not
		// run here.
		m_SM.OnUpdate();
	}
	private void FixedUpdate()
	{
		m_SM.OnFixedUpdate();
	}

	private void OnDestroy()
	{
		// The manager singletons may already be gone at teardown, so those are checked with Exists
		// before unsubscribing.
		m_FingerInput.Tap_Evt -= ClickHorse;
		if (LandscapingManager.Exists())
			LandscapingManager.Instance.m_OnStateChanged -= StateChanged;
		if (TutorialManager.Exists())
			TutorialManager.Instance.m_OnTutorialComplete -= OnTutorialComplete;

	}

	void OnBeginMovingTrack()
	{
		// The agent is switched off because UpdateMovingTrack writes the transform directly, and
		// an enabled agent would also move it.
		m_Agent.enabled = false;
		// Restart the follow point at the horse so the PIDs don't jump toward a stale point.
		m_FollowPoint = this.transform.position;
		m_AnimatorCurrentSpeedBlend = 0.0f;
		m_HandleNextRunSound = true;
	}

	void OnBeginMovingNavMesh()
	{
		StopIdleSound();
		m_HandleNextRunSound = true;
	}

    void OnBeginIdle()
    {
		// Clears the lean so the horse and the rider's Variation blend stand straight while idle.
		m_CurrentAngle = 0f;
        m_Animator.SetFloat(m_SideParameter, 0f);
        PaulaSpawner.m_Paula.SetFloat("Variation", 0f);
        PlayIdleSound();
    }

	void FixedUpdateIdle()
	{
		HandleWish();
		// FixedUpdate's Time.deltaTime is the fixed step, so the 2 s wait is measured in
		// fixed-step time.
		m_TimerBetweenMoves -= Time.deltaTime;
		// No random move during a race, during the post-move wait, or while a RandomPosition
		// search is running.
		if (m_CurrentPath.Count > 0 || m_TimerBetweenMoves >= 0 || m_RandomingAPosition == true)
			return;
		if (UnityEngine.Random.Range(0, m_HorseChanceToMove) == 1)
		{
			SetDestination();
		}
	}

	#region LandscapingNavmesh
	/// <summary>
	/// Handles both navmesh walks: the approach to the first track point after a tap, and the walk
	/// after the track or a random move. It switches to MoveTrack or Idle when the agent gets close
	/// enough.
	/// </summary>
	void UpdateMovingNavmesh()
	{
		HandleWish();
		if (m_RunningTrack) {
			// Raises acceleration by 5 per second toward 50, e.g. from 5 to 50 takes 9 s.
			m_Agent.acceleration = Mathf.MoveTowards(m_Agent.acceleration, m_AccelerationMax, Time.deltaTime * 5);
		}
		if (m_Haling && m_Agent.remainingDistance < 1) {
			Debug.Log("HANDLED THIS CASE " + m_Agent.pathPending);
		}
		// Switch to the track once the agent is under 1 unit from the first point, the rear-up is
		// over, and the path is computed; remainingDistance > 0 skips the zero reported before a
		// path exists.
		if (!m_Haling && m_Agent.remainingDistance < 1 && !m_Agent.pathPending && m_Agent.remainingDistance > 0 &&
			m_CurrentPath.Count > 0 && m_RunningTrack)
		{
			m_SM.SetState((int)State.MoveTrack);
		}

		// Arrival at the final navmesh target; Count == 0 means no track is pending, so this does
		// not fire on the approach to a track.
		if (Vector3.Distance(this.transform.position, m_Agent.destination) < 0.2f && m_CurrentPath.Count == 0)
		{
			if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_running)) {
				// The running loop is stopped only while the manager still reports a race, meaning
				// within 2.5 s of EndTrack.
				if ((LandscapingManager.Instance.RunningTrack && m_RunningTrack) ||
					(LandscapingManager.Instance.RunningTrack && m_EndOfTrack))
					AudioManager.Instance.Stop(AudioID_Global.chr_horse_running);
			}
			m_Agent.velocity = Vector3.zero;
			m_Agent.ResetPath();
			m_SM.SetState((int)State.Idle);
			// Restore the slow walking settings that EndTrack and StartRace raised.
			m_TimerBetweenMoves = 2;
			m_Agent.acceleration = 5;
			m_Agent.speed = 1;
			m_Animator.ResetTrigger(m_LocomotionParameter);
			m_Animator.SetTrigger(m_IdleParameter);
		}

		// Squared speed over 25 maps 5 units/s to 1, e.g. 3 units/s gives 9 / 25 = 0.36.
		float i_Speed = (m_Agent.velocity.sqrMagnitude) / 25;
		HandleFinalSpeedBlend(i_Speed);

		if (!m_Haling)
		{
			// Signed angle toward the agent's next corner: a negative cross-product y means the
			// target is to the left, so left turns are negative.
			float i_AngleData = Vector3.Angle(this.transform.forward, m_Agent.steeringTarget - this.transform.position);
			if (Vector3.Cross(this.transform.forward, m_Agent.steeringTarget - this.transform.position).y < 0)
			{
				i_AngleData = -i_AngleData;
			}
			m_CurrentAngle = i_AngleData;

			// A 45° turn gives a lean of 1; the clamp caps it at ±2 from 90° up.
			HandleSideParameter(m_CurrentAngle / 45f, -2f, 2f);
		}
	}
	#endregion

	#region LandscapingManager
	/// <summary>
	/// Advances m_FollowPoint along the path at a turn-dependent speed and moves the horse toward
	/// it with the PIDs on x and z only. It rotates the horse toward its motion and ends the track
	/// once every point has been passed.
	/// </summary>
	void UpdateMovingTrack()
    {
        // Animation
		Vector3 i_WantedPosition = this.transform.position;

        // The path is non-empty here because entering MoveTrack needs Count > 0; EndTrack clears
        // it, after which this block is skipped.
        if(m_CurrentPath.Count > 0 && m_RunningTrack)
        {
			if (m_CurrentPathIndex >= m_CurrentPath.Count)
			{
				EndTrack();
			}
			else
			{
				// Turn between the point 4 behind and the point 12 ahead; the sharper the bend
				// ahead, the slower the speed.
				float i_AngleData = FindPathTendencyAverage(-4, 12);

				// Mathf.Lerp clamps t, e.g. a 45° bend gives Lerp(10, 6, 0.5) = 8 and anything
				// from 90° up gives 6.
				m_Speed = Mathf.Lerp(m_MaxSpeed, m_SlowingDownMin, Mathf.Abs(i_AngleData) / 90f);
				// With the default speeds this is always 1, since 6 × 0.3 = 1.8 clamps to 1.
				float i_SpeedRatioValue = Mathf.Clamp(m_Speed * SPEED_ANIM_RATIO, 0, 1);

				// Called before the speed parameter is written, so HandleDustFX still sees the
				// previous frame's value.
				HandleDustFX(i_SpeedRatioValue);

				m_Animator.SetFloat(m_SpeedParameter, i_SpeedRatioValue);
				HandleRunSound();

				// Shorter look (3 to 6 ahead) for the lean; this call may also advance
				// m_CurrentPathIndex past a sharp bend.
				i_AngleData = FindPathTendencyAverage(3, 6, true);
				m_CurrentAngle = i_AngleData;

				// Move
				m_FollowPoint = Vector3.MoveTowards(m_FollowPoint, m_CurrentPath[m_CurrentPathIndex], Time.deltaTime * m_Speed);

				HandleSideParameter(m_CurrentAngle / 45f, -2f, 2f);
			}

			// The PID outputs are the per-frame displacement; y is left at 0 so the horse keeps
			// its height.
			Vector3 i_MoveDelta = new Vector3(m_PIDx.Update(m_FollowPoint.x, this.transform.position.x, Time.deltaTime), 0, m_PIDz.Update(m_FollowPoint.z, this.transform.position.z, Time.deltaTime));
			// Rotate
			if (i_MoveDelta != Vector3.zero)
			{
				// LookRotation of a non-zero vector only; the check above avoids the zero-vector
				// case.
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(i_MoveDelta), Time.deltaTime * m_RotationSpeed);

			}

			i_WantedPosition.x += i_MoveDelta.x;
			i_WantedPosition.z += i_MoveDelta.z;

			// Find next
			if (m_CurrentPathIndex < m_CurrentPath.Count && Vector3.Distance(m_FollowPoint, m_CurrentPath[m_CurrentPathIndex]) < 0.2f)
			{
				// The follow point reached its target (within 0.2), so the next point becomes the
				// target and the skip-ahead is allowed again.
				m_RotationShortened = false;
				m_CurrentPathIndex++;
				// Set once fewer than 5 points remain; EndTrack clears it.
				if (m_CurrentPath.Count - m_CurrentPathIndex < 5 && !m_EndTrackSlowdown)
				{
					m_EndTrackSlowdown = true;
				}
			}
        }

		m_TimerHappy -= Time.deltaTime;
		if (m_TimerHappy <= 0)
		{
			// The rider's happy sound repeats every 3 or 4 s: the int overload of Random.Range
			// excludes 5.
			AudioManager.Instance.Play(AudioID_Global.chr_female_happy, PaulaSpawner.m_Paula.transform);

			m_TimerHappy = UnityEngine.Random.Range(3, 5);
		}

        // Apply
        this.transform.position = i_WantedPosition;
    }
	#endregion

	#region FunctionsPropers

	/// <summary>
	/// Gives the speed blend hysteresis. While the speed rises, values below 0.12 snap the blend to
	/// 0 and higher ones ramp it up at 2 per second. While it falls, values above 0.45 snap it to 1
	/// and lower ones ramp it down at 1 per second. An unchanged speed leaves the blend as it is.
	/// </summary>
	public void HandleFinalSpeedBlend(float i_Speed)
	{
		if (m_AnimatorLastSpeed < i_Speed)
		{
			if (i_Speed < 0.12f)
			{
				m_AnimatorCurrentSpeedBlend = 0.0f;
			}
			else
			{
				m_AnimatorCurrentSpeedBlend = Mathf.MoveTowards(m_AnimatorCurrentSpeedBlend, 1.0f, Time.deltaTime * 2);

			}
		}
		if (m_AnimatorLastSpeed > i_Speed)
		{
			if (i_Speed > 0.45f)
			{
				m_AnimatorCurrentSpeedBlend = 1.0f;
			}
			else
			{
				m_AnimatorCurrentSpeedBlend = Mathf.MoveTowards(m_AnimatorCurrentSpeedBlend, 0.0f, Time.deltaTime);

			}
		}

		if (m_SM.CurrentState == (int)State.MoveTrack) {
			HandleDustFX(m_AnimatorCurrentSpeedBlend);
		}

		// Written every frame because the navmesh walk drives the speed parameter only through
		// this method.
		m_Animator.SetFloat(m_SpeedParameter, m_AnimatorCurrentSpeedBlend);

		HandleRunSound();

		// Stored for the next frame's rising/falling comparison; EndTrack resets it to 0.
		m_AnimatorLastSpeed = i_Speed;
	}

	/// <summary>
	/// Fires the dust effect only on the frame the value first reaches exactly 1 while the
	/// animator's speed is still below 1.
	/// </summary>
	public void HandleDustFX(float i_Value)
	{
		if (m_Animator.GetFloat(m_SpeedParameter) < 1 && i_Value == 1) {
			m_FXAnimatorRun.SetTrigger("ON");
		}
	}

	public void HandleWalkSound()
	{
		float i_Value = m_Animator.GetFloat(m_SpeedParameter);
		// Only starts walking audio from a standstill (speed parameter exactly 0) and never stacks
		// a second copy.
		if (i_Value == 0 && !AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_walking)) {
			AudioManager.Instance.Play(AudioID_Global.chr_horse_walking, this.transform);
		}
	}

	public void HandleRunSound()
	{
		// Only during a race, not mid-jump, and once per arming of m_HandleNextRunSound.
		if (!m_RunningTrack || m_Jumping || !m_HandleNextRunSound)
			return;
		float i_Value = m_Animator.GetFloat(m_SpeedParameter);

		// Waits for the landing sound to finish so the run loop does not overlap it after a jump.
		if (i_Value > .5f && !AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_running) && !AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_land)) {
			AudioManager.Instance.Play(AudioID_Global.chr_horse_running, this.transform);
			m_HandleNextRunSound = false;
		}
	}

	/// <summary>
	/// Damps the animator's lean toward the clamped value. Moves back toward straight (the
	/// magnitude shrinking) use the shorter 0.3 damp time, other moves 0.5, so the horse
	/// straightens faster than it leans in. The result is mirrored to the rider's Variation
	/// parameter.
	/// </summary>
	private void HandleSideParameter(float i_Value, float i_ClampMin, float i_ClampMax)
	{
		float i_OldValue = m_Animator.GetFloat(m_SideParameter);
		if ((i_OldValue > 0 && i_Value < i_OldValue) ||
			(i_OldValue < 0 && i_Value > i_OldValue)) {
			m_Animator.SetFloat(m_SideParameter, Mathf.Clamp(i_Value, i_ClampMin, i_ClampMax), SPEED_ANIM_RATIO, Time.deltaTime);
		} else {
			m_Animator.SetFloat(m_SideParameter, Mathf.Clamp(i_Value, i_ClampMin, i_ClampMax), .5f, Time.deltaTime);
		}

		PaulaSpawner.m_Paula.SetFloat("Variation", m_Animator.GetFloat(m_SideParameter));
	}

    #endregion

    #region Wish
	/// <summary>
	/// Called from Idle and navmesh ticks, never from MoveTrack, so the wish timer pauses while on
	/// the track.
	/// </summary>
	private void HandleWish()
	{
		if (m_WishActivated == false)
		{
			if (m_InitiateRandom == true)
			{
				m_WishTimer = UnityEngine.Random.Range(m_WishBubbleTimerMinimumValueInSeconds, m_WishBubbleTimerMaximumValueInSeconds);
				m_InitiateRandom = false;
			}
			// When the manager flag is set, being near the screen centre spawns the wish at once;
			// AddWish then clears that flag.
			if (LandscapingManager.Instance.m_SpawnWishOnRendererVisible == true && IsInCameraViewFrustum()) {
				AddWish();
			}
			if(m_WishTimer <= 0)
			{
				AddWish();
			}
			if (m_TutorialFinished)
			{
				m_WishTimer -= Time.deltaTime;
			}
		}

	}

	/// <summary>
	/// True only when the horse's viewport position lies strictly inside the central box from 0.2
	/// to 0.8 on both axes.
	/// </summary>
	public bool IsInCameraViewFrustum()
	{
        if (LandscapingCamera.Instance.MainCam.WorldToViewportPoint(this.transform.position).x > 0.2f)
        {
            if (LandscapingCamera.Instance.MainCam.WorldToViewportPoint(this.transform.position).x < 0.8f)
            {
                if (LandscapingCamera.Instance.MainCam.WorldToViewportPoint(this.transform.position).y > 0.2f)
                {
                    if (LandscapingCamera.Instance.MainCam.WorldToViewportPoint(this.transform.position).y < 0.8f)
                    {
                        return true;
                    }
                }
            }

        }
		return false;

	}

	public void AddWish()
	{
		// Refuses during a race and when a wish is already showing, so one wish lasts until
		// EndTrack clears m_WishActivated.
		if (HUDNotificationWindow.Instance != null && m_WishActivated == false && m_RunningTrack == false) {
			AudioManager.Instance.Play(AudioID_Global.ui_wish_appear, null);
			HUDNotificationWindow.Instance.AddWishBubble(this.transform);
			m_WishActivated = true;
			TutorialManager.Instance.ShowTutorial(TutorialId.RACE_READY, false);
			// Turns off the on-visible trigger so later wishes wait for the timer.
			LandscapingManager.Instance.m_SpawnWishOnRendererVisible = false;
		}
	}

	public void OnTutorialComplete(TutorialId i_ID)
	{
		if (i_ID == TutorialId.MOVE_CAMERA)
		{
			m_TutorialFinished = true;
		}
	}

	#endregion

	/// <summary>
	/// Places pooled NavmeshDummyObstacle objects around the first cell the horse will enter. It
	/// finds the first path point whose cell differs from the start cell, then picks the cells to
	/// fill from that step's direction. If every point lies in one cell, no direction matches and
	/// only the corner case can spawn.
	/// </summary>
	public void SpawnDummyObstacles()
	{
		Cell i_CurrentCell = Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[m_CurrentPathIndex]);
		Cell i_NextCell = i_CurrentCell;
		int i_Index = 1;
		while (i_NextCell == i_CurrentCell && i_Index < m_CurrentPath.Count)
		{
			i_NextCell = Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[i_Index]);
			i_Index++;
		}

		List<Cell> i_SpawnCells;
		// Corners
		if ((i_CurrentCell.x == 0 && i_CurrentCell.y == 0) ||
			(i_CurrentCell.x == GridController.m_GridWidth - 1 && i_CurrentCell.y == GridController.m_GridHeight - 1) ||
			(i_CurrentCell.x == GridController.m_GridWidth - 1 && i_CurrentCell.y == 0) ||
			(i_CurrentCell.x == 0 && i_CurrentCell.y == GridController.m_GridHeight - 1))
		{
			// On a grid corner only the next cell is blocked.
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));
			return;
		}

		// Step along x: block the next cell and the two cells above and below the start cell.
		if (Mathf.Abs(i_NextCell.x - i_CurrentCell.x) == 1 && i_NextCell.y - i_CurrentCell.y == 0)
		{
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			i_SpawnCells.Add(new Cell(i_CurrentCell.x, i_CurrentCell.y + 1));
			i_SpawnCells.Add(new Cell(i_CurrentCell.x, i_CurrentCell.y - 1));

			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));
		}

		// Y constant
		if (Mathf.Abs(i_NextCell.y - i_CurrentCell.y) == 1 && i_NextCell.x - i_CurrentCell.x == 0)
		{
			// Step along y: block the next cell and the two cells left and right of the start
			// cell.
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			i_SpawnCells.Add(new Cell(i_CurrentCell.x + 1, i_CurrentCell.y));
			i_SpawnCells.Add(new Cell(i_CurrentCell.x - 1, i_CurrentCell.y));
			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));
		}

		// Diagonals
		if (i_NextCell.x - i_CurrentCell.x == 1 && i_NextCell.y - i_CurrentCell.y == 1)
		{
			// Diagonal step: block the next cell and the two orthogonal neighbours that share a
			// side with both cells; the three branches below do the same for the other diagonals.
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			i_SpawnCells.Add(new Cell(i_CurrentCell.x, i_CurrentCell.y + 1));
			i_SpawnCells.Add(new Cell(i_CurrentCell.x + 1, i_CurrentCell.y));
			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));
		}

		if (i_NextCell.x - i_CurrentCell.x == 1 && i_NextCell.y - i_CurrentCell.y == -1)
		{
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			i_SpawnCells.Add(new Cell(i_CurrentCell.x, i_CurrentCell.y - 1));
			i_SpawnCells.Add(new Cell(i_CurrentCell.x + 1, i_CurrentCell.y));
			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));
		}

		if (i_NextCell.x - i_CurrentCell.x == -1 && i_NextCell.y - i_CurrentCell.y == -1)
		{
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			i_SpawnCells.Add(new Cell(i_CurrentCell.x, i_CurrentCell.y - 1));
			i_SpawnCells.Add(new Cell(i_CurrentCell.x - 1, i_CurrentCell.y));
			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));

		}

		if (i_NextCell.x - i_CurrentCell.x == -1 && i_NextCell.y - i_CurrentCell.y == 1)
		{
			i_SpawnCells = new List<Cell>();
			i_SpawnCells.Add(i_NextCell);
			i_SpawnCells.Add(new Cell(i_CurrentCell.x, i_CurrentCell.y + 1));
			i_SpawnCells.Add(new Cell(i_CurrentCell.x - 1, i_CurrentCell.y));
			StartCoroutine(SpawnObstaclesFromCellList(i_SpawnCells));

		}
	}

	/// <summary>
	/// Runs synchronously up to its first yield, so the obstacles are placed before StartCoroutine
	/// returns. They stay until the state machine reaches MoveTrack and are then returned to the
	/// pool.
	/// </summary>
	public IEnumerator SpawnObstaclesFromCellList(List<Cell> i_Cells)
	{
		List<GameObject> pool = new List<GameObject>();
		foreach (Cell cell in i_Cells)
		{
			// A cell the horse already stands in is skipped so no obstacle is spawned on top of
			// it.
			if (Singleton<GridController>.Instance.WorldPosToCell(transform.position) != cell)
			{
				GameObject dummyObstacle = Singleton<PoolManager>.Instance.GetObjectForType("NavmeshDummyObstacle", false);
				dummyObstacle.transform.position = Singleton<GridController>.Instance.CellToWorldPos(cell);
				pool.Add(dummyObstacle);
			}
		}

		while (m_SM.CurrentState != (int)State.MoveTrack)
		{
			yield return null;
		}

		foreach (GameObject dummyObstacle in pool)
		{
			Singleton<PoolManager>.Instance.PoolObject(dummyObstacle);
		}
	}

	/// <summary>
	/// Leaves the track for a navmesh walk to m_RandomedLastPosition, grants the experience, clears
	/// the path and race flags, and removes the rider.
	/// </summary>
	void EndTrack()
	{
		// The switch happens first; the later field writes land before MoveNavmesh's next Update
		// tick reads them.
		m_SM.SetState((int)State.MoveNavmesh);
		m_CurrentObstacle = null;
		AudioManager.Instance.Play(AudioID_Global.music_landscaping, null);

		StartCoroutine(StopRunningTrackAfterDelay());

		m_RunningTrack = false;
		LandscapingCamera.Instance.ChangeState(LandscapingCamera.States.Transition);
		m_FXAnimatorRun.SetTrigger("OFF");
		m_Agent.enabled = true;
		m_Agent.SetDestination(m_RandomedLastPosition);
		// Clearing the path is what lets the navmesh arrival check return the horse to Idle and
		// lets taps start another race.
		m_CurrentPath.Clear();
		m_Animator.ResetTrigger(m_LocomotionParameter);
		m_AnimatorCurrentSpeedBlend = 1.0f;
		m_EndTrackSlowdown = false;
		m_EndOfTrack = true;
		m_InitiateRandom = true;
		// A very large acceleration makes the agent reach m_Speed almost at once, so the horse
		// leaves the track at roughly its running speed.
		m_Agent.acceleration = 10000;
		m_Agent.speed = m_Speed;

		if (m_WishActivated == true) {
			// The wish bonus is added only if a wish was active when the track ended.
			GameplayManager.Instance.GainExperience(m_TrackExpSum + LandscapingManager.Instance.m_AddedExpOnTrackWish);
			AudioManager.Instance.Play(AudioID_Global.ui_wish_solved, null);
		} else {
			GameplayManager.Instance.GainExperience(m_TrackExpSum);
		}
		m_WishActivated = false;
		
		TutorialManager.Instance.CompleteTutorial(TutorialId.RACE_READY);
		m_AnimatorLastSpeed = 0.0f;
		StartCoroutine(DeactivatePaula());
	}

	/// <summary>
	/// Holds the manager's race flag for 2.5 s after the track, which blocks taps and lets the
	/// navmesh arrival stop the running sound.
	/// </summary>
	IEnumerator StopRunningTrackAfterDelay()
	{
		yield return new WaitForSeconds(2.5f);
		LandscapingManager.Instance.RunningTrack = false;
		m_EndOfTrack = false;
	}

	/// <summary>
	/// Picks the post-track destination beyond the track's end. It steps outward from the last
	/// point in the direction from the third-to-last point to the last point, half that vector per
	/// step (k = 1 gives last + 0.5 × delta), one step per frame, until the cell changes.
	/// </summary>
	IEnumerator RandomEndOfPath()
	{
		Cell i_DestinationCell = Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[m_CurrentPath.Count - 1]);
		Cell i_NextCellInPath;
		float i_SeekIndex = 1;
		i_NextCellInPath = i_DestinationCell;
		while (i_NextCellInPath == i_DestinationCell && i_SeekIndex < 50) {
			i_NextCellInPath = Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[m_CurrentPath.Count - 1] + ((m_CurrentPath[m_CurrentPath.Count - 1] - m_CurrentPath[m_CurrentPath.Count - 3]) * i_SeekIndex * .5f));
			i_SeekIndex++;
			yield return null;
		}
		// The search found a new cell within 49 steps, so RandomPosition searches from there,
		// shifting by the same cell step each try; otherwise the horse returns to where it was
		// tapped.
		if (i_SeekIndex < 50) {
			Cell i_Difference = new Cell(i_NextCellInPath.x - i_DestinationCell.x, i_NextCellInPath.y - i_DestinationCell.y);
			StartCoroutine(RandomPosition(i_NextCellInPath, 0, i_Difference));
		} else {
			m_RandomedLastPosition = m_InitialPosition;
		}
	}

	/// <summary>
	/// Starts a random walk search from the horse's current cell; called only from Idle.
	/// </summary>
	void SetDestination()
	{
		Cell i_Current = Singleton<GridController>.Instance.WorldPosToCell(this.transform.position);
		StartCoroutine(RandomPosition(i_Current));
	}

	/// <summary>
	/// Checks rings 0 to 4. Ring 0 first tests the cell itself. After each failed ring the centre
	/// moves by i_Increment, so the search keeps heading away from the track. Each try waits one
	/// frame. If all five fail, the target is the starting cell.
	/// </summary>
	IEnumerator RandomPosition(Cell i_Cell, int i_SquarePower, Cell i_Increment)
	{
		bool i_Found = false;
		Cell i_NewCell = i_Cell;
		while (!i_Found)
		{
			if (i_SquarePower >= 5)
				break;
			List<Cell> i_AvailablePositions = GetAvailablePosition(i_Cell, i_SquarePower, true);
			if (i_AvailablePositions.Count > 0)
			{
				i_NewCell = new Cell(i_AvailablePositions[UnityEngine.Random.Range(0, i_AvailablePositions.Count)]);
				i_Found = true;
			}
			i_SquarePower++;
			i_Cell.x += i_Increment.x;
			i_Cell.y += i_Increment.y;
			yield return null;
		}
		m_RandomedLastPosition = Singleton<GridController>.Instance.CellToWorldPos(i_NewCell);
	}

	/// <summary>
	/// Searches growing rings around the cell, one ring per frame, up to the larger grid dimension.
	/// From radius 5 on, track cells count as free. It then waits for IdleComplete before walking,
	/// and gives up if a race started meanwhile.
	/// </summary>
	IEnumerator RandomPosition(Cell i_Cell)
	{
		bool i_Found = false;
		int i_SquarePower = 1;
		Cell i_NewCell = i_Cell;
		// Holds FixedUpdateIdle off while this coroutine runs, so searches never overlap.
		m_RandomingAPosition = true;
		while (!i_Found && i_SquarePower < Mathf.Max(GridController.m_GridWidth, GridController.m_GridHeight))
		{
			List<Cell> i_AvailablePositions = null;
			if (i_SquarePower < 5) {
				i_AvailablePositions = GetAvailablePosition(i_Cell, i_SquarePower, false);
			} else {
				i_AvailablePositions = GetAvailablePosition(i_Cell, i_SquarePower, false, false);
			}
			if (i_AvailablePositions.Count > 0)
			{
				i_NewCell = new Cell(i_AvailablePositions[UnityEngine.Random.Range(0, i_AvailablePositions.Count)]);
				i_Found = true;
			}
			i_SquarePower++;
			yield return null;
		}
		while (!m_IdleComplete) {
			yield return null;

		}
		m_RandomingAPosition = false;

		// A race started during the wait takes over the agent, so the walk is dropped.
		if (m_RunningTrack == false) {
			m_Agent.SetDestination(Singleton<GridController>.Instance.CellToWorldPos(i_NewCell));
			m_Animator.SetTrigger(m_LocomotionParameter);
			m_SM.SetState((int)State.MoveNavmesh);
			HandleWalkSound();
		}
	}

	/// <summary>
	/// Returns the free cells on the square ring at distance i_Power from i_Cell. The top and
	/// bottom rows span 2p+1 cells each and the side columns 2p−1 each, for 8p cells, e.g. 8 at p =
	/// 1. With i_CheckItself, a free centre is returned alone. At p = 0 both rows are the centre
	/// itself, so it can appear twice.
	/// </summary>
	List<Cell> GetAvailablePosition(Cell i_Cell, int i_Power, bool i_CheckItself = false, bool i_ExcludeTrackCell = true)
	{
		List<Cell> i_ReturnCells = new List<Cell>();
		if (i_CheckItself && Singleton<GridController>.Instance.IsCellAvailable(i_Cell, i_ExcludeTrackCell))
		{
			i_ReturnCells.Add(i_Cell);
			return i_ReturnCells;
		}
		int i_X = 0;
		int i_Y = 0;
		Cell i_LocalCell = new Cell(i_Cell);
		// Power +2 on all sides
		for (i_X = i_Cell.x - i_Power; i_X <= i_Cell.x + i_Power; i_X++)
		{
			// The rows include both corners; the column loop below starts one cell in from each
			// corner so corners are not checked twice.
			i_LocalCell.x = i_X;
			// Upper side
			i_LocalCell.y = i_Cell.y + i_Power;
			if (Singleton<GridController>.Instance.IsCellAvailable(i_LocalCell, i_ExcludeTrackCell))
			{
				i_ReturnCells.Add(i_LocalCell);
			}

			// Lower side
			i_LocalCell.y = i_Cell.y - i_Power;
			if (Singleton<GridController>.Instance.IsCellAvailable(i_LocalCell, i_ExcludeTrackCell))
			{
				i_ReturnCells.Add(i_LocalCell);
			}
		}
		// Power +2 on all sides
		for (i_Y = i_Cell.y - i_Power + 1; i_Y <= i_Cell.y + i_Power - 1; i_Y++)
		{
			// Right side
			i_LocalCell.x = i_Cell.x + i_Power;
			// Side columns cover only the cells between the top and bottom rows.
			i_LocalCell.y = i_Y;
			if (Singleton<GridController>.Instance.IsCellAvailable(i_LocalCell, i_ExcludeTrackCell))
			{
				i_ReturnCells.Add(i_LocalCell);
			}

			// Left side
			i_LocalCell.x = i_Cell.x - i_Power;
			if (Singleton<GridController>.Instance.IsCellAvailable(i_LocalCell, i_ExcludeTrackCell))
			{
				i_ReturnCells.Add(i_LocalCell);
			}
		}
		return i_ReturnCells;
	}
    #region LandscapingJump

    /// <summary>
    /// Reacts only on the track, not within the last 5 points (e.g. index 15 or more on a 20-point
    /// path), not mid-jump, and not to the obstacle already being jumped.
    /// </summary>
    public void TriggerEnter(Collider i_Collider)
    {
		if (m_SM.CurrentState != (int)State.MoveTrack || m_CurrentPathIndex >= m_CurrentPath.Count - 5 || m_Jumping || m_CurrentObstacle == i_Collider.gameObject) {
			return;
		}

		// Hop skip and jump
		ObstacleObject i_Obs = i_Collider.GetComponent<ObstacleObject>();
		// Colliders without an ObstacleObject are ignored.
		if (i_Obs != null) {
			
			Singleton<FxManager>.Instance.SpawnFX(LandscapingManager.Instance.m_FXObstacleJump, 3f, i_Obs.transform.position + Vector3.up, Quaternion.identity, 0, 0.2f, AudioID_Global.ui_jump_fx);
			AudioManager.Instance.Play(AudioID_Global.chr_horse_jump, this.transform);
			m_CurrentObstacle = i_Collider.gameObject;
			m_Jumping = true;
			
			if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_running))
			{
				AudioManager.Instance.Stop(AudioID_Global.chr_horse_running);
			}
			// Re-arms the run loop so it restarts after the landing sound ends.
			m_HandleNextRunSound = true;
			// Jump !	
			m_Animator.SetFloat(m_HeightParameter, i_Obs.m_HeightValue);
			// The height is written before the trigger so the jump uses this obstacle's height.
			m_Animator.SetTrigger(m_JumpParameter);
			// The obstacle's experience joins the track sum paid out by EndTrack.
			m_TrackExpSum += i_Obs.Data.m_ExpOnCompletion;
		}
    }

	/// <summary>
	/// Clears the jump state and plays the landing sound; the m_Jumping check keeps a second call
	/// from playing it twice.
	/// </summary>
	void OnJumpEnd()
	{
		if (m_Jumping) {
			m_Jumping = false;
			m_CurrentObstacle = null;
			AudioManager.Instance.Play(AudioID_Global.chr_horse_land, this.transform);
		}
	}

	/// Path merging
	void MoveObstaclesInPathEntry()
	{
		// Remove from start
		int i_PassingIndex = 0;
		// Finds how many leading points sit on obstacle cells and removes them in one go, so the
		// track starts on the first free cell.
		for (; i_PassingIndex < m_CurrentPath.Count; i_PassingIndex++)
		{
			if (!Singleton<GridController>.Instance.GetCell(Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[i_PassingIndex])).m_HasObstacle)
			{
				break;
			}
		}
		m_CurrentPath.RemoveRange(0, i_PassingIndex);

		// Remove from end
		for (int i = m_CurrentPath.Count - 1; Singleton<GridController>.Instance.GetCell(Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[i])).m_HasObstacle; i--)
		{
			// Drops trailing points on obstacle cells, from the last point backward.
			m_CurrentPath.RemoveAt(i);
		}
		// Avoid pile
		if (Singleton<GridController>.Instance.GetCell(Singleton<GridController>.Instance.WorldPosToCell(m_CurrentPath[m_CurrentPath.Count - 1])).m_HasObstacle)
		{
			m_CurrentPath.RemoveAt(m_CurrentPath.Count - 1);
		}
	}

    #endregion

    #region Events
    /// <summary>
    /// Taps on the horse are accepted only while the manager reports no interaction.
    /// </summary>
    void StateChanged(InteractionState i_Interaction, DrawState i_Draw)
    {
        // Can tap on horse if not interacting with env
		m_CanTap = i_Interaction == InteractionState.None;
    }

	/// <summary>
	/// Clears m_IdleComplete so a pending RandomPosition waits, and silences the walking sound.
	/// </summary>
	void IdleStart()
	{
		m_IdleComplete = false;
		if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse_walking)) {
			AudioManager.Instance.Stop(AudioID_Global.chr_horse_walking);
		}
	}

	void IdleComplete()
	{
		m_IdleComplete = true;
	}

	void PlayIdleSound()
	{
		// Horse types other than these four play no idle sound.
		switch (m_Type) {
		case HorseType.Bella:
			if (!AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse02_idle))
				AudioManager.Instance.Play(AudioID_Global.chr_horse02_idle, this.transform);
			break;
		case HorseType.Sparky:
			if (!AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse03_idle))
				AudioManager.Instance.Play(AudioID_Global.chr_horse03_idle, this.transform);
			break;
		case HorseType.Jumper:
			if (!AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse01_idle))
				AudioManager.Instance.Play(AudioID_Global.chr_horse01_idle, this.transform);
			break;
		case HorseType.Lucy:
			if (!AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse04_idle))
				AudioManager.Instance.Play(AudioID_Global.chr_horse04_idle, this.transform);	
			break;
		}
	}

	/// <summary>
	/// Stops the first of the four idle sounds found playing; others stay on.
	/// </summary>
	void StopIdleSound()
	{
		if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse01_idle))
			AudioManager.Instance.Stop(AudioID_Global.chr_horse01_idle);
		else if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse02_idle))
			AudioManager.Instance.Stop(AudioID_Global.chr_horse02_idle);
		else if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse03_idle))
			AudioManager.Instance.Stop(AudioID_Global.chr_horse03_idle);
		else if (AudioManager.Instance.IsPlaying(AudioID_Global.chr_horse04_idle))
			AudioManager.Instance.Stop(AudioID_Global.chr_horse04_idle);
	}

	/// <summary>
	/// Starts a race: it fetches the track path at the horse's cell, orients and trims it, plays
	/// the rear-up, and has the agent creep toward the first point. StartRace later raises the
	/// speed to 6 once the rear-up ends. Taps need the MOVE_CAMERA tutorial done, taps enabled and
	/// no race running, and before RACE_READY is done an active wish as well.
	/// </summary>
	public void ClickHorse(UnityEngine.EventSystems.PointerEventData i_EventData)
    {
		if (!TutorialManager.Instance.IsTutorialComplete(TutorialId.MOVE_CAMERA) || 
			!m_CanTap ||
			m_CurrentPath.Count > 0 ||
			LandscapingManager.Instance.RunningTrack) {
			return;
		}

		if (!TutorialManager.Instance.IsTutorialComplete(TutorialId.RACE_READY) && !m_WishActivated) {
			return;
		}

		m_CurrentPathIndex = 0;
		Cell i_Current = Singleton<GridController>.Instance.WorldPosToCell(this.transform.position);
		if (LandscapingManager.Exists())
		{
			// A count of 0 means no track touches this cell, and the tap does nothing.
			m_PathInfo = Singleton<GridController>.Instance.GetPath(i_Current);
			if (m_PathInfo.m_Count == 0)
			{
				// Nothing here ! YET
				return;
			}
			if (m_WishActivated)
			{
				// The wish bubble is removed when the race starts, but m_WishActivated stays set
				// so EndTrack can pay the bonus.
				HUDNotificationWindow.Instance.DeleteObject(this.transform);
			}
			m_CurrentPath = m_PathInfo.m_PointPath;
			// Start from the nearer end
			if (Vector3.Distance(m_CurrentPath[0], this.transform.position) > Vector3.Distance(m_CurrentPath[m_CurrentPath.Count - 1], this.transform.position))
			{
				// Reversed so the horse enters at whichever end is nearer.
				m_CurrentPath.Reverse();
			}

			// Computed from the untrimmed count, before MoveObstaclesInPathEntry shortens the
			// path.
			m_TrackExpSum = LandscapingManager.Instance.m_BaseEXPCompletingTrack * m_PathInfo.m_Count;
			
			MoveObstaclesInPathEntry();

			m_Animator.SetTrigger(m_HaleParameter);
			// m_Haling stops the navmesh lean and the switch to MoveTrack until FinishHaling runs.
			m_Haling = true;

			if (m_PathInfo.m_Count > 1) {
				// Only multi-cell tracks get dummy obstacles, since the spawn needs a next cell to
				// take a direction from.
				SpawnDummyObstacles();
			}

			Singleton<FxManager>.Instance.SpawnFX(LandscapingManager.Instance.m_FXRaceStart, 3f, transform.position, Quaternion.identity, 0, 0.0f);
			m_CurrentPathIndex = 0;
            m_Agent.enabled = true;
			// Speed 0 holds the horse still while the rear-up starts; it becomes 0.1 once the
			// destination is set and 6 in StartRace.
			m_Agent.speed = 0;
			m_Speed = 0;
            m_Animator.SetFloat(m_SpeedParameter, 0);
			m_Animator.SetFloat(m_SideParameter, 0);
			PaulaSpawner.m_Paula.SetFloat("Variation", 0f);
			m_AnimatorCurrentSpeedBlend = 0.0f;
			LandscapingManager.Instance.RunningTrack = true;
			m_RunningTrack = true;
			StartCoroutine(StartRace());
			StartCoroutine(SetFollowAfterDelay(0.5f));
			AudioManager.Instance.Play(AudioID_Global.chr_horse_rearup, this.transform);
			// Fallback target for the post-track walk if RandomEndOfPath finds no cell beyond the
			// end.
			m_InitialPosition = this.transform.position;
			StartCoroutine(RandomEndOfPath());

			m_Agent.SetDestination(m_CurrentPath[m_CurrentPathIndex]);
			m_Agent.speed = 0.1f;
			AudioManager.Instance.Play(AudioID_Global.music_racing, null);

		}
    }

	/// <summary>
	/// Seats the rider on m_PaulaPosition at a fixed local offset and arms the happy-sound timer
	/// that UpdateMovingTrack counts down.
	/// </summary>
	IEnumerator ActivatePaula()
	{
		PaulaSpawner.m_Racing = true;
		Singleton<FxManager>.Instance.SpawnFX(LandscapingManager.Instance.m_FXPaulaOnHorse, 3f, m_PaulaPosition.position, Quaternion.identity, 0, 0.0f, AudioID_Global.NONE, this.transform);
		PaulaSpawner.m_Paula.SetBool("Race", true);
		PaulaSpawner.m_Paula.transform.SetParent(m_PaulaPosition);
		PaulaSpawner.m_Paula.transform.localPosition = new Vector3(0, 0.198f, 0.48f);
		PaulaSpawner.m_Paula.transform.localRotation = Quaternion.identity;
		PaulaSpawner.m_Paula.transform.localScale = Vector3.one;
		AudioManager.Instance.Play(AudioID_Global.chr_female_happy, PaulaSpawner.m_Paula.transform);
		m_TimerHappy = UnityEngine.Random.Range(3, 5);
		yield return new WaitForSeconds(0.05f);

	}

	/// <summary>
	/// The effect plays first; the rider is unparented and reset 0.05 s later.
	/// </summary>
	IEnumerator DeactivatePaula()
	{
		PaulaSpawner.m_Racing = false;
		Singleton<FxManager>.Instance.SpawnFX(LandscapingManager.Instance.m_FXPaulaOnHorse, 3f, m_PaulaPosition.position, Quaternion.identity, 0, 0.0f, AudioID_Global.NONE, this.transform);

		yield return new WaitForSeconds(0.05f);

		PaulaSpawner.m_Paula.SetBool("Race", false);
		PaulaSpawner.m_Paula.transform.SetParent(null);
		PaulaSpawner.ResetPosition();
	}

	/// <summary>
	/// Ends the rear-up: StartRace sees m_Haling false on its next frame and the rider is seated.
	/// </summary>
	void FinishHaling()
	{
		m_Haling = false;
		StartCoroutine(ActivatePaula());
	}

	/// <summary>
	/// Waits one frame, then until the rear-up ends, then sets the agent's speed to 6 and starts
	/// the navmesh approach to the track.
	/// </summary>
	IEnumerator StartRace()
    {
		yield return null;
		while (m_Haling)
		{
			yield return null;
		}
		m_Agent.speed = 6;
        m_SM.SetState((int)State.MoveNavmesh);

		yield break;
    }

	/// <summary>
	/// The camera switches to following the horse half a second after the tap.
	/// </summary>
	IEnumerator SetFollowAfterDelay(float i_Time)
	{
		yield return new WaitForSeconds(i_Time);
		LandscapingCamera.Instance.ChangeState(LandscapingCamera.States.FollowHorse);
		LandscapingCamera.Instance.m_Target = this.transform;
		yield break;
	}

	#endregion
	#region Helpers


	/// <summary>
	/// Returns the signed angle between the horse's forward direction and the path from i_CheckPrev
	/// to i_CheckNext points around the current index; indices are clamped to the path. Near the
	/// end it aims at m_RandomedLastPosition instead. With i_ShortenPath, a bend of 92° or more
	/// jumps the index to two points past the look-ahead, e.g. index 10 gives 16 + 2 = 18, clamped
	/// to the last point.
	/// </summary>
	float FindPathTendencyAverage(int i_CheckPrev, int i_CheckNext, bool i_ShortenPath = false)
	{
		float i_AngleData;
		Vector3 i_CrossPoint;
		int i_PrevOne = Mathf.Clamp(m_CurrentPathIndex + i_CheckPrev, 0, m_CurrentPath.Count - 1);
		int i_NextOne = Mathf.Clamp(m_CurrentPathIndex + i_CheckNext, 0, m_CurrentPath.Count - 1);
		// When the look-ahead reaches the last point, the angle uses the post-track target so the
		// horse eases toward its exit.
		if (m_CurrentPathIndex + i_CheckNext >= m_CurrentPath.Count - 1) {
			i_AngleData = Vector3.Angle(this.transform.forward, m_RandomedLastPosition - m_CurrentPath[i_PrevOne]);
			i_CrossPoint = Vector3.Cross(this.transform.forward, m_RandomedLastPosition - m_CurrentPath[i_PrevOne]);
		} else {
			i_AngleData = Vector3.Angle(this.transform.forward, m_CurrentPath[i_NextOne] - m_CurrentPath[i_PrevOne]);
			i_CrossPoint = Vector3.Cross(this.transform.forward, m_CurrentPath[i_NextOne] - m_CurrentPath[i_PrevOne]);
		}

		if (i_ShortenPath && i_AngleData >= 92 && !m_RotationShortened) {
			m_RotationShortened = true;
			m_CurrentPathIndex = i_NextOne + 2;
			m_CurrentPathIndex = Mathf.Clamp(m_CurrentPathIndex, 0, m_CurrentPath.Count - 1);
		}
		// Negative y means the direction lies to the horse's left, matching the sign used by the
		// lean.
		if (i_CrossPoint.y < 0)
		{
			i_AngleData = -i_AngleData;
		}
		return i_AngleData;
	}

	/// <summary>
	/// Same signed angle, but from a given world point to the path point i_CheckNext ahead; no
	/// end-of-path or skip handling.
	/// </summary>
	float FindPathTendencyAverage(Vector3 i_CheckPrev, int i_CheckNext)
	{
		int i_NextOne = Mathf.Clamp(m_CurrentPathIndex + i_CheckNext, 0, m_CurrentPath.Count - 1);
		float i_AngleData = Vector3.Angle(this.transform.forward, m_CurrentPath[i_NextOne] - i_CheckPrev);
		if (Vector3.Cross(this.transform.forward, m_CurrentPath[i_NextOne] - i_CheckPrev).y < 0)
		{
			i_AngleData = -i_AngleData;
		}
		return i_AngleData;
	}

    void OnDrawGizmos()
    {
        // Draws the path points in red, the follow point in black and the horse in blue.
        if (m_CurrentPath.Count > 0)
        {
            foreach (Vector3 i_Pos in m_CurrentPath)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(i_Pos, 0.2f);
            }
            Gizmos.color = Color.black;
            Gizmos.DrawSphere(m_FollowPoint, 0.1f);
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(this.transform.position, 0.1f);
        }

        if (m_CurrentPath.Count > 0)
        {
            Gizmos.color = Color.red;
            // The larger spheres mark the path's start (red) and end (blue) after any reversal.
            Gizmos.DrawSphere(m_CurrentPath[0], 1f);
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(m_CurrentPath[m_CurrentPath.Count - 1], 1f);
        }
    }

	#endregion
}
