/*
 * Shows the active children of m_RootViewer as a row of models and moves a viewer camera between
 * them from touch input. Init, called from Start, builds one AssetEllements per included child,
 * optionally sorts them, spaces them, and gives each a camera distance that frames it against its
 * neighbours; until that list has entries, Update returns at once. Update runs a small state
 * machine: IDLE reads one-finger swipes and double taps and two-finger pinch and pan, LEFT_MOVE
 * and RIGHT_MOVE animate the camera from one model to the next, and ZOOM_MOVE eases it back to the
 * current model's framing. The same method restarts the current model's clip once its length has
 * elapsed and reports the camera position to m_AssetViewerWindow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AssetViewerManager : MonoBehaviour
{
    [Header("Save Settings Files")]
    public AssetViewerSettings m_AssetViewerSettings;

    [Header("Models Folder")]
    public GameObject m_RootViewer;

    [Header("Viewer Camera")]
    public Camera m_ViewerCamera;
    public Transform m_ViewerPosition;
    public Transform m_ScenePosition;
    public AssetViewerCamera m_AssetViewerCamera;

    [Header("Background Camera")]
    public Camera m_ViewerCameraBackGround;
    public GameObject m_Background;

    [Header("Viewer Material")]
    public Material m_MatAssetViewer;

    [Header("Viewer Shader")]
    public Shader m_Unlit; 
    public Shader m_Lambert;

    private static readonly string m_PathScene = "Scenes/AssetViewer";
    /// <summary>
    /// Static, so these view options and the idle rotation are shared by every instance of the
    /// viewer.
    /// </summary>
    public static bool m_IsNormalizeModel = false;
    public static bool m_IsModelPivot = false;
    /// <summary>
    /// Rotation given to each model when the list is built and when a double tap resets the view:
    /// 180 degrees about world Y.
    /// </summary>
    public static Quaternion m_RotateIdle = Quaternion.AngleAxis(180f, Vector3.up);
    public static int m_SelectRotation = 0;
    private const float SPEEDROT = 200.0f;
    private const float MINSPEED = 1.0f;
    private const float MAXSPEED = 3.0f;
    /// <summary>
    /// A one-finger drag shorter than this fraction of the screen width is a preview that snaps
    /// back on release; reaching it switches model.
    /// </summary>
    private const float SCREENPENCENT = 0.5f;
    private const float MINZOOM = -0.3f;
    /// <summary>
    /// Farthest camera z a pinch may reach; spreading the fingers raises z towards zero and the
    /// models.
    /// </summary>
    private const float MAXZOOM = -10f;
    /// <summary>
    /// ZOOM_MOVE advances m_Timer by MOVESPEED * 2 per second, so a double-tap reset takes about
    /// 1/6 s; the grid move uses ZOOMSPEED * 2, about 1/4 s.
    /// </summary>
    private const float MOVESPEED = 3.0f;
    private const float ZOOMSPEED = 2f;
    /// <summary>
    /// Spacing used at the last placement; Update re-places the models when DistanceBetweenObj
    /// differs from it, so spacing edits apply while running.
    /// </summary>
    private float m_OldDistanceBetween = 4f;

    //MACHINE STATE
    private State m_State = State.IDLE;
    /// <summary>
    /// IDLE is the only state that reads touches; the other three each run one animation and return
    /// to IDLE once m_Timer passes 1.
    /// </summary>
    public enum State
    {
        IDLE,
        LEFT_MOVE,
        RIGHT_MOVE,
        ZOOM_MOVE
    }
    //MACHINE STATE

    private int m_CurrentIndexAsset = 0;
    /// <summary>
    /// Animation progress from 0 to 1, shared by the swipe, zoom and grid moves; the !m_IsMoveGrid
    /// check in IDLE keeps a one-finger gesture from starting while the grid move is using it.
    /// </summary>
    float m_Timer;
    /// <summary>
    /// Seconds the current one-finger drag has lasted and the speed SetSwapeSpeed derives from it.
    /// </summary>
    float m_SwipeTime = 0f;
    float m_SpeedSwipe = 0f;
    /// <summary>
    /// True from a one-finger press outside the UI until the swipe is resolved; a second finger
    /// also clears it and starts the grid move.
    /// </summary>
    bool m_SwipeDown = false;
    private Vector2 m_StartPos = new Vector2();

    private float m_DoubleClickStart = 0;
    /// <summary>
    /// Seconds the current clip has played, compared with the clip length in AnimatorIsPlaying.
    /// </summary>
    private float m_TimeAnim;
    /// <summary>
    /// True when the pending LEFT_MOVE or RIGHT_MOVE only returns to the same model, so the
    /// animation list is not refreshed when it ends.
    /// </summary>
    private bool m_IsReturnPos = false;
    /// <summary>
    /// World width visible at the camera's distance, measured when a two-finger pan starts and used
    /// to turn pixels into world units.
    /// </summary>
    private float m_TranslateFrustumWidth;

    /// <summary>
    /// Supplies the rotation slider, the animation dropdown, the UI rects that block touches and
    /// the camera position display.
    /// </summary>
    public AssetViewerWindow m_AssetViewerWindow; //For informations
    /// <summary>
    /// True while the scene position glides under the current model after a pinch starts.
    /// </summary>
    private bool m_IsMoveGrid = false;
    /// <summary>
    /// One entry per included child, in display order after PlaceAssetEllements;
    /// m_CurrentIndexAsset indexes it.
    /// </summary>
    List<AssetEllements> m_ListAssetEllements = new List<AssetEllements>();

    private Vector2 m_MouseOrigine = new Vector2();
    private Vector2 m_MoveTarget = new Vector2();
    /// <summary>
    /// Pan offset of the current model at the moment the two-finger pan began; later frames add the
    /// finger movement to it.
    /// </summary>
    private Vector2 m_TranslateOffset = new Vector2();
    /// <summary>
    /// Camera position when a double tap started the ZOOM_MOVE animation.
    /// </summary>
    private Vector3 m_TempZoomPosition = new Vector3();
    /// <summary>
    /// Scene position when the pinch started the grid move.
    /// </summary>
    private Vector3 m_TempGridPosition = new Vector3();
    public static string PathScene { get { return m_PathScene; } }
    public List<AssetEllements> ListAssetEllements { get { return m_ListAssetEllements; } }
    /// <summary>
    /// With normalized models the spacing is fixed at 1 unit; otherwise it comes from the settings
    /// asset.
    /// </summary>
    public float DistanceBetweenObj { get { return m_IsNormalizeModel ? 1 : m_AssetViewerSettings.m_DistanceBetweenObj; } }

    /// <summary>
    /// Scene view aid: red boxes show each active model's total renderer bounds, blue boxes its
    /// master bounds when models are normalized.
    /// </summary>
    void OnDrawGizmos()
    {
        foreach(AssetEllements obj in m_ListAssetEllements)
        {
            if (obj.m_GameObject.activeSelf)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(obj.m_TotalBounds.center, obj.m_TotalBounds.size);

                if (m_IsNormalizeModel)
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawWireCube(obj.m_MasterBounds.center, obj.m_MasterBounds.size);
                }
            }
            
        }
    }
    void Start()
    {
        // Seeds the spacing Update compares against, so with unnormalized models the first Update
        // sees no change.
        m_OldDistanceBetween = m_AssetViewerSettings.m_DistanceBetweenObj;
        Init();
    }

    /// <summary>
    /// Rebuilds the model list from the root's children and, when any were included, orders, spaces
    /// and frames them; it can be called again to rebuild.
    /// </summary>
    public void Init()
    {
        CreateAssetEllements();
        if(m_ListAssetEllements.Count > 0)
            PlaceAssetEllements();
    }
   
    //CAMERA CONTROLLER
    void Update()
    {
        // Nothing to view until Init has included at least one model.
        if (m_ListAssetEllements == null || m_ListAssetEllements.Count == 0)
            return;

        switch (m_State)
        {
            //POSSIBLE TO CHANGE MODEL
            case State.IDLE:

                // One finger: a double tap resets the view, a press starts a swipe, a drag
                // previews the neighbour, and a release snaps back or changes model. Ignored while
                // the grid move runs.
                if (Input.touchCount == 1 && !m_IsMoveGrid)
                {
                    // Clears pinch tracking so the next two-finger gesture starts without a zoom
                    // step.
                    curDist = 0;
                    lastDist = 0;
                    difDist = 0;

                    //Double Touch
                    if (Input.GetTouch(0).tapCount == 2)
                    {
                        // A second tap, as counted by the platform, resets the view unless it
                        // lands on a UI rect.
                        if(!IsIntersectUI(Input.GetTouch(0).position))
                            DoubleClick();
                    }
                    //Begin Touch
                    else if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        if (!IsIntersectUI(Input.GetTouch(0).position))
                        {
                            // Records start time and position; a touch that begins over UI never
                            // sets m_SwipeDown, so its move and end phases are ignored.
                            m_SwipeTime = 0;
                            m_Timer = 0f;
                            m_StartPos.Set(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                            m_SwipeDown = true;
                        }
                    }
                    //End Touch
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        if (m_SwipeDown)
                        {
                            // Example on a 1000 px wide screen: releasing 300 px to the left gives
                            // dist -300, under the 500 px threshold, so the view returns to the
                            // current model starting from t = 0.7.
                            float dist = Input.GetTouch(0).position.x - m_StartPos.x;
                            if (Mathf.Abs(dist) < Screen.width * SCREENPENCENT)
                            {
                                if (dist < 0)
                                {
                                    // Short swipe: the increment here and the decrement inside
                                    // ModelTranslateLeft cancel, so the index is unchanged while
                                    // LEFT_MOVE animates from the next model back to the current
                                    // one, starting where the drag preview left the camera.
                                    if (m_CurrentIndexAsset < m_ListAssetEllements.Count - 1)
                                    {
                                        ++m_CurrentIndexAsset;
                                        SetSwapeSpeed();
                                        m_IsReturnPos = true;
                                        ModelTranslateLeft(1f - Mathf.Abs(dist) / Screen.width);
                                    }
                                }
                                else
                                {
                                    // Mirror case for a short drag to the right: RIGHT_MOVE
                                    // returns from the previous model.
                                    if (m_CurrentIndexAsset > 0)
                                    {
                                        --m_CurrentIndexAsset;
                                        SetSwapeSpeed();
                                        m_IsReturnPos = true;
                                        ModelTranslateRight(1f - Mathf.Abs(dist) / Screen.width);
                                    }
                                }
                            }
                            else
                            {
                                // Reached only when the threshold is crossed on the release frame
                                // itself, since a drag that crossed it earlier already switched
                                // and cleared m_SwipeDown. Dragging left goes to the next model
                                // through RIGHT_MOVE, dragging right to the previous one; at
                                // either end of the list the translate call does nothing.
                                if (dist < 0)
                                {
                                    SetSwapeSpeed();
                                    m_IsReturnPos = false;
                                    ModelTranslateRight(1f - Mathf.Abs(dist) / Screen.width);
                                    m_AssetViewerWindow.m_RotationSlider.value = 0;
                                }
                                else
                                {
                                    SetSwapeSpeed();
                                    m_IsReturnPos = false;
                                    ModelTranslateLeft(1f - Mathf.Abs(dist) / Screen.width);
                                    m_AssetViewerWindow.m_RotationSlider.value = 0;
                                }
                            }

                            m_SwipeDown = false;
                        }
                    }
                    //Computing of Touch
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
                    {
                        // Drag preview: t = 1 - |dist| / Screen.width puts the camera between the
                        // current model at t = 1 and the neighbour in the drag direction; with no
                        // neighbour there is no preview.
                        if (m_SwipeDown)
                        {
                            // Only Moved and Stationary frames add to the swipe time, which sets
                            // the animation speed at release.
                            m_SwipeTime += Time.deltaTime;
                            float dist = Input.GetTouch(0).position.x - m_StartPos.x;
                            if (Mathf.Abs(dist) < Screen.width * SCREENPENCENT)
                            {
                                if (m_CurrentIndexAsset < m_ListAssetEllements.Count - 1 && dist < 0)
                                {
                                    CameraLerp(m_ListAssetEllements[m_CurrentIndexAsset + 1], m_ListAssetEllements[m_CurrentIndexAsset],
                                        1f - Mathf.Abs(dist) / Screen.width);
                                }
                                else if (m_CurrentIndexAsset > 0 && dist >= 0)
                                {
                                    CameraLerp(m_ListAssetEllements[m_CurrentIndexAsset - 1], m_ListAssetEllements[m_CurrentIndexAsset],
                                        1f - Mathf.Abs(dist) / Screen.width);
                                }
                            }
                            else
                            {
                                // Crossing half the screen width switches model mid-drag and ends
                                // the swipe; at 600 px of 1000 the move starts at t = 0.4.
                                if (dist < 0)
                                {
                                    SetSwapeSpeed();
                                    ModelTranslateRight(1f - Mathf.Abs(dist) / Screen.width);
                                    m_AssetViewerWindow.m_RotationSlider.value = 0;
                                    m_SwipeDown = false;
                                }
                                else
                                {
                                    SetSwapeSpeed();
                                    ModelTranslateLeft(1f - Mathf.Abs(dist) / Screen.width);
                                    m_AssetViewerWindow.m_RotationSlider.value = 0;
                                    m_SwipeDown = false;
                                }
                            }
                        }
                    }
                }
                //Multi Touch - Zooming
                else if (Input.touchCount == 2)
                {
                    // First frame of a pinch that interrupts a one-finger swipe: stores the
                    // current pan as the model's offset, x measured from its m_OriginePosition and
                    // y from its bounds centre, then starts the grid move towards the current
                    // model.
                    if (m_SwipeDown)
                    {
                        //Save translate offset
                        m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.Set(
                            m_ViewerPosition.position.x - m_ListAssetEllements[m_CurrentIndexAsset].m_OriginePosition.x,
                            m_ViewerPosition.position.y - m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.y
                            );

                        m_SwipeDown = false;
                        m_TempGridPosition.Set(m_ScenePosition.position.x, m_ScenePosition.position.y, m_ScenePosition.position.z);
                        m_IsMoveGrid = true;
                        m_Timer = 0f;
                    }

                    //Calcul Zoom
                    curDist = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

                    // difDist is the change in finger spacing since the previous frame; it stays 0
                    // on a pinch's first frame, when lastDist was cleared.
                    if (lastDist != 0)
                    {
                        difDist = curDist - lastDist;
                    }
                    lastDist = curDist;

                    //Calcul translate
                    Vector2 curVectMiddle = new Vector2((Input.touches[0].position.x + Input.touches[1].position.x) * 0.5f, (Input.touches[0].position.y + Input.touches[1].position.y) * 0.5f);

                    // When either finger lands, capture the midpoint of the two fingers, the
                    // visible world width at the camera's depth and the model's current offset;
                    // later frames pan relative to these.
                    if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
                    {
                        m_MouseOrigine.Set(curVectMiddle.x, curVectMiddle.y);

                        // Frustum size at distance |z|: with a 60 degree field of view, z = -4 and
                        // aspect 16:9, height = 2 * 4 * tan 30 = 4.62 and width = 8.21 units.
                        float frustumHeight = 2.0f * Mathf.Abs(m_ViewerPosition.position.z) * Mathf.Tan(m_ViewerCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                        m_TranslateFrustumWidth = frustumHeight * m_ViewerCamera.aspect;
                        m_TranslateOffset = new Vector2(m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.x, m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.y);
                    }
                    //Computing of Touch
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(1).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Stationary)
                    {
                        // Pixels become world units through width / Screen.width on both axes, and
                        // the minus sign moves the camera against the fingers so the model follows
                        // them; a 100 px midpoint move on a 1000 px screen with width 8.21 shifts
                        // the offset by -0.82.
                        m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.Set((curVectMiddle.x - m_MouseOrigine.x) / Screen.width * -m_TranslateFrustumWidth + m_TranslateOffset.x, (curVectMiddle.y - m_MouseOrigine.y) / Screen.width * -m_TranslateFrustumWidth + m_TranslateOffset.y);
                        m_ViewerPosition.position = new Vector3(m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.x + m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.x,
                                                              m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.y + m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.y,
                                                              m_ViewerPosition.position.z);
                    }

                    // Applied on every two-finger frame, including frames where only the pan
                    // changed.
                    ChangeZoom(difDist);
                }
                else
                {
                    // Any other finger count resets pinch tracking.
                    curDist = 0;
                    lastDist = 0;
                    difDist = 0;
                }

                //Refresh in real time distancebetween
                if (DistanceBetweenObj != m_OldDistanceBetween)
                {
                    // Re-laying out the row also puts the camera back on the current model's
                    // framing.
                    PlaceAssetEllements();
                    m_OldDistanceBetween = DistanceBetweenObj;
                }
                break;
            //SWAP
            case State.LEFT_MOVE:

                // m_Timer starts at the drag's t and rises by m_SpeedSwipe per second, so from 0.7
                // at speed 2 the move lasts 0.15 s; Min keeps the last frame exactly on the
                // target. Index + 1 exists because ModelTranslateLeft only enters this state after
                // decrementing a valid index.
                m_Timer += Time.deltaTime * m_SpeedSwipe;
                CameraLerp(m_ListAssetEllements[m_CurrentIndexAsset + 1], m_ListAssetEllements[m_CurrentIndexAsset], Mathf.Min(1, m_Timer));

                if (m_Timer > 1f)
                {
                    m_State = State.IDLE;
                    m_Timer = 0;

                    // On arrival the model the move started from gets SetPosNextModel and has its
                    // animation stopped; the animation list is refreshed only when the model
                    // really changed.
                    m_ListAssetEllements[m_CurrentIndexAsset + 1].SetPosNextModel();
                    StopAnimation(m_CurrentIndexAsset + 1);
                    if (!m_IsReturnPos)
                        ShowAnimationName(true);
                    m_IsReturnPos = false;

                    m_MoveTarget.Set(0, 0);
                    m_MouseOrigine.Set(0, 0);
                }
                break;
            //SWAP
            case State.RIGHT_MOVE:
                // Same as LEFT_MOVE, travelling from index - 1, which exists because
                // ModelTranslateRight only enters this state after incrementing a valid index.
                m_Timer += Time.deltaTime * m_SpeedSwipe;
                CameraLerp(m_ListAssetEllements[m_CurrentIndexAsset - 1], m_ListAssetEllements[m_CurrentIndexAsset], Mathf.Min(1, m_Timer));

                if (m_Timer > 1f)
                {
                    m_State = State.IDLE;
                    m_Timer = 0;
                    m_ListAssetEllements[m_CurrentIndexAsset - 1].SetPosNextModel();
                    StopAnimation(m_CurrentIndexAsset - 1);
                    if (!m_IsReturnPos)
                        ShowAnimationName(true);
                    m_IsReturnPos = false;
                    m_MoveTarget.Set(0, 0);
                    m_MouseOrigine.Set(0, 0);
                }
                break;
            //Double Touch
            case State.ZOOM_MOVE:
                // Rises at 6 per second, about 1/6 s for the whole reset.
                m_Timer += Time.deltaTime * MOVESPEED * 2;
                CameraLerpZoom(m_ListAssetEllements[m_CurrentIndexAsset], Mathf.Min(1, m_Timer));

                if (m_Timer > 1f)
                {
                    m_State = State.IDLE;
                    m_Timer = 0;
                }
                break;
        }

        //Move to zoom
        if (m_IsMoveGrid)
        {
            // The grid move shares m_Timer with the state animations, and when it ends it also
            // forces IDLE.
            m_Timer += Time.deltaTime * ZOOMSPEED * 2;
            GridLerp(m_ListAssetEllements[m_CurrentIndexAsset], Mathf.Min(1, m_Timer));
            if (m_Timer > 1f)
            {
                m_State = State.IDLE;
                m_Timer = 0;
                m_IsMoveGrid = false;
            }
        }

        // Loops the clip chosen in the window's dropdown: AnimatorIsPlaying turns false once the
        // clip length has elapsed, and PlayAnimation restarts it.
        if (m_ListAssetEllements.Count > 0 && !AnimatorIsPlaying())
            PlayAnimation(m_AssetViewerWindow.m_DropdownAnimationName.value);

        // Reports the camera position every frame, animations included.
        m_AssetViewerWindow.SetDataInfo(m_ViewerPosition.position);
    }

    /// <summary>
    /// Stops playback and pushes the current model's animation names to the window; skipped while
    /// it plays unless i_Change forces it, as after a model change.
    /// </summary>
    public void ShowAnimationName(bool i_Change = false)
    {
        if (!m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying || i_Change)
        {
            StopAnimation();
            m_AssetViewerWindow.SetAnimationName(m_ListAssetEllements[m_CurrentIndexAsset].GetAnimationListName());
        }
    }

    /// <summary>
    /// Returns false only when the current model has an Animator, is marked playing, and its layer
    /// 0 state length no longer exceeds m_TimeAnim; with no Animator or nothing playing it returns
    /// true, so Update starts nothing. Each call adds a frame's delta to m_TimeAnim, so calling it
    /// more than once per frame would count time faster.
    /// </summary>
    bool AnimatorIsPlaying()
    {
        if (m_ListAssetEllements[m_CurrentIndexAsset].m_Animator != null && m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying)
        {
            m_TimeAnim += Time.deltaTime;
            return m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.GetCurrentAnimatorStateInfo(0).length > m_TimeAnim;
        }
        return true;
    }

    /// <summary>
    /// Starts clip i_Anim through the Animator's "Empty" state and the "ChoseAnim" integer and
    /// restarts the elapsed time; when paused at speed 0 it only resumes at speed 1 without
    /// restarting. Rotation is locked while playing: the slider is zeroed and disabled, and
    /// RotationX, RotationY and RotationZ refuse to act.
    /// </summary>
    public void PlayAnimation(int i_Anim)
    {
        if (m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.speed != 0)
        {
            m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying = true;
            m_TimeAnim = 0;
            m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.Play("Empty");
            m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.SetInteger("ChoseAnim", i_Anim);
        }
        m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.speed = 1f;
        m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
        m_AssetViewerWindow.m_RotationSlider.value = 0;
        m_AssetViewerWindow.SetActiveSliderRotation(false);
    }

    public void PauseAnimation()
    {
        // Speed 0 is the paused marker read by PlayAnimation and ChangeAnimation; m_IsPlaying
        // stays true.
        m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.speed = 0f;
    }

    public void StopAnimation()
    {
        StopAnimation(m_CurrentIndexAsset);
    }
    /// <summary>
    /// If model i_Index was playing, returns it to the "Empty" state with ChoseAnim 0 and normal
    /// speed; the rotation slider is re-enabled in every case.
    /// </summary>
    public void StopAnimation(int i_Index)
    {
        if(m_ListAssetEllements[i_Index].m_Animator != null && m_ListAssetEllements[i_Index].m_IsPlaying)
        {
            m_ListAssetEllements[i_Index].m_Animator.Play("Empty");
            m_ListAssetEllements[i_Index].m_Animator.SetInteger("ChoseAnim", 0);
            m_ListAssetEllements[i_Index].m_Animator.speed = 1f;
            m_ListAssetEllements[i_Index].m_IsPlaying = false;
        }
        m_AssetViewerWindow.SetActiveSliderRotation(true);
    }

    /// <summary>
    /// Switches clip only while playing: a running clip is replaced at the same speed, a paused one
    /// is stopped instead.
    /// </summary>
    public void ChangeAnimation(int i_Anim)
    {
        if (m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying)
        {
            if (m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.speed != 0)
            {
                float anim_speed = m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.speed;
                m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.Play("Empty");
                m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.SetInteger("ChoseAnim", i_Anim);
                m_ListAssetEllements[m_CurrentIndexAsset].m_Animator.speed = anim_speed;
            }
            else
                StopAnimation();
        }
    }


    /// <summary>
    /// angle is a fraction of a full turn, so 0.25 gives 90 degrees; each call first runs
    /// SetOriginePosModel. With m_IsModelPivot the model turns about its own X axis at its pivot,
    /// otherwise about world X through RotateBounds.center with the opposite sign. Ignored while an
    /// animation plays or the list is empty.
    /// </summary>
    public void RotationX(float angle)
    {
        if (m_ListAssetEllements.Count > 0 && !m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying)
        {
            m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
            if (m_IsModelPivot)
                m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.rotation *= Quaternion.AngleAxis(angle * 360, Vector3.right);
            else
                m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.RotateAround(m_ListAssetEllements[m_CurrentIndexAsset].RotateBounds.center, Vector3.right, angle * -360);
        }
    }
    /// <summary>
    /// Same scheme about Y; here both branches use -360, so the pivot and bounds-centre turns share
    /// a sign.
    /// </summary>
    public void RotationY(float angle)
    {
        if (m_ListAssetEllements.Count > 0 && !m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying)
        {
            m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
            if (m_IsModelPivot)
                m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.rotation *= Quaternion.AngleAxis(angle * -360, Vector3.up);
            else
                m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.RotateAround(m_ListAssetEllements[m_CurrentIndexAsset].RotateBounds.center, Vector3.up, angle * -360);
        }
    }
    /// <summary>
    /// Same scheme about Z, with the sign differing between the two branches as in RotationX.
    /// </summary>
    public void RotationZ(float angle)
    {
        if (m_ListAssetEllements.Count > 0 && !m_ListAssetEllements[m_CurrentIndexAsset].m_IsPlaying)
        {
            m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
            if (m_IsModelPivot)
                m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.rotation *= Quaternion.AngleAxis(angle * 360, Vector3.forward);
            else
                m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.RotateAround(m_ListAssetEllements[m_CurrentIndexAsset].RotateBounds.center, Vector3.forward, angle * -360);
        }
    }

    /// <summary>
    /// Mouse double click: a press within 0.3 s of the previous one returns true and clears the
    /// start time, so a third quick press begins a new pair.
    /// </summary>
    bool IsDoubleClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Time.time - m_DoubleClickStart <= 0.3f)
            {
                m_DoubleClickStart = 0;
                return true;
            }
            else
                m_DoubleClickStart = Time.time;
        }
        return false;
    }

    /// <summary>
    /// Double tap: clears the model's pan and zoom offsets and its rotation, then ZOOM_MOVE
    /// animates the camera from where it is to the model's TotalTranslateX, TotalTranslateY and
    /// TotalZoom.
    /// </summary>
    void DoubleClick()
    {
        m_ListAssetEllements[m_CurrentIndexAsset].m_AddTranslateDistance.Set(0, 0);
        m_TranslateOffset.Set(0, 0);
        m_ListAssetEllements[m_CurrentIndexAsset].m_AddZoomDistance = 0;
        m_ListAssetEllements[m_CurrentIndexAsset].m_Transform.rotation = m_RotateIdle;
        m_AssetViewerWindow.m_RotationSlider.value = 0;
        m_Timer = 0;
        m_TempZoomPosition.Set(m_ViewerPosition.position.x, m_ViewerPosition.position.y, m_ViewerPosition.position.z);
        m_State = State.ZOOM_MOVE;
    }

    /// <summary>
    /// True when the pixel point lies in any active rect of the window's list, min edges inclusive
    /// and max edges exclusive. GetWorldCorners fills bottom-left, top-left, top-right,
    /// bottom-right, so corners 0 and 2 are the min and max, and they are compared directly with
    /// the touch position.
    /// </summary>
    bool IsIntersectUI(Vector2 i_Point)
    {
        foreach (RectTransform rectTransform in m_AssetViewerWindow.m_ListColliderRect)
        {
            if (rectTransform.gameObject.activeSelf)
            {
                Vector3[] corners = new Vector3[4];
                rectTransform.GetWorldCorners(corners);

                if (i_Point.x >= corners[0].x && i_Point.x < corners[2].x)
                {
                    if (i_Point.y >= corners[0].y && i_Point.y < corners[2].y)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Pinch state: finger spacing this frame, last frame, and their difference; lastDist 0 means
    /// no previous frame.
    /// </summary>
    float lastDist = 0, curDist = 0, difDist = 0;
    /// <summary>
    /// Moves the camera in z by diff times a speed of |z - MinZoom| / 5 clamped to 0.15..0.75, so
    /// steps shrink near MinZoom and are capped farther out. Example: z = -4, MinZoom = -1, diff =
    /// 20 and a 0.016 s frame give speed 0.6 and a step of 0.192. The step applies only if the new
    /// z stays strictly between MAXZOOM and MinZoom; it is also added to m_AddZoomDistance, and x
    /// and y are refreshed from TotalTranslateX and TotalTranslateY.
    /// </summary>
    void ChangeZoom(float diff)
    {
        float speed = Mathf.Min(0.75f, Mathf.Max(0.15f, Mathf.Abs(m_ViewerPosition.position.z - m_ListAssetEllements[m_CurrentIndexAsset].MinZoom) / 5));

        float difZoom = diff * speed * Time.deltaTime;
        float finZoom = m_ViewerPosition.position.z + difZoom;

        if (finZoom < m_ListAssetEllements[m_CurrentIndexAsset].MinZoom && finZoom > MAXZOOM)
        {
            m_ListAssetEllements[m_CurrentIndexAsset].m_AddZoomDistance += difZoom;
            m_ViewerPosition.position = new Vector3(m_ListAssetEllements[m_CurrentIndexAsset].TotalTranslateX,
                                                    m_ListAssetEllements[m_CurrentIndexAsset].TotalTranslateY, finZoom);
        }
        else if (finZoom < m_ListAssetEllements[m_CurrentIndexAsset].MinZoom)
        {
            finZoom = m_ListAssetEllements[m_CurrentIndexAsset].MinZoom;
        }
    }

    /// <summary>
    /// Rebuilds the list from m_RootViewer's children, skipping a child named "RootViewer" and
    /// inactive ones. m_ListActive is a per-child mask of '1' and '0' used only when its length
    /// equals the child count; when it is empty or of another length, every active child is
    /// included. index advances once per child in every branch, keeping it aligned with the mask.
    /// </summary>
    public void CreateAssetEllements()
    {
        int index = 0;
        float distance_between_obj = 0f;

        m_ListAssetEllements.Clear();

        foreach (Transform child in m_RootViewer.transform)
        {
            if (child.name != "RootViewer" && child.gameObject.activeSelf)
            {
                if ((m_AssetViewerSettings.m_ListActive == string.Empty || (m_AssetViewerSettings.m_ListActive.Length != m_RootViewer.transform.childCount) || (m_AssetViewerSettings.m_ListActive != string.Empty && m_AssetViewerSettings.m_ListActive[index] == '1')))
                {
                    ++index;

                    // Resets placement so renderer bounds are measured at the origin, idle
                    // rotation and unit scale.
                    child.position = Vector3.zero;
                    child.rotation = m_RotateIdle;
                    child.localScale = Vector3.one;

                    // Starts as an empty box at this manager's position, so that point always lies
                    // inside the encapsulated bounds.
                    Bounds totalRendererBounds = new Bounds(this.transform.position, Vector3.zero);

                    foreach (Renderer renderer in child.GetComponentsInChildren<Renderer>())
                    {
                        totalRendererBounds.Encapsulate(renderer.bounds);
                    }

                    // Master bounds are unit boxes laid left to right: with spacing 1 their
                    // centres sit at x = 0.5, 2.0 and 3.5. Init then passes the list to
                    // PlaceAssetEllements for final placement.
                    m_ListAssetEllements.Add(new AssetEllements(child, new Bounds(new Vector3(distance_between_obj + 0.5f, 0.5f, 0), Vector3.one), totalRendererBounds));
                    distance_between_obj += 0.5f + DistanceBetweenObj;
                    continue;
                }
            }
            // A child marked '0' in a matching mask is hidden; being inactive, it also fails the
            // activeSelf check on later rebuilds.
            if (child.name != "RootViewer" && m_AssetViewerSettings.m_ListActive.Length == m_RootViewer.transform.childCount && m_AssetViewerSettings.m_ListActive[index] == '0')
            {
                child.gameObject.SetActive(false);
            }
            ++index;
        }
    }
    /// <summary>
    /// Orders the list by name, by reverse name or as built, spaces it with
    /// AssetEllements.FixPositionModels, computes each model's camera distance, then puts the
    /// camera in front of the current model's bounds centre and the scene position under its
    /// bounds.
    /// </summary>
    public void PlaceAssetEllements()
    {
        switch ((AssetViewerSettings.SelectOrder)m_AssetViewerSettings.m_SelectOrder)
        {
            case AssetViewerSettings.SelectOrder.NAME:
                m_ListAssetEllements.Sort(SortByName);
                break;
            case AssetViewerSettings.SelectOrder.INVERSE_NAME:
                m_ListAssetEllements.Sort(SortByInverseName);
                break;
            default:
                break;
        }

        AssetEllements.FixPositionModels(m_ListAssetEllements, DistanceBetweenObj);
        
        for (int i = 0; i < m_ListAssetEllements.Count; i++)
        {
            // Runs after spacing, since CalculZoom reads the neighbours' final bounds.
            m_ListAssetEllements[i].m_ZoomDistance = CalculZoom(i);
        }

        //Initialise zoom camera
        if(m_ListAssetEllements.Count > 0)
        {
            m_ViewerPosition.position = new Vector3(m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.x, m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.y, m_ListAssetEllements[m_CurrentIndexAsset].m_ZoomDistance);
            m_ScenePosition.position = new Vector3(m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.x, m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.y - m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.extents.y, m_ListAssetEllements[m_CurrentIndexAsset].ParentBounds.center.z);
        }
    }
    
    /// <summary>
    /// Linear blend: t = 0 puts the camera on i_Obj1's framing and t = 1 on i_Obj2's; the scene
    /// position blends the bottom centres, centre y minus extents y, of both parent bounds.
    /// </summary>
    public void CameraLerp(AssetEllements i_Obj1, AssetEllements i_Obj2, float i_T)
    {
        m_ViewerPosition.position = new Vector3(i_Obj1.TotalTranslateX + (i_Obj2.TotalTranslateX - i_Obj1.TotalTranslateX) * i_T,
                                                i_Obj1.TotalTranslateY + (i_Obj2.TotalTranslateY - i_Obj1.TotalTranslateY) * i_T,
                                                i_Obj1.TotalZoom + (i_Obj2.TotalZoom - i_Obj1.TotalZoom) * i_T);
        m_ScenePosition.position = new Vector3(i_Obj1.ParentBounds.center.x + (i_Obj2.ParentBounds.center.x - i_Obj1.ParentBounds.center.x) * i_T,
                                                i_Obj1.ParentBounds.center.y - i_Obj1.ParentBounds.extents.y + (i_Obj2.ParentBounds.center.y - i_Obj2.ParentBounds.extents.y - (i_Obj1.ParentBounds.center.y - i_Obj1.ParentBounds.extents.y)) * i_T,
                                                i_Obj1.ParentBounds.center.z + (i_Obj2.ParentBounds.center.z - i_Obj1.ParentBounds.center.z) * i_T);
    }

    /// <summary>
    /// Blends from the camera position saved by DoubleClick to the model's framing; the scene
    /// position is left alone.
    /// </summary>
    public void CameraLerpZoom(AssetEllements i_Obj2, float i_T)
    {
        m_ViewerPosition.position = new Vector3(m_TempZoomPosition.x + (i_Obj2.TotalTranslateX - m_TempZoomPosition.x) * i_T,
                                                m_TempZoomPosition.y + (i_Obj2.TotalTranslateY - m_TempZoomPosition.y) * i_T,
                                                m_TempZoomPosition.z + (i_Obj2.TotalZoom - m_TempZoomPosition.z) * i_T);
    }

    /// <summary>
    /// Blends the scene position saved when the pinch began to the bottom centre of the model's
    /// parent bounds.
    /// </summary>
    public void GridLerp(AssetEllements i_Obj2, float i_T)
    {
        m_ScenePosition.position = new Vector3(m_TempGridPosition.x + (i_Obj2.ParentBounds.center.x - m_TempGridPosition.x) * i_T,
                                                m_TempGridPosition.y + (i_Obj2.ParentBounds.center.y - i_Obj2.ParentBounds.extents.y - m_TempGridPosition.y) * i_T,
                                                m_TempGridPosition.z + (i_Obj2.ParentBounds.center.z - m_TempGridPosition.z) * i_T);
    }

    /// <summary>
    /// string.CompareTo compares with the current culture's rules.
    /// </summary>
    static int SortByName(AssetEllements o1, AssetEllements o2)
    {
        return o1.m_GameObject.name.CompareTo(o2.m_GameObject.name);
    }
    /// <summary>
    /// Same comparison negated, giving descending order.
    /// </summary>
    static int SortByInverseName(AssetEllements o1, AssetEllements o2)
    {
        return -1 * o1.m_GameObject.name.CompareTo(o2.m_GameObject.name);
    }

    /// <summary>
    /// Camera z for model i_Index, negated so the camera sits on the negative side. A lone model
    /// frames its width plus twice the spacing plus 1.5 times its width: width 1 and spacing 1 give
    /// 4.5. An edge model uses the gap d to its one neighbour and frames d + (d - spacing) / 2 at
    /// twice the distance; a middle model uses the smaller of its two gaps.
    /// </summary>
    private float CalculZoom(int i_Index)
    {
        float distance_left = 0;
        float distance_right = 0;

        float center = m_ListAssetEllements[i_Index].ParentBounds.center.x;

        //Only one element
        if (m_ListAssetEllements.Count == 1)
        {
            return -ZoomCamDistance(m_ListAssetEllements[i_Index].ParentBounds.size.x + DistanceBetweenObj*2 + m_ListAssetEllements[i_Index].ParentBounds.size.x * 0.25f * 6);
        }
            //First element
        else if (i_Index == 0)
        {
            distance_right = (m_ListAssetEllements[i_Index + 1].ParentBounds.center.x - center);
            // Example: a neighbour 2.5 away with spacing 1 frames 2.5 + 0.75 = 3.25 units, then
            // doubles the resulting distance.
            return -ZoomCamDistance(distance_right + (distance_right - DistanceBetweenObj) * 0.5f) * 2;
        }
        //Last element
        else if (i_Index >= m_ListAssetEllements.Count - 1)
        {
            distance_left = center - m_ListAssetEllements[i_Index - 1].ParentBounds.center.x;
            return -ZoomCamDistance(distance_left + (distance_left - DistanceBetweenObj) * 0.5f) * 2;
        }
        //Middle element
        else
        {
            distance_left = center - m_ListAssetEllements[i_Index - 1].ParentBounds.center.x;
            distance_right = m_ListAssetEllements[i_Index + 1].ParentBounds.center.x - center;
            return -ZoomCamDistance(Mathf.Min(distance_left, distance_right) + (Mathf.Min(distance_left, distance_right) - DistanceBetweenObj) * 0.5f) * 2;
        }
    }

    //Calcul zoom camera
    private float ZoomCamDistance(float i_FrustumWidth)
    {
        // Distance at which width i_FrustumWidth fills the view: height = width / aspect, then
        // distance = height / 2 / tan(fov / 2); with fov 60 and aspect 2, a width of 4 gives 1 /
        // 0.577 = 1.73.
        float frustum_height = i_FrustumWidth / m_ViewerCamera.aspect;
        return frustum_height * 0.5f / Mathf.Tan(m_ViewerCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Runs SetOriginePosModel on the current model and zeroes the slider; does nothing on an empty
    /// list.
    /// </summary>
    public void ResetRotation()
    {
        if (m_ListAssetEllements.Count > 0)
        {
            m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
            m_AssetViewerWindow.m_RotationSlider.value = 0;
        }
    }

    /// <summary>
    /// Starts LEFT_MOVE from the current model to the one before it: the index drops by one and
    /// m_Timer starts at i_Timer, so the animation continues from the drag position. Does nothing
    /// at index 0; callers that increment the index first turn this into a snap back.
    /// </summary>
    void ModelTranslateLeft(float i_Timer)
    {
        if (m_CurrentIndexAsset > 0)
        {
            m_Timer = i_Timer;
            m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
            m_AssetViewerWindow.m_RotationSlider.value = 0;
            m_AssetViewerWindow.SetActiveSliderRotation(true);
            --m_CurrentIndexAsset;
            m_State = State.LEFT_MOVE;
        }
    }
    /// <summary>
    /// Counterpart moving to the next model in RIGHT_MOVE; does nothing on the last model.
    /// </summary>
    void ModelTranslateRight(float i_Timer)
    {
        if (m_CurrentIndexAsset < m_ListAssetEllements.Count - 1)
        {
            m_Timer = i_Timer;
            m_ListAssetEllements[m_CurrentIndexAsset].SetOriginePosModel();
            m_AssetViewerWindow.m_RotationSlider.value = 0;
            m_AssetViewerWindow.SetActiveSliderRotation(true);
            ++m_CurrentIndexAsset;
            m_State = State.RIGHT_MOVE;
        }
    }
    /// <summary>
    /// Maps swipe duration to animation speed: under 0.1 s gives 3, over 1 s gives 1, and in
    /// between 3 - 2t, so 0.5 s gives 2; a move from t = 0 therefore lasts between 1/3 s and 1 s.
    /// </summary>
    void SetSwapeSpeed()
    {
        if (m_SwipeTime > 1f)
        {
            m_SpeedSwipe = MINSPEED;
        }
        else if (m_SwipeTime < 0.1f)
        {
            m_SpeedSwipe = MAXSPEED;
        }
        else
        {
            m_SpeedSwipe = MAXSPEED - 2 * m_SwipeTime;
        }
    }

    /// <summary>
    /// Hands i_KindShader, the viewer material and both shaders to every model's ChangeShader.
    /// </summary>
    public void ChangeAllShader (int i_KindShader)
    {
        foreach (AssetEllements obj in m_ListAssetEllements)
        {
            obj.ChangeShader(i_KindShader, m_MatAssetViewer, m_Unlit, m_Lambert);
        }
    }
}
