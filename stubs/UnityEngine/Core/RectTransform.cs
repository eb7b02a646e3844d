// Stand-in for Unity's RectTransform: holds its layout fields; rect from sizeDelta and pivot, corners through the hierarchy.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{

		/// <summary>
		/// Only Horizontal exists in this stub; Unity's Axis also has Vertical.
		/// </summary>
		public enum Axis
		{
			Horizontal = 0,
		}

		[SerializeField]
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField]
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		/// <summary>
		/// This stub reads it straight from localPosition; Unity measures it from the anchors'
		/// reference point, so the two differ when the anchors or the parent's pivot are off
		/// center.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Vector2 size = m_SizeDelta;
				RectTransform parentRect = parent as RectTransform;
				if (parentRect != null)
				{
					Vector2 parentSize = parentRect.rect.size;
					size += Vector2.Scale(m_AnchorMax - m_AnchorMin, parentSize);
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			RectTransform parentRect = parent as RectTransform;
			float parentSize = parentRect == null ? 0f : parentRect.rect.size[(int)axis];
			Vector2 delta = m_SizeDelta;
			delta[(int)axis] = size - parentSize * (m_AnchorMax[(int)axis] - m_AnchorMin[(int)axis]);
			m_SizeDelta = delta;
		}
	}
}
