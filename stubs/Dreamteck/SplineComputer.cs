// Stand-in for Dreamteck Splines' SplineComputer and SplinePoint: a real curve (Catmull-Rom by default, or B-spline, Bezier,
// linear) through its points, open or closed, in world or local space; percents are spread evenly over the segments.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	public enum SplineType
	{
		CatmullRom,
		BSpline,
		Bezier,
		Linear
	}

	[Serializable]
	public struct SplinePoint
	{
		public Vector3 position;
		public Color color;
		public Vector3 normal;
		public float size;
		public Vector3 tangent;
		public Vector3 tangent2;

		public SplinePoint(Vector3 position)
		{
			this.position = position;
			tangent = position;
			tangent2 = position;
			color = Color.white;
			normal = Vector3.up;
			size = 1f;
		}
	}

	public class SplineComputer : MonoBehaviour
	{
		public enum Space
		{
			World,
			Local
		}

		[SerializeField]
		private SplinePoint[] m_Points = new SplinePoint[0];
		[SerializeField]
		private Space m_Space = Space.World;
		[SerializeField]
		private SplineType m_Type = SplineType.CatmullRom;
		[SerializeField]
		private bool m_Closed;
		[SerializeField]
		private int m_SampleRate = 10;

		public Space space
		{
			get { return m_Space; }
			set
			{
				if (value == m_Space)
				{
					return;
				}
				SplinePoint[] world = GetPoints(Space.World);
				m_Space = value;
				SetPoints(world, Space.World);
			}
		}

		public SplineType type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public SplinePoint[] GetPoints(Space space = Space.World)
		{
			SplinePoint[] result = new SplinePoint[m_Points.Length];
			for (int i = 0; i < m_Points.Length; i++)
			{
				result[i] = GetPoint(i, space);
			}
			return result;
		}

		public SplinePoint GetPoint(int index, Space space = Space.World)
		{
			SplinePoint point = m_Points[index];
			if (space == Space.World && m_Space == Space.Local)
			{
				point.position = transform.TransformPoint(point.position);
				point.tangent = transform.TransformPoint(point.tangent);
				point.tangent2 = transform.TransformPoint(point.tangent2);
				point.normal = transform.TransformDirection(point.normal);
			}
			return point;
		}

		public void SetPoints(SplinePoint[] points, Space space = Space.World)
		{
			m_Points = new SplinePoint[points != null ? points.Length : 0];
			for (int i = 0; i < m_Points.Length; i++)
			{
				SetPoint(i, points[i], space);
			}
		}

		public void SetPoint(int index, SplinePoint point, Space space = Space.World)
		{
			if (index >= m_Points.Length)
			{
				Array.Resize(ref m_Points, index + 1);
			}
			if (space == Space.World && m_Space == Space.Local)
			{
				point.position = transform.InverseTransformPoint(point.position);
				point.tangent = transform.InverseTransformPoint(point.tangent);
				point.tangent2 = transform.InverseTransformPoint(point.tangent2);
				point.normal = transform.InverseTransformDirection(point.normal);
			}
			m_Points[index] = point;
		}

		public void Close()
		{
			if (m_Points.Length < 3)
			{
				Debug.LogError("Points need to be at least 3 to close the spline");
				return;
			}
			m_Closed = true;
		}

		public void Break()
		{
			m_Closed = false;
		}

		// The curve is evaluated on demand: there is nothing to rebuild.
		public void Rebuild()
		{
		}

		/// <summary>
		/// Dreamteck's RebuildImmediate rebuilds the samples and updates the spline's users, such
		/// as mesh generators, at once; this stub does nothing, so a PathGenerator here never gets
		/// a mesh.
		/// </summary>
		public void RebuildImmediate()
		{
		}

		public Vector3 EvaluatePosition(double percent)
		{
			Vector3 position = Evaluate(percent < 0.0 ? 0.0 : percent > 1.0 ? 1.0 : percent);
			return m_Space == Space.Local ? transform.TransformPoint(position) : position;
		}

		// Fills the buffer (resized to fit) with the samples between the two percents: the ends, and the spline's samples between.
		public void EvaluatePositions(ref Vector3[] buffer, double from = 0.0, double to = 1.0)
		{
			from = from < 0.0 ? 0.0 : from > 1.0 ? 1.0 : from;
			to = to < from ? from : to > 1.0 ? 1.0 : to;
			int lastSample = Math.Max(1, Segments * m_SampleRate);
			double fromValue = from * lastSample;
			double toValue = to * lastSample;
			int first = (int)Math.Floor(fromValue);
			int count = (int)Math.Ceiling(toValue) - first + 1;
			if (buffer == null || buffer.Length != count)
			{
				buffer = new Vector3[count];
			}
			for (int i = 0; i < count; i++)
			{
				double percent = i == 0 ? from : i == count - 1 ? to : (double)(first + i) / lastSample;
				buffer[i] = EvaluatePosition(percent);
			}
		}

		public float CalculateLength(double from = 0.0, double to = 1.0)
		{
			int steps = Math.Max(1, Segments * 64);
			double length = 0.0;
			Vector3 previous = EvaluatePosition(from);
			for (int i = 1; i <= steps; i++)
			{
				Vector3 current = EvaluatePosition(from + (to - from) * i / steps);
				length += Vector3.Distance(previous, current);
				previous = current;
			}
			return (float)length;
		}

		// A closed spline whose last point repeats the first keeps it as the end of its last segment, as Dreamteck does.
		private int Ring
		{
			get
			{
				int count = m_Points.Length;
				if (m_Closed && count > 1 && m_Points[count - 1].position == m_Points[0].position)
				{
					return count - 1;
				}
				return count;
			}
		}

		private int Segments
		{
			get
			{
				if (m_Points.Length < 2)
				{
					return 0;
				}
				return m_Closed ? Ring : m_Points.Length - 1;
			}
		}

		private SplinePoint Point(int i_Index)
		{
			int ring = Ring;
			if (m_Closed)
			{
				return m_Points[((i_Index % ring) + ring) % ring];
			}
			int last = m_Points.Length - 1;
			if (i_Index < 0 || i_Index > last)
			{
				SplinePoint end = i_Index < 0 ? m_Points[0] : m_Points[last];
				SplinePoint inner = i_Index < 0 ? m_Points[1] : m_Points[last - 1];
				end.position = end.position * 2f - inner.position;
				return end;
			}
			return m_Points[i_Index];
		}

		private Vector3 Evaluate(double i_Percent)
		{
			if (m_Points.Length == 0)
			{
				return Vector3.zero;
			}
			int segments = Segments;
			if (segments == 0)
			{
				return m_Points[0].position;
			}
			double along = i_Percent * segments;
			int segment = Math.Min((int)Math.Floor(along), segments - 1);
			float t = (float)(along - segment);
			Vector3 p0 = Point(segment - 1).position;
			Vector3 p1 = Point(segment).position;
			Vector3 p2 = Point(segment + 1).position;
			Vector3 p3 = Point(segment + 2).position;
			float t2 = t * t;
			float t3 = t2 * t;
			switch (m_Type)
			{
				case SplineType.Linear:
					return Vector3.LerpUnclamped(p1, p2, t);
				case SplineType.Bezier:
				{
					float u = 1f - t;
					return p1 * (u * u * u) + Point(segment).tangent2 * (3f * u * u * t) + Point(segment + 1).tangent * (3f * u * t2) + p2 * t3;
				}
				case SplineType.BSpline:
					return (p0 * (-t3 + 3f * t2 - 3f * t + 1f) + p1 * (3f * t3 - 6f * t2 + 4f) + p2 * (-3f * t3 + 3f * t2 + 3f * t + 1f) + p3 * t3) / 6f;
				default:
					return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
	}
}
