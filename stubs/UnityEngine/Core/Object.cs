// Stand-in for Unity's Object: name, instance id, deferred Destroy, Unity's null (destroyed == null), finding live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		private static int s_NextInstanceId = 1;

		private string m_Name = "";
		private readonly int m_InstanceId;
		internal bool IsDestroyed;
		internal bool IsDestroyRequested;

		public HideFlags hideFlags { get; set; }

		public Object()
		{
			m_InstanceId = -(s_NextInstanceId++);
		}

		public string name
		{
			get
			{
				Component component = this as Component;
				if (component != null && component.gameObject is GameObject owner)
				{
					return owner.m_Name;
				}
				return m_Name;
			}
			set
			{
				Component component = this as Component;
				if (component != null && component.gameObject is GameObject owner)
				{
					owner.m_Name = value ?? "";
					return;
				}
				m_Name = value ?? "";
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			if (IsDestroyed)
			{
				return "null";
			}
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		// As Unity, by instance id: a destroyed object still equals itself (a dictionary finds it), and equals null.
		public override bool Equals(object i_Other)
		{
			Object other = i_Other as Object;
			if (ReferenceEquals(other, null))
			{
				return i_Other == null && IsDestroyed;
			}
			return m_InstanceId == other.m_InstanceId;
		}

		private static bool IsNull(Object i_Object)
		{
			return ReferenceEquals(i_Object, null) || i_Object.IsDestroyed;
		}

		public static bool operator ==(Object i_A, Object i_B)
		{
			bool aNull = IsNull(i_A);
			bool bNull = IsNull(i_B);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(i_A, i_B);
		}

		public static bool operator !=(Object i_A, Object i_B)
		{
			return !(i_A == i_B);
		}

		public static implicit operator bool(Object i_Object)
		{
			return !IsNull(i_Object);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed: destroy the GameObject instead (" + obj.name + ")");
				return;
			}
			Host.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
			{
				return;
			}
			// allowDestroyingAssets plays no part in this stub; Unity refuses to destroy an asset
			// unless it is true.
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				GameObject root = go.transform.root.gameObject;
				root.KeptOnLoad = true;
				root.SceneOf = UnityEngine.SceneManagement.SceneManager.DontDestroyOnLoadScene;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Host.FindObjects(type, true, false);
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>(false);
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<Object> found = Host.FindObjects(typeof(T), false, includeInactive);
			T[] result = new T[found.Count];
			for (int i = 0; i < found.Count; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
		{
			return Host.FindObjects(type, false, includeInactive).ToArray();
		}
	}
}
