// Stand-in for Unity's HorizontalLayoutGroup and ContentSizeFitter: once a frame the active children are laid side by side
// from the left edge, after the object's ContentSizeFitter (preferred width) has widened it to hold them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class HorizontalLayoutGroup : UIBehaviour
	{
		[SerializeField]
		private float m_Spacing;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}

		private void LateUpdate()
		{
			RectTransform l_Rect = (RectTransform)transform;
			float l_Width = 0f;
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform l_Child = transform.GetChild(i) as RectTransform;
				if (l_Child != null && l_Child.gameObject.activeSelf)
				{
					// This sums the children's own widths plus spacing. Unity's group also adds
					// padding.
					l_Width += (l_Width > 0f ? m_Spacing : 0f) + l_Child.rect.width;
				}
			}
			ContentSizeFitter l_Fitter = GetComponent<ContentSizeFitter>();
			if (l_Fitter != null && l_Fitter.enabled && l_Fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize)
			{
				l_Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, l_Width);
			}
			Rect l_Area = l_Rect.rect;
			float l_X = l_Area.xMin;
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform l_Child = transform.GetChild(i) as RectTransform;
				if (l_Child != null && l_Child.gameObject.activeSelf)
				{
					Rect l_ChildRect = l_Child.rect;
					l_Child.localPosition = new Vector3(l_X + l_Child.pivot.x * l_ChildRect.width, l_Area.center.y + (l_Child.pivot.y - 0.5f) * l_ChildRect.height, l_Child.localPosition.z);
					l_X += l_ChildRect.width + m_Spacing;
				}
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		/// <summary>
		/// Only the horizontal fit exists here. Unity's fitter also has verticalFit.
		/// </summary>
		[SerializeField]
		private FitMode m_HorizontalFit;

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
			set { m_HorizontalFit = value; }
		}
	}
}
