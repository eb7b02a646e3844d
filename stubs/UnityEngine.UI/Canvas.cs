// Stand-in for Unity's Canvas, RenderMode, CanvasGroup and CanvasRenderer: the UI root's camera and sorting, group alpha and blocking.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField]
		private Camera m_Camera;
		[SerializeField]
		private float m_PlaneDistance = 100f;
		[SerializeField]
		private bool m_OverrideSorting;
		[SerializeField]
		private int m_SortingOrder;
		[SerializeField]
		private string m_SortingLayerName = "Default";
		[SerializeField]
		private float m_ScaleFactor = 1f;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		public float planeDistance
		{
			get { return m_PlaneDistance; }
			set { m_PlaneDistance = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}

		public bool isRootCanvas
		{
			get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas l_Root = this;
				for (Transform l_Transform = transform.parent; l_Transform != null; l_Transform = l_Transform.parent)
				{
					Canvas l_Canvas = l_Transform.GetComponent<Canvas>();
					if (l_Canvas != null)
					{
						l_Root = l_Canvas;
					}
				}
				return l_Root;
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float m_Alpha = 1f;
		[SerializeField]
		private bool m_Interactable = true;
		[SerializeField]
		private bool m_BlocksRaycasts = true;
		[SerializeField]
		private bool m_IgnoreParentGroups;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}
	}

	public sealed class CanvasRenderer : Component
	{
		private float m_Alpha = 1f;

		public void SetAlpha(float alpha)
		{
			m_Alpha = alpha;
		}

		public float GetAlpha()
		{
			return m_Alpha;
		}
	}
}
