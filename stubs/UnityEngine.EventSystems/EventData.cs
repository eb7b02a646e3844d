// Stand-in for Unity's BaseEventData, PointerEventData and RaycastResult: what a pointer event carries to its handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public int index;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return module != null && gameObject != null; }
		}
	}

	public class BaseEventData
	{
		private EventSystem m_EventSystem;
		/// <summary>
		/// Nothing reads m_Used here; Unity's BaseEventData exposes it as used and sets it through
		/// Use().
		/// </summary>
		private bool m_Used;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public void Reset()
		{
			m_Used = false;
		}
	}

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// Only Left exists here; Unity also defines Right and Middle.
		/// </summary>
		public enum InputButton
		{
			Left = 0,
		}

		public List<GameObject> hovered = new List<GameObject>();

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			clickTime = 0f;
			clickCount = 0;
			useDragThreshold = true;
			dragging = false;
			button = InputButton.Left;
		}

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }

		private GameObject m_PointerPress;

		public GameObject pointerPress
		{
			get { return m_PointerPress; }
			set
			{
				if (m_PointerPress == value)
				{
					return;
				}
				lastPress = m_PointerPress;
				m_PointerPress = value;
			}
		}

		public Camera pressEventCamera
		{
			get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; }
		}

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}
	}
}
