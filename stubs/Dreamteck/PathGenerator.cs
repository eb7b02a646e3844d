// Stand-in for Dreamteck Splines' PathGenerator: the track mesh generator of a spline; it only keeps its settings (no mesh).
using UnityEngine;

namespace Dreamteck.Splines
{
	public class PathGenerator : MonoBehaviour
	{
		[SerializeField]
		private float m_Size = 1f;
		[SerializeField]
		private Vector2 m_UvScale = Vector2.one;

		public float size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		public Vector2 uvScale
		{
			get { return m_UvScale; }
			set { m_UvScale = value; }
		}
	}
}
