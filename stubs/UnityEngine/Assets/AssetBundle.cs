// Stand-in for Unity's AssetBundle, its requests, AssetBundleManifest and Hash128.
// A bundle on disk is a folder named after the bundle holding one `<asset name>.json` per asset (subfolders allowed), in the
// Resources JSON format. The manifest bundle is a folder holding `AssetBundleManifest.json`:
//   {"m_Bundles": [{"m_Name": "horses", "m_Hash": "0123456789abcdef0123456789abcdef", "m_Dependencies": ["shared"]}]}
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// This stub has no LoadAllAssets, GetAllAssetNames or Contains, and no asynchronous loading.
	/// Unity's AssetBundle offers all of these.
	/// </summary>
	public class AssetBundle : Object
	{
		private string m_Folder;
		private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			string folder = path == null ? null : path.TrimEnd('/', '\\');
			if (folder == null || !Directory.Exists(folder))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.m_Folder = folder;
			bundle.name = Path.GetFileName(folder);
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			string relative = FindAsset(name);
			if (relative == null)
			{
				return null;
			}
			if (!m_Loaded.TryGetValue(relative, out Object asset) || asset == null)
			{
				string file = Path.Combine(m_Folder, relative + ".json");
				string assetName = Path.GetFileName(relative);
				asset = AssetReader.Read(file, assetName, type, o => m_Loaded[relative] = o);
			}
			return asset == null ? null : Resources.AsType(asset, type);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in m_Loaded.Values)
				{
					if (asset != null)
					{
						DestroyImmediate(asset);
					}
				}
			}
			m_Loaded.Clear();
			m_Folder = null;
			DestroyImmediate(this);
		}

		// Relative paths of the asset files, without ".json", with '/' separators.
		private List<string> AssetPaths()
		{
			List<string> paths = new List<string>();
			if (m_Folder != null && Directory.Exists(m_Folder))
			{
				foreach (string file in Directory.GetFiles(m_Folder, "*.json", SearchOption.AllDirectories))
				{
					string relative = Path.GetRelativePath(m_Folder, file).Replace('\\', '/');
					paths.Add(relative.Substring(0, relative.Length - ".json".Length));
				}
				paths.Sort(StringComparer.Ordinal);
			}
			return paths;
		}

		// An asset by its path in the bundle or by its file name alone, without regard to case.
		private string FindAsset(string i_Name)
		{
			if (m_Folder == null)
			{
				Debug.LogError("AssetBundle " + name + " was unloaded");
				return null;
			}
			string wanted = Path.ChangeExtension(i_Name.Replace('\\', '/').Trim('/'), null);
			foreach (string relative in AssetPaths())
			{
				if (string.Equals(relative, wanted, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileName(relative), wanted, StringComparison.OrdinalIgnoreCase))
				{
					return relative;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Unity's AssetBundleManifest also provides GetAllAssetBundles and GetAllDependencies, which
	/// this stub lacks. Here dependencies are only the direct ones listed for a bundle.
	/// </summary>
	public class AssetBundleManifest : Object
	{
		[Serializable]
		public class Entry
		{
			public string m_Name = "";
			public string m_Hash = "";
			public List<string> m_Dependencies = new List<string>();
		}

		[SerializeField]
		private List<Entry> m_Bundles = new List<Entry>();

		public string[] GetDirectDependencies(string assetBundleName)
		{
			Entry entry = Find(assetBundleName);
			return entry == null ? new string[0] : entry.m_Dependencies.ToArray();
		}

		// A listed bundle without a hash gets one made from its name, so it is valid.
		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Entry entry = Find(assetBundleName);
			if (entry == null)
			{
				return new Hash128();
			}
			return string.IsNullOrEmpty(entry.m_Hash) ? Hash128.Compute(entry.m_Name) : Hash128.Parse(entry.m_Hash);
		}

		private Entry Find(string i_Name)
		{
			return m_Bundles.Find(e => e.m_Name == i_Name);
		}
	}

	[Serializable]
	public struct Hash128
	{
		[SerializeField]
		private ulong m_High;
		[SerializeField]
		private ulong m_Low;

		public bool isValid
		{
			get { return m_High != 0 || m_Low != 0; }
		}

		public static Hash128 Parse(string hashString)
		{
			string hex = (hashString ?? "").Trim().PadLeft(32, '0');
			Hash128 hash = new Hash128();
			if (hex.Length == 32)
			{
				ulong.TryParse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hash.m_High);
				ulong.TryParse(hex.Substring(16), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hash.m_Low);
			}
			return hash;
		}

		/// <summary>
		/// The hashes made here do not match those that Unity's Hash128.Compute gives for the same
		/// string. They can't be compared with hashes from a real Unity build.
		/// </summary>
		public static Hash128 Compute(string data)
		{
			Hash128 hash = new Hash128();
			hash.m_High = 14695981039346656037UL;
			hash.m_Low = 1099511628211UL;
			foreach (char c in data ?? "")
			{
				hash.m_High = (hash.m_High ^ c) * 1099511628211UL;
				hash.m_Low = (hash.m_Low ^ c) * 14695981039346656037UL + 1UL;
			}
			return hash;
		}

		public override string ToString()
		{
			return m_High.ToString("x16") + m_Low.ToString("x16");
		}

		public override bool Equals(object obj)
		{
			return obj is Hash128 other && other == this;
		}

		public override int GetHashCode()
		{
			return (m_High ^ m_Low).GetHashCode();
		}

		public static bool operator ==(Hash128 hash1, Hash128 hash2)
		{
			return hash1.m_High == hash2.m_High && hash1.m_Low == hash2.m_Low;
		}

		public static bool operator !=(Hash128 hash1, Hash128 hash2)
		{
			return !(hash1 == hash2);
		}
	}
}
