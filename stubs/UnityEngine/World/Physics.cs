// Stand-in for Unity's Physics: raycasts against live colliders (nearest first, layer masks) and trigger enter/exit on the fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		private Collider m_Collider;

		internal RaycastHit(Collider i_Collider, Vector3 i_Point, Vector3 i_Normal, float i_Distance)
		{
			m_Collider = i_Collider;
			point = i_Point;
			normal = i_Normal;
			distance = i_Distance;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		private static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		public static bool queriesHitTriggers { get; set; } = true;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray, maxDistance, layerMask).Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask).Length > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (ray.direction == Vector3.zero)
			{
				return hits.ToArray();
			}
			foreach (Collider collider in Collider.LiveColliders())
			{
				if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && !queriesHitTriggers))
				{
					continue;
				}
				RaycastHit hit;
				if (collider.Raycast(ray, out hit, maxDistance))
				{
					hits.Add(hit);
				}
			}
			// Hits are sorted nearest first here, while Unity's RaycastAll returns them in no
			// guaranteed order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Triggers: any live pair where at least one collider is a trigger (no Rigidbody needed), overlap of the real shapes.
		public static void Simulate(float step)
		{
			// The step argument is ignored here and only trigger overlap is checked, with none of
			// the body movement or collision response that Unity's Simulate performs.
			List<Collider> colliders = Collider.LiveColliders();
			Shape[] shapes = new Shape[colliders.Count];
			Bounds[] boxes = new Bounds[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				shapes[i] = colliders[i].GetShape();
				boxes[i] = shapes[i].Aabb();
			}
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				if (!colliders[i].isTrigger)
				{
					continue;
				}
				for (int j = 0; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					if (i == j || (b.isTrigger && j < i) || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j]) || !Shape.Overlap(shapes[i], shapes[j]))
					{
						continue;
					}
					touching.Add(Key(a, b));
				}
			}
			// Only OnTriggerEnter and OnTriggerExit are sent; Unity also sends OnTriggerStay on
			// each step while a pair keeps touching.
			foreach ((Collider, Collider) pair in touching)
			{
				if (!s_Touching.Contains(pair))
				{
					Notify(pair, "OnTriggerEnter");
				}
			}
			foreach ((Collider, Collider) pair in s_Touching)
			{
				if (!touching.Contains(pair) && pair.Item1.IsLive && pair.Item2.IsLive)
				{
					Notify(pair, "OnTriggerExit");
				}
			}
			s_Touching.Clear();
			s_Touching.UnionWith(touching);
		}

		internal static void ResetStatics()
		{
			s_Touching.Clear();
			queriesHitTriggers = true;
		}

		private static (Collider, Collider) Key(Collider i_A, Collider i_B)
		{
			return i_A.GetInstanceID() < i_B.GetInstanceID() ? (i_A, i_B) : (i_B, i_A);
		}

		private static void Notify((Collider, Collider) i_Pair, string i_Message)
		{
			if (i_Pair.Item1.IsLive && i_Pair.Item2.IsLive)
			{
				Host.SendMessage(i_Pair.Item1.gameObject, i_Message, i_Pair.Item2);
			}
			if (i_Pair.Item1.IsLive && i_Pair.Item2.IsLive)
			{
				Host.SendMessage(i_Pair.Item2.gameObject, i_Message, i_Pair.Item1);
			}
		}
	}
}
