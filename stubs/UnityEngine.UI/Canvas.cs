// Stand-in for Unity's Canvas, RenderMode and CanvasGroup: the UI root's camera and sorting, group alpha and blocking.
namespace UnityEngine
{
	/// <summary>
	/// WorldSpace is not defined here, though Unity's RenderMode also has it.
	/// </summary>
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField]
		private Camera m_Camera;
		[SerializeField]
		private int m_SortingOrder;
		[SerializeField]
		private string m_SortingLayerName = "Default";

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
}
