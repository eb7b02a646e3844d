// Stand-in for Unity's Material and Shader: named shaders, stable property ids, and a material's property values by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly List<string> s_PropertyNames = new List<string>();

		/// <summary>
		/// Any name gives a shader, which is made and cached on first use, unlike Unity, which
		/// returns null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}

		internal static string PropertyName(int i_Id)
		{
			return i_Id >= 1 && i_Id <= s_PropertyNames.Count ? s_PropertyNames[i_Id - 1] : "#" + i_Id;
		}

		internal static void ResetStatics()
		{
			s_Shaders.Clear();
		}
	}

	public class Material : Object
	{
		private Shader m_Shader;
		private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
		private readonly HashSet<string> m_Keywords = new HashSet<string>();
		private int m_RenderQueue = -1;

		public Material()
		{
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader
		{
			get
			{
				if (m_Shader == null)
				{
					m_Shader = Shader.Find("Standard");
				}
				return m_Shader;
			}
			set { m_Shader = value; }
		}

		/// <summary>
		/// An unset queue reads as a fixed 2000 here, while Unity reads the shader's queue.
		/// </summary>
		public int renderQueue
		{
			get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; }
			set { m_RenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>
		/// True only for names set on this material, while Unity asks whether the shader declares
		/// the property.
		/// </summary>
		public bool HasProperty(string name)
		{
			return m_Properties.ContainsKey(name);
		}

		public bool HasProperty(int nameID)
		{
			return HasProperty(Shader.PropertyName(nameID));
		}

		public void SetColor(string name, Color value)
		{
			m_Properties[name] = value;
		}

		public void SetColor(int nameID, Color value)
		{
			SetColor(Shader.PropertyName(nameID), value);
		}

		public Color GetColor(string name)
		{
			return Get(name, Color.white);
		}

		public Color GetColor(int nameID)
		{
			return GetColor(Shader.PropertyName(nameID));
		}

		public void SetFloat(string name, float value)
		{
			m_Properties[name] = value;
		}

		public void SetFloat(int nameID, float value)
		{
			SetFloat(Shader.PropertyName(nameID), value);
		}

		public float GetFloat(string name)
		{
			return Get(name, 0f);
		}

		public float GetFloat(int nameID)
		{
			return GetFloat(Shader.PropertyName(nameID));
		}

		public void SetInt(string name, int value)
		{
			m_Properties[name] = (float)value;
		}

		public void SetInt(int nameID, int value)
		{
			SetInt(Shader.PropertyName(nameID), value);
		}

		public int GetInt(string name)
		{
			return (int)GetFloat(name);
		}

		public int GetInt(int nameID)
		{
			return GetInt(Shader.PropertyName(nameID));
		}

		public bool SetPass(int pass)
		{
			return true;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Shader = mat.m_Shader;
			m_RenderQueue = mat.m_RenderQueue;
			foreach (KeyValuePair<string, object> property in mat.m_Properties)
			{
				m_Properties[property.Key] = property.Value;
			}
			foreach (string keyword in mat.m_Keywords)
			{
				m_Keywords.Add(keyword);
			}
		}

		private T Get<T>(string i_Name, T i_Default)
		{
			object value;
			if (m_Properties.TryGetValue(i_Name, out value) && value is T)
			{
				return (T)value;
			}
			return i_Default;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode
	{
		SrcAlpha = 5,
		OneMinusSrcAlpha = 10
	}

	public enum CullMode
	{
		Off = 0,
		Back = 2
	}
}
