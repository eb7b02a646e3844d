// Stand-in for Unity's Resources: assets read from Host.ResourcesFolder/<path>.json (one object per path), art as placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			string relative = path.Replace('\\', '/').Trim().Trim('/');
			string key = Host.ResourcesFolder + "|" + relative.ToLowerInvariant();
			string name = relative.Substring(relative.LastIndexOf('/') + 1);
			if (!s_Assets.TryGetValue(key, out Object asset) || asset == null)
			{
				s_Assets.Remove(key);
				string file = FindFile(Host.ResourcesFolder, relative + ".json");
				if (file != null)
				{
					asset = AssetReader.Read(file, name, systemTypeInstance, o => s_Assets[key] = o);
				}
			}
			if (asset != null)
			{
				return AsType(asset, systemTypeInstance);
			}
			// A missing asset of an art type gives a blank cached instance here, where Unity's
			// Resources.Load returns null for any path it cannot find.
			return Placeholder(key, name, systemTypeInstance, path);
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded at once, before the request is made, and only the request's
			// completion is left to Host; Unity loads the asset in the background.
			ResourceRequest request = new ResourceRequest(Load(path, type));
			Host.CompleteNextFrame(request);
			return request;
		}

		internal static void ResetStatics()
		{
			s_Assets.Clear();
			s_Placeholders.Clear();
		}

		// The asset as the asked type: a prefab gives its root's component of a Component type; a mismatch gives null, as Unity does.
		internal static Object AsType(Object i_Asset, Type i_Type)
		{
			if (i_Type.IsInstanceOfType(i_Asset))
			{
				return i_Asset;
			}
			if (i_Asset is GameObject go && typeof(Component).IsAssignableFrom(i_Type))
			{
				return go.GetComponent(i_Type);
			}
			return null;
		}

		// Contract 6: art with no JSON is a blank object of the asked type named after the asset; prefabs and data are missing.
		private static Object Placeholder(string i_Key, string i_Name, Type i_Type, string i_Path)
		{
			if (i_Type == typeof(Object) || i_Type.IsAbstract || i_Type == typeof(GameObject)
				|| typeof(Component).IsAssignableFrom(i_Type) || typeof(ScriptableObject).IsAssignableFrom(i_Type))
			{
				Debug.LogWarning("Resources.Load: no asset '" + i_Path + "' (" + i_Type.Name + ") in " + Host.ResourcesFolder);
				return null;
			}
			string key = i_Key + "|" + i_Type.FullName;
			if (!s_Placeholders.TryGetValue(key, out Object placeholder) || placeholder == null)
			{
				placeholder = (Object)Activator.CreateInstance(i_Type, true);
				placeholder.name = i_Name;
				s_Placeholders[key] = placeholder;
			}
			return placeholder;
		}

		// i_Relative under i_Folder, matched without regard to case as Unity's asset paths are.
		internal static string FindFile(string i_Folder, string i_Relative)
		{
			string exact = Path.Combine(i_Folder, i_Relative);
			if (File.Exists(exact))
			{
				return exact;
			}
			string current = i_Folder;
			string[] parts = i_Relative.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(current))
				{
					return null;
				}
				bool last = i == parts.Length - 1;
				string match = null;
				foreach (string entry in last ? Directory.GetFiles(current) : Directory.GetDirectories(current))
				{
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				}
				if (match == null)
				{
					return null;
				}
				current = match;
			}
			return current;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		private readonly Object m_Asset;

		internal ResourceRequest(Object i_Asset)
		{
			m_Asset = i_Asset;
		}

		public Object asset
		{
			get { return m_Asset; }
		}
	}
}
