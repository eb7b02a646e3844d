// Stand-in for Unity's Slider: a value kept within min/max (whole numbers if asked), set by code or by the pointer along its rect.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IPointerDownHandler, IDragHandler, IInitializePotentialDragHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float m_MinValue = 0f;
		[SerializeField]
		private float m_MaxValue = 1f;
		[SerializeField]
		private bool m_WholeNumbers;
		[SerializeField]
		protected float m_Value;
		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Abs(m_MaxValue - m_MinValue) < 1e-6f)
				{
					return 0f;
				}
				return Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue));
			}
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		private void Set(float i_Value, bool i_SendCallback)
		{
			float l_New = Mathf.Clamp(i_Value, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
			{
				l_New = Mathf.Round(l_New);
			}
			if (m_Value == l_New)
			{
				return;
			}
			m_Value = l_New;
			if (i_SendCallback)
			{
				m_OnValueChanged.Invoke(l_New);
			}
		}

		private bool MayDrag(PointerEventData i_Data)
		{
			return IsActive() && IsInteractable() && i_Data.button == PointerEventData.InputButton.Left;
		}

		private void UpdateDrag(PointerEventData i_Data)
		{
			// This measures the pointer across the slider's own rect along x, left to right, while
			// Unity's Slider measures along its handle or fill container in its set direction and
			// ignores the pointer when it has neither.
			RectTransform l_Rect = transform as RectTransform;
			Vector2 l_Local;
			if (l_Rect == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(l_Rect, i_Data.position, i_Data.pressEventCamera, out l_Local))
			{
				return;
			}
			Rect l_Area = l_Rect.rect;
			if (l_Area.width <= 0f)
			{
				return;
			}
			normalizedValue = Mathf.Clamp01((l_Local.x - l_Area.xMin) / l_Area.width);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (MayDrag(eventData))
			{
				UpdateDrag(eventData);
			}
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (MayDrag(eventData))
			{
				UpdateDrag(eventData);
			}
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}
	}
}
