// Stand-in for Unity's ScrollRect: the content moved by drags inside its viewport, with inertia and elastic/clamped edges;
// normalised positions computed from the content and viewport rects; onValueChanged when the content moved.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unlike Unity's ScrollRect, this one has no scroll-wheel handling, scrollbars or scroll
	/// sensitivity, so only drags and the normalised-position setters move the content.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private RectTransform m_Content;
		[SerializeField]
		private bool m_Horizontal = true;
		[SerializeField]
		private bool m_Vertical = true;
		[SerializeField]
		private MovementType m_MovementType = MovementType.Elastic;
		/// <summary>
		/// Elasticity and deceleration rate have no public property here, unlike Unity's elasticity
		/// and decelerationRate, so code can't change them at run time.
		/// </summary>
		[SerializeField]
		private float m_Elasticity = 0.1f;
		[SerializeField]
		private bool m_Inertia = true;
		[SerializeField]
		private float m_DecelerationRate = 0.135f;
		[SerializeField]
		private RectTransform m_Viewport;
		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_Velocity;
		private bool m_Dragging;
		private Vector2 m_PointerStartLocalCursor;
		private Vector2 m_ContentStartPosition;
		private Vector2 m_PrevPosition;
		private Vector2 m_PrevContentMin;
		private Vector2 m_PrevContentMax;
		private Vector2 m_ViewMin;
		private Vector2 m_ViewMax;
		private Vector2 m_ContentMin;
		private Vector2 m_ContentMax;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public MovementType movementType
		{
			get { return m_MovementType; }
			set { m_MovementType = value; }
		}

		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		private static float Axis(Vector2 i_Vector, int i_Axis)
		{
			return i_Axis == 0 ? i_Vector.x : i_Vector.y;
		}

		private float GetNormalizedPosition(int i_Axis)
		{
			UpdateBounds();
			float l_ContentSize = Axis(m_ContentMax, i_Axis) - Axis(m_ContentMin, i_Axis);
			float l_ViewSize = Axis(m_ViewMax, i_Axis) - Axis(m_ViewMin, i_Axis);
			if (l_ContentSize <= l_ViewSize + 1e-4f)
			{
				return Axis(m_ViewMin, i_Axis) > Axis(m_ContentMin, i_Axis) ? 1f : 0f;
			}
			return (Axis(m_ViewMin, i_Axis) - Axis(m_ContentMin, i_Axis)) / (l_ContentSize - l_ViewSize);
		}

		private void SetNormalizedPosition(float i_Value, int i_Axis)
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float l_HiddenLength = (Axis(m_ContentMax, i_Axis) - Axis(m_ContentMin, i_Axis)) - (Axis(m_ViewMax, i_Axis) - Axis(m_ViewMin, i_Axis));
			float l_ContentMinPosition = Axis(m_ViewMin, i_Axis) - i_Value * l_HiddenLength;
			Vector3 l_Local = m_Content.localPosition;
			float l_Old = i_Axis == 0 ? l_Local.x : l_Local.y;
			float l_New = l_Old + l_ContentMinPosition - Axis(m_ContentMin, i_Axis);
			if (Mathf.Abs(l_New - l_Old) > 0.01f)
			{
				if (i_Axis == 0)
				{
					l_Local.x = l_New;
					m_Velocity.x = 0f;
				}
				else
				{
					l_Local.y = l_New;
					m_Velocity.y = 0f;
				}
				m_Content.localPosition = l_Local;
				UpdateBounds();
			}
		}

		// The viewport's rect and the content's rect in the viewport's space; a content smaller than the view is widened around its pivot.
		private void UpdateBounds()
		{
			RectTransform l_View = viewRect;
			if (l_View == null)
			{
				return;
			}
			Rect l_ViewRect = l_View.rect;
			m_ViewMin = new Vector2(l_ViewRect.xMin, l_ViewRect.yMin);
			m_ViewMax = new Vector2(l_ViewRect.xMax, l_ViewRect.yMax);
			if (m_Content == null)
			{
				m_ContentMin = Vector2.zero;
				m_ContentMax = Vector2.zero;
				return;
			}
			Vector3[] l_Corners = new Vector3[4];
			m_Content.GetWorldCorners(l_Corners);
			Vector2 l_Min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 l_Max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 l_Corner in l_Corners)
			{
				Vector3 l_Local = l_View.InverseTransformPoint(l_Corner);
				l_Min = new Vector2(Mathf.Min(l_Min.x, l_Local.x), Mathf.Min(l_Min.y, l_Local.y));
				l_Max = new Vector2(Mathf.Max(l_Max.x, l_Local.x), Mathf.Max(l_Max.y, l_Local.y));
			}
			Vector2 l_Pivot = m_Content.pivot;
			float l_ExcessX = (m_ViewMax.x - m_ViewMin.x) - (l_Max.x - l_Min.x);
			if (l_ExcessX > 0f)
			{
				l_Min.x -= l_ExcessX * l_Pivot.x;
				l_Max.x += l_ExcessX * (1f - l_Pivot.x);
			}
			float l_ExcessY = (m_ViewMax.y - m_ViewMin.y) - (l_Max.y - l_Min.y);
			if (l_ExcessY > 0f)
			{
				l_Min.y -= l_ExcessY * l_Pivot.y;
				l_Max.y += l_ExcessY * (1f - l_Pivot.y);
			}
			m_ContentMin = l_Min;
			m_ContentMax = l_Max;
		}

		private Vector2 CalculateOffset(Vector2 i_Delta)
		{
			Vector2 l_Offset = Vector2.zero;
			if (m_MovementType == MovementType.Unrestricted)
			{
				return l_Offset;
			}
			Vector2 l_Min = m_ContentMin + i_Delta;
			Vector2 l_Max = m_ContentMax + i_Delta;
			if (m_Horizontal)
			{
				float l_MinOffset = m_ViewMin.x - l_Min.x;
				float l_MaxOffset = m_ViewMax.x - l_Max.x;
				if (l_MinOffset < -0.001f)
				{
					l_Offset.x = l_MinOffset;
				}
				else if (l_MaxOffset > 0.001f)
				{
					l_Offset.x = l_MaxOffset;
				}
			}
			if (m_Vertical)
			{
				float l_MinOffset = m_ViewMin.y - l_Min.y;
				float l_MaxOffset = m_ViewMax.y - l_Max.y;
				if (l_MaxOffset > 0.001f)
				{
					l_Offset.y = l_MaxOffset;
				}
				else if (l_MinOffset < -0.001f)
				{
					l_Offset.y = l_MinOffset;
				}
			}
			return l_Offset;
		}

		private static float RubberDelta(float i_OverStretching, float i_ViewSize)
		{
			return (1f - (1f / ((Mathf.Abs(i_OverStretching) * 0.55f / i_ViewSize) + 1f))) * i_ViewSize * Mathf.Sign(i_OverStretching);
		}

		private Vector2 ContentPosition
		{
			get
			{
				Vector3 l_Local = m_Content.localPosition;
				return new Vector2(l_Local.x, l_Local.y);
			}
		}

		private void SetContentPosition(Vector2 i_Position)
		{
			Vector3 l_Local = m_Content.localPosition;
			if (!m_Horizontal)
			{
				i_Position.x = l_Local.x;
			}
			if (!m_Vertical)
			{
				i_Position.y = l_Local.y;
			}
			if (i_Position.x != l_Local.x || i_Position.y != l_Local.y)
			{
				m_Content.localPosition = new Vector3(i_Position.x, i_Position.y, l_Local.z);
				UpdateBounds();
			}
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				m_Velocity = Vector2.zero;
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			UpdateBounds();
			m_PointerStartLocalCursor = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
			m_ContentStartPosition = ContentPosition;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			Vector2 l_LocalCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out l_LocalCursor))
			{
				return;
			}
			UpdateBounds();
			Vector2 l_Position = m_ContentStartPosition + (l_LocalCursor - m_PointerStartLocalCursor);
			Vector2 l_Offset = CalculateOffset(l_Position - ContentPosition);
			l_Position += l_Offset;
			if (m_MovementType == MovementType.Elastic)
			{
				if (l_Offset.x != 0f)
				{
					l_Position.x -= RubberDelta(l_Offset.x, m_ViewMax.x - m_ViewMin.x);
				}
				if (l_Offset.y != 0f)
				{
					l_Position.y -= RubberDelta(l_Offset.y, m_ViewMax.y - m_ViewMin.y);
				}
			}
			SetContentPosition(l_Position);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				m_Dragging = false;
			}
		}

		private void LateUpdate()
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float l_DeltaTime = Time.unscaledDeltaTime;
			Vector2 l_Offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && l_DeltaTime > 0f && (l_Offset != Vector2.zero || m_Velocity != Vector2.zero))
			{
				Vector2 l_Position = ContentPosition;
				for (int l_Axis = 0; l_Axis < 2; l_Axis++)
				{
					float l_Speed = Axis(m_Velocity, l_Axis);
					float l_Current = Axis(l_Position, l_Axis);
					float l_AxisOffset = Axis(l_Offset, l_Axis);
					if (m_MovementType == MovementType.Elastic && l_AxisOffset != 0f)
					{
						l_Current = Mathf.SmoothDamp(l_Current, l_Current + l_AxisOffset, ref l_Speed, m_Elasticity, float.PositiveInfinity, l_DeltaTime);
						if (Mathf.Abs(l_Speed) < 1f)
						{
							l_Speed = 0f;
						}
					}
					else if (m_Inertia)
					{
						l_Speed *= (float)System.Math.Pow(m_DecelerationRate, l_DeltaTime);
						if (Mathf.Abs(l_Speed) < 1f)
						{
							l_Speed = 0f;
						}
						l_Current += l_Speed * l_DeltaTime;
					}
					else
					{
						l_Speed = 0f;
					}
					if (l_Axis == 0)
					{
						m_Velocity.x = l_Speed;
						l_Position.x = l_Current;
					}
					else
					{
						m_Velocity.y = l_Speed;
						l_Position.y = l_Current;
					}
				}
				if (m_MovementType == MovementType.Clamped)
				{
					l_Offset = CalculateOffset(l_Position - ContentPosition);
					l_Position += l_Offset;
				}
				SetContentPosition(l_Position);
			}
			if (m_Dragging && m_Inertia && l_DeltaTime > 0f)
			{
				Vector2 l_NewVelocity = (ContentPosition - m_PrevPosition) / l_DeltaTime;
				m_Velocity = m_Velocity + (l_NewVelocity - m_Velocity) * Mathf.Clamp01(l_DeltaTime * 10f);
			}
			// Unity also compares the viewport's bounds with last frame's and updates its
			// scrollbars here. In this stub, a change of the viewport alone is not checked.
			if (ContentPosition != m_PrevPosition || m_ContentMin != m_PrevContentMin || m_ContentMax != m_PrevContentMax)
			{
				m_OnValueChanged.Invoke(normalizedPosition);
				UpdatePrevData();
			}
		}

		/// <summary>
		/// This stub has no OnDisable. Unity clears the drag flag and the velocity when the
		/// component is disabled, but here both survive a disable and re-enable.
		/// </summary>
		private void OnEnable()
		{
			if (m_Content != null)
			{
				UpdateBounds();
				UpdatePrevData();
			}
		}

		private void UpdatePrevData()
		{
			m_PrevPosition = ContentPosition;
			m_PrevContentMin = m_ContentMin;
			m_PrevContentMax = m_ContentMax;
		}
	}
}
