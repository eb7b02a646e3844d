// Stand-in for Unity's GameObject: components, activation (messages through Host), layer, tag, Find, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's GameObject on top of Host. Each object starts with its own Transform as its
	/// first component and registers with Host unless it is built as an asset. AddComponent and
	/// SetActive pass their changes to Host.Sync, so the lifecycle messages follow. Component
	/// lookups skip destroyed components and walk the Transform hierarchy. SendMessage and its
	/// variants go through Host.SendToObject and log an error when RequireReceiver finds no method.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		private Transform m_Transform;
		private bool m_ActiveSelf = true;
		internal bool IsAsset;
		internal bool KeptOnLoad;
		internal Scene SceneOf;

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored here, while Unity throws when the tag is not defined in its tag
		/// manager, so code that passes here can still fail there.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			IsAsset = Host.AssetDepth > 0;
			m_Transform = new Transform();
			m_Transform.Attach(this);
			Components.Add(m_Transform);
			Host.Register(this);
			if (components != null)
			{
				foreach (Type type in components)
				{
					AddComponent(type);
				}
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Scene scene
		{
			get { return transform.root.gameObject.SceneOf; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = m_Transform.parent;
				return m_ActiveSelf && !IsDestroyed && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			Host.Sync(this);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_Transform;
			}
			if (componentType == typeof(RectTransform))
			{
				return ToRectTransform();
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.Attach(this);
			Components.Add(component);
			Host.Sync(this);
			return component;
		}

		private RectTransform ToRectTransform()
		{
			RectTransform rect = m_Transform as RectTransform;
			if (rect != null)
			{
				return rect;
			}
			rect = new RectTransform();
			rect.Attach(this);
			rect.TakeOver(m_Transform);
			m_Transform.IsDestroyed = true;
			Components[0] = rect;
			m_Transform = rect;
			return rect;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in Components)
			{
				if (!component.IsDestroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component component in Components)
			{
				if (!component.IsDestroyed && component.GetType().Name == type)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			GetComponents(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component component in Components)
			{
				if (!component.IsDestroyed && component is T)
				{
					results.Add((T)(object)component);
				}
			}
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component component in Components)
			{
				if (!component.IsDestroyed && type.IsInstanceOfType(component))
				{
					result.Add(component);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return null;
			}
			Component own = GetComponent(type);
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in m_Transform.Children)
			{
				Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			foreach (Component component in CollectInChildren(typeof(T), includeInactive))
			{
				result.Add((T)(object)component);
			}
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return CollectInChildren(type, includeInactive).ToArray();
		}

		private List<Component> CollectInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			if (includeInactive || activeInHierarchy)
			{
				CollectInChildren(type, includeInactive, result);
			}
			return result;
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeSelf)
			{
				return;
			}
			foreach (Component component in Components)
			{
				if (!component.IsDestroyed && type.IsInstanceOfType(component))
				{
					result.Add(component);
				}
			}
			foreach (Transform child in m_Transform.Children.ToArray())
			{
				child.gameObject.CollectInChildren(type, includeInactive, result);
			}
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentInParent<T>(false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInParent(typeof(T), includeInactive);
		}

		public Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (Transform current = m_Transform; current != null; current = current.parent)
			{
				if (includeInactive || current.gameObject.activeInHierarchy)
				{
					Component found = current.gameObject.GetComponent(type);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Host.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		private bool Broadcast(string i_Method, object i_Arg)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool received = Host.SendToObject(this, i_Method, i_Arg);
			foreach (Transform child in m_Transform.Children.ToArray())
			{
				received |= child.gameObject.Broadcast(i_Method, i_Arg);
			}
			return received;
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform current = m_Transform; current != null; current = current.parent)
			{
				received |= Host.SendToObject(current.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.LiveObjects())
			{
				if (go.activeInHierarchy && go.transform.parent == null)
				{
					if (name.Contains("/"))
					{
						string path = name.TrimStart('/');
						int slash = path.IndexOf('/');
						if (path.Substring(0, slash) == go.name)
						{
							Transform found = go.transform.Find(path.Substring(slash + 1));
							if (found != null && found.gameObject.activeInHierarchy)
							{
								return found.gameObject;
							}
						}
					}
				}
			}
			if (name.Contains("/"))
			{
				return null;
			}
			foreach (GameObject go in Host.LiveObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}
	}
}
