// Stand-in for Unity's colliders: each collider is a world-space oriented box or a sphere for raycasts and trigger overlaps.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		private static readonly List<Collider> s_Colliders = new List<Collider>();

		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>
		/// Computed from the shape even when the collider is disabled or its object is inactive,
		/// unlike Unity, which gives an empty box then.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				return GetShape().Aabb();
			}
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			return GetShape().ClosestPoint(position);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!GetShape().Raycast(ray.origin, ray.direction, out distance, out normal) || distance > maxDistance)
			{
				return false;
			}
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}

		internal bool IsLive
		{
			get { return this != null && m_Enabled && gameObject != null && !gameObject.IsAsset && gameObject.activeInHierarchy; }
		}

		internal static List<Collider> LiveColliders()
		{
			s_Colliders.RemoveAll(c => c == null);
			List<Collider> live = new List<Collider>();
			foreach (Collider collider in s_Colliders)
			{
				if (collider.IsLive)
				{
					live.Add(collider);
				}
			}
			return live;
		}

		internal static void ResetStatics()
		{
			s_Colliders.Clear();
		}

		internal virtual Shape GetShape()
		{
			Bounds local = LocalBox();
			return Shape.Box(transform.localToWorldMatrix, local.center, local.size);
		}

		internal virtual Bounds LocalBox()
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer == null)
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Bounds world = renderer.bounds;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			return Renderer.TransformBounds(world, toLocal);
		}

		private void OnEnable()
		{
			if (!s_Colliders.Contains(this))
			{
				s_Colliders.Add(this);
			}
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		private Vector3 m_Center;
		[SerializeField]
		private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds LocalBox()
		{
			return new Bounds(m_Center, m_Size);
		}
	}

	internal struct Shape
	{
		public bool IsSphere;
		public Vector3 Center;
		public float Radius;
		public Vector3[] Axes;
		public Vector3 Half;

		public static Shape Box(Matrix4x4 i_LocalToWorld, Vector3 i_Center, Vector3 i_Size)
		{
			Shape shape = new Shape { Center = i_LocalToWorld.MultiplyPoint3x4(i_Center), Axes = new Vector3[3] };
			Vector3 half = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Vector3 column = i_LocalToWorld.GetColumn(i);
				float length = column.magnitude;
				shape.Axes[i] = length > 0f ? column / length : (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
				half[i] = Mathf.Abs(i_Size[i]) * 0.5f * length;
			}
			shape.Half = half;
			return shape;
		}

		public Bounds Aabb()
		{
			if (IsSphere)
			{
				return new Bounds(Center, Vector3.one * (Radius * 2f));
			}
			Vector3 extents = Vector3.zero;
			for (int k = 0; k < 3; k++)
			{
				extents[k] = Mathf.Abs(Axes[0][k]) * Half.x + Mathf.Abs(Axes[1][k]) * Half.y + Mathf.Abs(Axes[2][k]) * Half.z;
			}
			return new Bounds(Center, extents * 2f);
		}

		public Vector3 ClosestPoint(Vector3 i_Point)
		{
			if (IsSphere)
			{
				Vector3 offset = i_Point - Center;
				return offset.magnitude <= Radius ? i_Point : Center + offset.normalized * Radius;
			}
			Vector3 delta = i_Point - Center;
			Vector3 result = Center;
			for (int i = 0; i < 3; i++)
			{
				result += Axes[i] * Mathf.Clamp(Vector3.Dot(delta, Axes[i]), -Half[i], Half[i]);
			}
			return result;
		}

		public bool Raycast(Vector3 i_Origin, Vector3 i_Direction, out float o_Distance, out Vector3 o_Normal)
		{
			o_Distance = 0f;
			o_Normal = Vector3.zero;
			if (IsSphere)
			{
				Vector3 offset = i_Origin - Center;
				float b = Vector3.Dot(offset, i_Direction);
				float c = offset.sqrMagnitude - Radius * Radius;
				if (c <= 0f)
				{
					return false;
				}
				float discriminant = b * b - c;
				if (b > 0f || discriminant < 0f)
				{
					return false;
				}
				o_Distance = -b - Mathf.Sqrt(discriminant);
				o_Normal = (i_Origin + i_Direction * o_Distance - Center).normalized;
				return true;
			}
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			Vector3 delta = Center - i_Origin;
			for (int i = 0; i < 3; i++)
			{
				float e = Vector3.Dot(Axes[i], delta);
				float f = Vector3.Dot(Axes[i], i_Direction);
				if (Mathf.Abs(f) < 1e-7f)
				{
					if (-e - Half[i] > 0f || -e + Half[i] < 0f)
					{
						return false;
					}
					continue;
				}
				float t1 = (e + Half[i]) / f;
				float t2 = (e - Half[i]) / f;
				Vector3 normal = -Axes[i] * Mathf.Sign(f);
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					o_Normal = normal;
				}
				far = Mathf.Min(far, t2);
				if (near > far || far < 0f)
				{
					return false;
				}
			}
			if (near < 0f)
			{
				return false;
			}
			o_Distance = near;
			return true;
		}

		public static bool Overlap(Shape i_A, Shape i_B)
		{
			if (i_A.IsSphere && i_B.IsSphere)
			{
				float reach = i_A.Radius + i_B.Radius;
				return (i_A.Center - i_B.Center).sqrMagnitude <= reach * reach;
			}
			if (i_A.IsSphere || i_B.IsSphere)
			{
				Shape sphere = i_A.IsSphere ? i_A : i_B;
				Shape box = i_A.IsSphere ? i_B : i_A;
				return (box.ClosestPoint(sphere.Center) - sphere.Center).sqrMagnitude <= sphere.Radius * sphere.Radius;
			}
			List<Vector3> axes = new List<Vector3>(15);
			axes.AddRange(i_A.Axes);
			axes.AddRange(i_B.Axes);
			foreach (Vector3 a in i_A.Axes)
			{
				foreach (Vector3 b in i_B.Axes)
				{
					Vector3 cross = Vector3.Cross(a, b);
					if (cross.sqrMagnitude > 1e-8f)
					{
						axes.Add(cross.normalized);
					}
				}
			}
			Vector3 between = i_B.Center - i_A.Center;
			foreach (Vector3 axis in axes)
			{
				if (Mathf.Abs(Vector3.Dot(between, axis)) > i_A.Reach(axis) + i_B.Reach(axis))
				{
					return false;
				}
			}
			return true;
		}

		private float Reach(Vector3 i_Axis)
		{
			return Mathf.Abs(Vector3.Dot(Axes[0], i_Axis)) * Half.x + Mathf.Abs(Vector3.Dot(Axes[1], i_Axis)) * Half.y + Mathf.Abs(Vector3.Dot(Axes[2], i_Axis)) * Half.z;
		}
	}
}
