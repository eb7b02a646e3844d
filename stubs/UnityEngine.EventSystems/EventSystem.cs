// Stand-in for Unity's EventSystem and input module: each frame, pointer events from Input (the mouse, or each touch) to the host-named UI object or the PhysicsRaycaster's hit.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private const float k_DoubleClickTime = 0.3f;

		private static EventSystem s_Current;
		private static GameObject s_UITarget;

		[SerializeField]
		private int m_DragThreshold = 10;
		private Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();

		public static EventSystem current
		{
			get
			{
				// Found by a scene search here and then kept; Unity's current is the first of the
				// event systems that are enabled.
				if (s_Current == null)
				{
					s_Current = FindObjectOfType<EventSystem>();
				}
				return s_Current;
			}
			set { s_Current = value; }
		}

		/// <summary>
		/// Gathers raycasters by a scene search and orders hits by SortPriority, then distance
		/// only. Unity takes its registered raycasters and also weighs camera depth, sorting layer
		/// and order, and graphic depth.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<KeyValuePair<int, RaycastResult>> l_Sorted = new List<KeyValuePair<int, RaycastResult>>();
			foreach (BaseRaycaster l_Raycaster in FindObjectsOfType<BaseRaycaster>())
			{
				if (!l_Raycaster.IsActive())
				{
					continue;
				}
				List<RaycastResult> l_Results = new List<RaycastResult>();
				l_Raycaster.Raycast(eventData, l_Results);
				foreach (RaycastResult l_Result in l_Results)
				{
					l_Sorted.Add(new KeyValuePair<int, RaycastResult>(l_Raycaster.SortPriority, l_Result));
				}
			}
			int l_Count = 0;
			foreach (KeyValuePair<int, RaycastResult> l_Pair in SortResults(l_Sorted))
			{
				RaycastResult l_Result = l_Pair.Value;
				l_Result.index = l_Count++;
				raycastResults.Add(l_Result);
			}
		}

		private static IEnumerable<KeyValuePair<int, RaycastResult>> SortResults(List<KeyValuePair<int, RaycastResult>> i_Results)
		{
			List<KeyValuePair<int, RaycastResult>> l_List = new List<KeyValuePair<int, RaycastResult>>(i_Results);
			// Stable: priority (UI first), then distance.
			for (int i = 1; i < l_List.Count; i++)
			{
				KeyValuePair<int, RaycastResult> l_Item = l_List[i];
				int j = i - 1;
				while (j >= 0 && (l_List[j].Key > l_Item.Key || (l_List[j].Key == l_Item.Key && l_List[j].Value.distance > l_Item.Value.distance)))
				{
					l_List[j + 1] = l_List[j];
					j--;
				}
				l_List[j + 1] = l_Item;
			}
			return l_List;
		}

		// Stand-in only: the host names the UI object under the pointer (before a press; cleared on release).
		public static void SetUITarget(GameObject i_Target)
		{
			s_UITarget = i_Target;
		}

		public static GameObject UITarget
		{
			get { return s_UITarget; }
		}

		// Stand-in only: pointer down, up and click on an object at once (the host's `click PATH`).
		public static void Click(GameObject i_Target)
		{
			GameObject l_Over = ResolveUITarget(i_Target);
			if (l_Over == null)
			{
				Debug.LogWarning("EventSystem.Click: " + (i_Target == null ? "null" : i_Target.name) + " cannot be clicked (inactive or not a raycast target)");
				return;
			}
			PointerEventData l_Data = new PointerEventData(current);
			RaycastResult l_Result = MakeResult(l_Over, l_Data, true);
			l_Data.position = l_Result.screenPosition;
			l_Data.pointerCurrentRaycast = l_Result;
			l_Data.pointerPressRaycast = l_Result;
			l_Data.pressPosition = l_Data.position;
			l_Data.eligibleForClick = true;
			l_Data.clickCount = 1;
			l_Data.clickTime = Time.unscaledTime;
			GameObject l_Pressed = ExecuteEvents.ExecuteHierarchy(l_Over, l_Data, ExecuteEvents.pointerDownHandler);
			if (l_Pressed == null)
			{
				l_Pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(l_Over);
			}
			l_Data.pointerPress = l_Pressed;
			l_Data.rawPointerPress = l_Over;
			ExecuteEvents.Execute(l_Pressed, l_Data, ExecuteEvents.pointerUpHandler);
			if (l_Pressed != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(l_Over) == l_Pressed)
			{
				ExecuteEvents.Execute(l_Pressed, l_Data, ExecuteEvents.pointerClickHandler);
			}
			l_Data.eligibleForClick = false;
			l_Data.pointerPress = null;
			l_Data.rawPointerPress = null;
		}

		internal static void ResetStatics()
		{
			s_Current = null;
			s_UITarget = null;
		}

		// The object a named target stands for: itself if it has no Graphic, else the first raycast-target Graphic up its hierarchy;
		// nothing if inactive or under a CanvasGroup that blocks no raycasts.
		internal static GameObject ResolveUITarget(GameObject i_Target)
		{
			if (i_Target == null || !i_Target.activeInHierarchy)
			{
				return null;
			}
			for (Transform l_Transform = i_Target.transform; l_Transform != null; l_Transform = l_Transform.parent)
			{
				CanvasGroup l_Group = l_Transform.GetComponent<CanvasGroup>();
				if (l_Group != null && l_Group.enabled)
				{
					if (!l_Group.blocksRaycasts)
					{
						return null;
					}
					if (l_Group.ignoreParentGroups)
					{
						break;
					}
				}
			}
			for (Transform l_Transform = i_Target.transform; l_Transform != null; l_Transform = l_Transform.parent)
			{
				Graphic[] l_Graphics = l_Transform.GetComponents<Graphic>();
				if (l_Graphics.Length == 0)
				{
					if (l_Transform == i_Target.transform)
					{
						return i_Target;
					}
					continue;
				}
				foreach (Graphic l_Graphic in l_Graphics)
				{
					if (l_Graphic.enabled && l_Graphic.raycastTarget)
					{
						return l_Transform.gameObject;
					}
				}
			}
			return null;
		}

		// A raycast result for an object named directly: a UI object through its canvas' GraphicRaycaster, a world one through
		// the scene's PhysicsRaycaster. i_AtObject puts the screen position on the object, else it keeps the pointer's.
		internal static RaycastResult MakeResult(GameObject i_Object, PointerEventData i_Data, bool i_AtObject)
		{
			RaycastResult l_Result = new RaycastResult();
			l_Result.gameObject = i_Object;
			l_Result.screenPosition = i_Data.position;
			RectTransform l_Rect = i_Object.transform as RectTransform;
			if (l_Rect != null)
			{
				GraphicRaycaster l_Raycaster = i_Object.GetComponentInParent<GraphicRaycaster>();
				l_Result.module = l_Raycaster;
				Camera l_Camera = l_Raycaster != null ? l_Raycaster.eventCamera : null;
				if (l_Raycaster == null)
				{
					Canvas l_Canvas = i_Object.GetComponentInParent<Canvas>();
					l_Camera = l_Canvas != null && l_Canvas.renderMode != RenderMode.ScreenSpaceOverlay ? l_Canvas.worldCamera : null;
				}
				if (i_AtObject)
				{
					l_Result.screenPosition = RectTransformUtility.WorldToScreenPoint(l_Camera, l_Rect.position);
				}
				Vector3 l_World;
				if (RectTransformUtility.ScreenPointToWorldPointInRectangle(l_Rect, l_Result.screenPosition, l_Camera, out l_World))
				{
					l_Result.worldPosition = l_World;
				}
				else
				{
					l_Result.worldPosition = l_Rect.position;
				}
				l_Result.worldNormal = l_Rect.rotation * Vector3.back;
				return l_Result;
			}
			PhysicsRaycaster l_Physics = FindObjectOfType<PhysicsRaycaster>();
			l_Result.module = l_Physics;
			l_Result.worldPosition = i_Object.transform.position;
			Camera l_EventCamera = l_Physics != null ? l_Physics.eventCamera : Camera.main;
			if (l_EventCamera != null)
			{
				if (i_AtObject)
				{
					Vector3 l_Screen = l_EventCamera.WorldToScreenPoint(i_Object.transform.position);
					l_Result.screenPosition = new Vector2(l_Screen.x, l_Screen.y);
				}
				l_Result.distance = Vector3.Distance(l_EventCamera.transform.position, i_Object.transform.position);
			}
			return l_Result;
		}

		/// <summary>
		/// A host-named UI object wins over any raycast hit, without a test that it lies under the
		/// pointer; Unity chooses only among hits.
		/// </summary>
		private RaycastResult FindFirstRaycast(PointerEventData i_Data)
		{
			GameObject l_UI = ResolveUITarget(s_UITarget);
			if (l_UI != null)
			{
				return MakeResult(l_UI, i_Data, false);
			}
			List<RaycastResult> l_Results = new List<RaycastResult>();
			RaycastAll(i_Data, l_Results);
			return l_Results.Count > 0 ? l_Results[0] : new RaycastResult();
		}

		private PointerEventData GetPointer(int i_Id, Vector2 i_Position)
		{
			PointerEventData l_Data;
			if (!m_Pointers.TryGetValue(i_Id, out l_Data))
			{
				l_Data = new PointerEventData(this);
				l_Data.pointerId = i_Id;
				l_Data.position = i_Position;
				m_Pointers[i_Id] = l_Data;
			}
			return l_Data;
		}

		/// <summary>
		/// Handles touches, or the left mouse button when there are no touches. Unity's
		/// StandaloneInputModule also sends scroll, selection, navigation, submit and cancel events
		/// and handles the right and middle buttons.
		/// </summary>
		private void Update()
		{
			if (current != this)
			{
				return;
			}
			if (Input.touchCount > 0)
			{
				foreach (Touch l_Touch in Input.touches)
				{
					bool l_Pressed = l_Touch.phase == TouchPhase.Began;
					bool l_Released = l_Touch.phase == TouchPhase.Ended || l_Touch.phase == TouchPhase.Canceled;
					ProcessPointer(l_Touch.fingerId, l_Touch.position, l_Pressed, l_Released, true);
				}
				return;
			}
			Vector3 l_Mouse = Input.mousePosition;
			ProcessPointer(-1, new Vector2(l_Mouse.x, l_Mouse.y), Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), false);
		}

		private void ProcessPointer(int i_Id, Vector2 i_Position, bool i_Pressed, bool i_Released, bool i_Touch)
		{
			PointerEventData l_Data = GetPointer(i_Id, i_Position);
			l_Data.Reset();
			l_Data.delta = i_Position - l_Data.position;
			l_Data.position = i_Position;
			l_Data.button = PointerEventData.InputButton.Left;
			l_Data.pointerCurrentRaycast = FindFirstRaycast(l_Data);
			GameObject l_Over = l_Data.pointerCurrentRaycast.gameObject;

			HandleEnterExit(l_Data, l_Over);
			if (i_Pressed)
			{
				ProcessPress(l_Data, l_Over);
			}
			if (i_Released)
			{
				ProcessRelease(l_Data, l_Over);
				if (i_Touch)
				{
					HandleEnterExit(l_Data, null);
					m_Pointers.Remove(i_Id);
				}
				s_UITarget = null;
			}
			ProcessDrag(l_Data);
		}

		private void ProcessPress(PointerEventData i_Data, GameObject i_Over)
		{
			i_Data.eligibleForClick = true;
			i_Data.delta = Vector2.zero;
			i_Data.dragging = false;
			i_Data.useDragThreshold = true;
			i_Data.pressPosition = i_Data.position;
			i_Data.pointerPressRaycast = i_Data.pointerCurrentRaycast;

			GameObject l_Pressed = ExecuteEvents.ExecuteHierarchy(i_Over, i_Data, ExecuteEvents.pointerDownHandler);
			if (l_Pressed == null)
			{
				l_Pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(i_Over);
			}
			float l_Time = Time.unscaledTime;
			if (l_Pressed != null && l_Pressed == i_Data.lastPress && l_Time - i_Data.clickTime < k_DoubleClickTime)
			{
				i_Data.clickCount++;
			}
			else
			{
				i_Data.clickCount = 1;
			}
			i_Data.clickTime = l_Time;
			i_Data.pointerPress = l_Pressed;
			i_Data.rawPointerPress = i_Over;
			i_Data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(i_Over);
			if (i_Data.pointerDrag != null)
			{
				ExecuteEvents.Execute(i_Data.pointerDrag, i_Data, ExecuteEvents.initializePotentialDrag);
			}
		}

		private void ProcessRelease(PointerEventData i_Data, GameObject i_Over)
		{
			ExecuteEvents.Execute(i_Data.pointerPress, i_Data, ExecuteEvents.pointerUpHandler);
			GameObject l_ClickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(i_Over);
			// No drop event is sent here; when a drag ends, Unity runs dropHandler up the
			// hierarchy of the object under the pointer.
			if (i_Data.pointerPress != null && i_Data.pointerPress == l_ClickHandler && i_Data.eligibleForClick)
			{
				ExecuteEvents.Execute(i_Data.pointerPress, i_Data, ExecuteEvents.pointerClickHandler);
			}
			i_Data.eligibleForClick = false;
			i_Data.pointerPress = null;
			i_Data.rawPointerPress = null;
			if (i_Data.pointerDrag != null && i_Data.dragging)
			{
				ExecuteEvents.Execute(i_Data.pointerDrag, i_Data, ExecuteEvents.endDragHandler);
			}
			i_Data.dragging = false;
			i_Data.pointerDrag = null;
		}

		private void ProcessDrag(PointerEventData i_Data)
		{
			if (!i_Data.IsPointerMoving() || i_Data.pointerDrag == null)
			{
				return;
			}
			if (!i_Data.dragging && (!i_Data.useDragThreshold || (i_Data.pressPosition - i_Data.position).sqrMagnitude >= (float)m_DragThreshold * m_DragThreshold))
			{
				ExecuteEvents.Execute(i_Data.pointerDrag, i_Data, ExecuteEvents.beginDragHandler);
				i_Data.dragging = true;
			}
			if (i_Data.dragging)
			{
				if (i_Data.pointerPress != i_Data.pointerDrag)
				{
					ExecuteEvents.Execute(i_Data.pointerPress, i_Data, ExecuteEvents.pointerUpHandler);
					i_Data.eligibleForClick = false;
					i_Data.pointerPress = null;
					i_Data.rawPointerPress = null;
				}
				ExecuteEvents.Execute(i_Data.pointerDrag, i_Data, ExecuteEvents.dragHandler);
			}
		}

		private static void HandleEnterExit(PointerEventData i_Data, GameObject i_NewEnter)
		{
			if (i_NewEnter == null || i_Data.pointerEnter == null)
			{
				foreach (GameObject l_Hovered in i_Data.hovered.ToArray())
				{
					ExecuteEvents.Execute(l_Hovered, i_Data, ExecuteEvents.pointerExitHandler);
				}
				i_Data.hovered.Clear();
				if (i_NewEnter == null)
				{
					i_Data.pointerEnter = null;
					return;
				}
			}
			if (i_Data.pointerEnter == i_NewEnter)
			{
				return;
			}
			GameObject l_CommonRoot = FindCommonRoot(i_Data.pointerEnter, i_NewEnter);
			if (i_Data.pointerEnter != null)
			{
				for (Transform l_Transform = i_Data.pointerEnter.transform; l_Transform != null; l_Transform = l_Transform.parent)
				{
					if (l_CommonRoot != null && l_CommonRoot.transform == l_Transform)
					{
						break;
					}
					ExecuteEvents.Execute(l_Transform.gameObject, i_Data, ExecuteEvents.pointerExitHandler);
					i_Data.hovered.Remove(l_Transform.gameObject);
				}
			}
			i_Data.pointerEnter = i_NewEnter;
			for (Transform l_Transform = i_NewEnter.transform; l_Transform != null && l_Transform.gameObject != l_CommonRoot; l_Transform = l_Transform.parent)
			{
				ExecuteEvents.Execute(l_Transform.gameObject, i_Data, ExecuteEvents.pointerEnterHandler);
				i_Data.hovered.Add(l_Transform.gameObject);
			}
		}

		private static GameObject FindCommonRoot(GameObject i_A, GameObject i_B)
		{
			if (i_A == null || i_B == null)
			{
				return null;
			}
			for (Transform l_A = i_A.transform; l_A != null; l_A = l_A.parent)
			{
				for (Transform l_B = i_B.transform; l_B != null; l_B = l_B.parent)
				{
					if (l_A == l_B)
					{
						return l_A.gameObject;
					}
				}
			}
			return null;
		}
	}
}
