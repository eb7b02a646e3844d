// Stand-in for Unity's Mesh: keeps vertex data and sub-mesh index lists, recalculates normals and bounds, combines meshes.
using System.Collections.Generic;

namespace UnityEngine
{

	public struct BoneWeight
	{
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector4[] m_Tangents = new Vector4[0];
		private Vector2[][] m_Uvs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
		private Color[] m_Colors = new Color[0];
		private BoneWeight[] m_BoneWeights = new BoneWeight[0];
		private Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		private Bounds m_Bounds;

		public Mesh()
		{
		}

		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return GetUv(0); } set { m_Uvs[0] = Copy(value); } }
		public Vector2[] uv2 { get { return GetUv(1); } set { m_Uvs[1] = Copy(value); } }
		public Vector2[] uv3 { get { return GetUv(2); } set { m_Uvs[2] = Copy(value); } }
		public Vector2[] uv4 { get { return GetUv(3); } set { m_Uvs[3] = Copy(value); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_Bindposes.Clone(); } set { m_Bindposes = Copy(value); } }

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[m_Colors.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = m_Colors[i];
				}
				return result;
			}
			set
			{
				m_Colors = new Color[value == null ? 0 : value.Length];
				for (int i = 0; i < m_Colors.Length; i++)
				{
					m_Colors[i] = value[i];
				}
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				int count = Mathf.Max(0, value);
				while (m_SubMeshes.Count > count)
				{
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				}
				while (m_SubMeshes.Count < count)
				{
					m_SubMeshes.Add(new int[0]);
				}
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in m_SubMeshes)
				{
					all.AddRange(sub);
				}
				return all.ToArray();
			}
			set
			{
				m_SubMeshes = new List<int[]> { Copy(value) };
				RecalculateBounds();
			}
		}

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_SubMeshes[submesh].Clone();
		}

		/// <summary>
		/// A submesh index past the end grows subMeshCount here to fit it, unlike Unity, which
		/// reports an out-of-range submesh index as an error.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= m_SubMeshes.Count)
			{
				subMeshCount = submesh + 1;
			}
			m_SubMeshes[submesh] = Copy(triangles);
			RecalculateBounds();
		}

		public void SetTriangles(List<int> triangles, int submesh)
		{
			SetTriangles(triangles.ToArray(), submesh);
		}

		public void SetVertices(List<Vector3> inVertices)
		{
			m_Vertices = inVertices.ToArray();
		}

		public void SetNormals(List<Vector3> inNormals)
		{
			m_Normals = inNormals.ToArray();
		}

		public void SetTangents(List<Vector4> inTangents)
		{
			m_Tangents = inTangents.ToArray();
		}

		public void SetColors(List<Color> inColors)
		{
			m_Colors = inColors.ToArray();
		}

		public void SetColors(List<Color32> inColors)
		{
			colors32 = inColors.ToArray();
		}

		/// <summary>
		/// Only four UV channels exist here, so a channel above 3 throws IndexOutOfRangeException,
		/// unlike Unity, which accepts channels 0 to 7.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs)
		{
			m_Uvs[channel] = uvs.ToArray();
		}

		public void Clear()
		{
			Clear(true);
		}

		/// <summary>
		/// keepVertexLayout is ignored here, while in Unity the flag decides whether the vertex
		/// layout is kept.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uvs = new Vector2[][] { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
			m_Colors = new Color[0];
			m_BoneWeights = new BoneWeight[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			CombineMeshes(combine, true, true);
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
		{
			CombineMeshes(combine, mergeSubMeshes, true);
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector4> tangents = new List<Vector4>();
			List<Vector2>[] uvs = { new List<Vector2>(), new List<Vector2>(), new List<Vector2>(), new List<Vector2>() };
			List<Color> colors = new List<Color>();
			List<BoneWeight> weights = new List<BoneWeight>();
			List<int[]> subMeshes = new List<int[]>();
			List<int> merged = new List<int>();
			bool[] has = new bool[7];
			foreach (CombineInstance instance in combine)
			{
				Mesh source = instance.mesh;
				if (source == null)
				{
					continue;
				}
				int offset = vertices.Count;
				int count = source.m_Vertices.Length;
				Matrix4x4 matrix = instance.transform;
				foreach (Vector3 v in source.m_Vertices)
				{
					vertices.Add(useMatrices ? matrix.MultiplyPoint3x4(v) : v);
				}
				foreach (Vector3 n in source.m_Normals)
				{
					normals.Add(useMatrices ? matrix.MultiplyVector(n).normalized : n);
				}
				for (int c = 0; c < 4; c++)
				{
					has[c] |= AddChannel(uvs[c], source.m_Uvs[c], count);
				}
				has[4] |= AddChannel(colors, source.m_Colors, count);
				has[5] |= AddChannel(weights, source.m_BoneWeights, count);
				has[6] |= AddChannel(tangents, source.m_Tangents, count);
				int[] indices = source.m_SubMeshes[Mathf.Clamp(instance.subMeshIndex, 0, source.m_SubMeshes.Count - 1)];
				int[] shifted = new int[indices.Length];
				for (int i = 0; i < indices.Length; i++)
				{
					shifted[i] = indices[i] + offset;
				}
				if (mergeSubMeshes)
				{
					merged.AddRange(shifted);
				}
				else
				{
					subMeshes.Add(shifted);
				}
			}
			Clear();
			m_Vertices = vertices.ToArray();
			m_Normals = normals.Count == vertices.Count ? normals.ToArray() : new Vector3[0];
			m_Tangents = has[6] ? tangents.ToArray() : new Vector4[0];
			for (int c = 0; c < 4; c++)
			{
				m_Uvs[c] = has[c] ? uvs[c].ToArray() : new Vector2[0];
			}
			m_Colors = has[4] ? colors.ToArray() : new Color[0];
			m_BoneWeights = has[5] ? weights.ToArray() : new BoneWeight[0];
			m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subMeshes;
			if (m_SubMeshes.Count == 0)
			{
				m_SubMeshes.Add(new int[0]);
			}
			RecalculateBounds();
		}

		internal Mesh CloneMesh()
		{
			Mesh copy = new Mesh();
			copy.m_Vertices = m_Vertices;
			copy.m_Normals = m_Normals;
			copy.m_Tangents = m_Tangents;
			copy.m_Uvs = (Vector2[][])m_Uvs.Clone();
			copy.m_Colors = m_Colors;
			copy.m_BoneWeights = m_BoneWeights;
			copy.m_Bindposes = m_Bindposes;
			copy.m_SubMeshes = new List<int[]>(m_SubMeshes);
			copy.m_Bounds = m_Bounds;
			copy.name = name + " Instance";
			return copy;
		}

		private static bool AddChannel<T>(List<T> i_Target, T[] i_Source, int i_Count)
		{
			for (int i = 0; i < i_Count; i++)
			{
				i_Target.Add(i < i_Source.Length ? i_Source[i] : default(T));
			}
			return i_Source.Length > 0;
		}

		private Vector2[] GetUv(int i_Channel)
		{
			return (Vector2[])m_Uvs[i_Channel].Clone();
		}

		private static T[] Copy<T>(T[] i_Source)
		{
			return i_Source == null ? new T[0] : (T[])i_Source.Clone();
		}
	}
}
