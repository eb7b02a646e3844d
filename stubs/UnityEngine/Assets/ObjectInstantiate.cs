// Stand-in for Unity's Object.Instantiate: deep clone of a GameObject hierarchy (references inside re-pointed) or of an asset.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		public static Object Instantiate(Object original)
		{
			return Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, false, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Clone(original, parent, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, true, position, rotation);
		}

		private static Object Clone(Object i_Original, Transform i_Parent, bool i_WorldSpace, bool i_HasPose, Vector3 i_Position, Quaternion i_Rotation)
		{
			if (i_Original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = i_Original as GameObject;
			if (source == null && i_Original is Component)
			{
				source = ((Component)i_Original).gameObject;
			}
			if (source == null)
			{
				return CloneAsset(i_Original);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> components = new List<Component>();
			int assetDepth = Host.AssetDepth;
			Host.AssetDepth = 0;
			Host.Silent++;
			GameObject root;
			try
			{
				root = CloneTree(source, map, components);
				Func<Object, Object> remap = o => map.TryGetValue(o, out Object clone) ? clone : o;
				foreach (Component component in components)
				{
					SerializedFields.Copy(component, map[component], remap);
				}
				root.name = source.name + "(Clone)";
				Transform transform = root.transform;
				transform.localPosition = i_HasPose ? i_Position : source.transform.position;
				transform.localRotation = i_HasPose ? i_Rotation : source.transform.rotation;
				if (i_Parent != null)
				{
					transform.SetParent(i_Parent, i_WorldSpace);
					if (i_HasPose)
					{
						transform.position = i_Position;
						transform.rotation = i_Rotation;
					}
				}
			}
			finally
			{
				Host.Silent--;
				Host.AssetDepth = assetDepth;
			}
			Host.OnInstantiated(root);
			return map[i_Original];
		}

		// New GameObjects and fresh components (initialisers run, no messages); fields are copied afterwards.
		private static GameObject CloneTree(GameObject i_Source, Dictionary<Object, Object> o_Map, List<Component> o_Components)
		{
			GameObject clone = new GameObject(i_Source.name);
			clone.layer = i_Source.layer;
			clone.tag = i_Source.tag;
			clone.hideFlags = i_Source.hideFlags;
			o_Map[i_Source] = clone;
			foreach (Component component in i_Source.Components)
			{
				if (component.IsDestroyed)
				{
					continue;
				}
				Component copy;
				if (component is Transform original)
				{
					Transform transform = original is RectTransform ? clone.AddComponent<RectTransform>() : clone.transform;
					transform.localPosition = original.localPosition;
					transform.localRotation = original.localRotation;
					transform.localScale = original.localScale;
					copy = transform;
				}
				else
				{
					copy = (Component)Activator.CreateInstance(component.GetType(), true);
					copy.Attach(clone);
					clone.Components.Add(copy);
				}
				o_Map[component] = copy;
				o_Components.Add(component);
			}
			foreach (Transform child in i_Source.transform.Children)
			{
				if (!child.IsDestroyed)
				{
					CloneTree(child.gameObject, o_Map, o_Components).transform.SetParent(clone.transform, false);
				}
			}
			if (!i_Source.activeSelf)
			{
				clone.SetActive(false);
			}
			return clone;
		}

		// A ScriptableObject or other asset: a copy of its serialized fields (or its copy constructor, as Material has).
		private static Object CloneAsset(Object i_Original)
		{
			Type type = i_Original.GetType();
			ConstructorInfo copyConstructor = type.GetConstructor(new Type[] { type });
			Object copy;
			if (copyConstructor != null)
			{
				copy = (Object)copyConstructor.Invoke(new object[] { i_Original });
			}
			else
			{
				copy = (Object)Activator.CreateInstance(type, true);
				SerializedFields.Copy(i_Original, copy, o => ReferenceEquals(o, i_Original) ? copy : o);
			}
			copy.name = i_Original.name + "(Clone)";
			if (copy is ScriptableObject asset)
			{
				Host.OnAssetLoaded(asset);
			}
			return copy;
		}
	}
}
