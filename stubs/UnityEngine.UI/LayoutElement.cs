// Stand-in for Unity's LayoutElement: holds its layout settings (no layout pass runs).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField]
		private bool m_IgnoreLayout;
		[SerializeField]
		private float m_PreferredWidth = -1f;
		[SerializeField]
		private float m_PreferredHeight = -1f;

		public bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set { m_IgnoreLayout = value; }
		}

		public float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}

		public float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}
	}
}
