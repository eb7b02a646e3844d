// Stand-in for Unity's Plane: a normal and a distance from the origin (points p with Dot(normal, p) + distance == 0).
using System;

namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 m_Normal;
		private float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Vector3 normal
		{
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(m_Normal, point) + m_Distance;
		}

		public bool GetSide(Vector3 point)
		{
			return GetDistanceToPoint(point) > 0f;
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float l_Denominator = Vector3.Dot(ray.direction, m_Normal);
			float l_Numerator = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Math.Abs(l_Denominator) < Mathf.Epsilon)
			{
				enter = 0f;
				return false;
			}
			enter = l_Numerator / l_Denominator;
			return enter > 0f;
		}
	}
}
