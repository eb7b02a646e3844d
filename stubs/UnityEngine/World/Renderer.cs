// Stand-in for Unity's renderers: Renderer (materials, instanced on first access), MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, MeshFilter.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private Material[] m_Materials = new Material[0];
		[SerializeField]
		private int m_SortingOrder;
		[SerializeField]
		private string m_SortingLayerName = "Default";
		private bool m_MaterialsInstanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				InstanceMaterials();
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_MaterialsInstanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				InstanceMaterials();
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				m_MaterialsInstanced = true;
			}
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		internal static Bounds TransformBounds(Bounds i_Local, Matrix4x4 i_Matrix)
		{
			Vector3 center = i_Matrix.MultiplyPoint3x4(i_Local.center);
			Vector3 extents = i_Local.extents;
			Vector3 world = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				world[axis] = Mathf.Abs(i_Matrix[axis, 0]) * extents.x + Mathf.Abs(i_Matrix[axis, 1]) * extents.y + Mathf.Abs(i_Matrix[axis, 2]) * extents.z;
			}
			return new Bounds(center, world * 2f);
		}

		private void InstanceMaterials()
		{
			if (m_MaterialsInstanced)
			{
				return;
			}
			m_MaterialsInstanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
				{
					Material copy = new Material(m_Materials[i]);
					copy.name = m_Materials[i].name + " (Instance)";
					m_Materials[i] = copy;
				}
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
				{
					return base.bounds;
				}
				return TransformBounds(filter.sharedMesh.bounds, transform.localToWorldMatrix);
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField]
		private Mesh m_Mesh;
		[SerializeField]
		private Transform[] m_Bones = new Transform[0];
		[SerializeField]
		private Transform m_RootBone;
		[SerializeField]
		private Bounds m_LocalBounds;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); } }
		public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }

		public Bounds localBounds
		{
			get
			{
				if (m_LocalBounds.size == Vector3.zero && m_Mesh != null)
				{
					return m_Mesh.bounds;
				}
				return m_LocalBounds;
			}
			set { m_LocalBounds = value; }
		}

		public override Bounds bounds
		{
			get
			{
				Transform origin = m_RootBone != null ? m_RootBone : transform;
				return TransformBounds(localBounds, origin.localToWorldMatrix);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		public override Bounds bounds
		{
			get
			{
				if (m_Sprite == null)
				{
					return base.bounds;
				}
				return TransformBounds(m_Sprite.bounds, transform.localToWorldMatrix);
			}
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField]
		private Mesh m_Mesh;
		private bool m_MeshInstanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_MeshInstanced = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (!m_MeshInstanced)
				{
					m_Mesh = m_Mesh != null ? m_Mesh.CloneMesh() : new Mesh();
					m_MeshInstanced = true;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_MeshInstanced = true;
			}
		}
	}

	public class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private float m_PixelsPerUnit = 100f;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = pivot;
			sprite.m_PixelsPerUnit = pixelsPerUnit;
			sprite.name = texture != null ? texture.name : "";
			return sprite;
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height);
					m_Texture.name = name;
				}
				return m_Texture;
			}
		}

		public Rect rect { get { return m_Rect; } }
		public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
