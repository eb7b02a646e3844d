// Stand-in for Unity's WWW: local files only (file:// and Android's jar:file://...!/assets/ = StreamingAssets), done at once.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string m_Url;
		private readonly string m_File;
		private readonly string m_Error;
		private AssetBundle m_AssetBundle;

		public WWW(string url)
		{
			m_Url = url;
			m_File = LocalPath(url);
			if (m_File == null)
			{
				// A URL that is not a local path or a file or jar URL fails here as soon as the
				// object is made, and no request is sent; Unity's WWW downloads it over the
				// network.
				m_Error = "Cannot connect to destination host (no network in the stand-in): " + url;
			}
			else if (!File.Exists(m_File) && !Directory.Exists(m_File))
			{
				m_Error = "Couldn't open file " + m_File;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url);
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			// This is always true here, even when there is an error; Unity's WWW is done only once
			// the transfer ends.
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		public string error
		{
			get { return m_Error; }
		}

		public byte[] bytes
		{
			get { return m_Error == null && File.Exists(m_File) ? File.ReadAllBytes(m_File) : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && m_Error == null)
				{
					m_AssetBundle = AssetBundle.LoadFromFile(m_File);
				}
				return m_AssetBundle;
			}
		}

		public override bool keepWaiting
		{
			get { return false; }
		}

		public void Dispose()
		{
		}

		private static string LocalPath(string i_Url)
		{
			if (i_Url == null)
			{
				return null;
			}
			const string jar = "jar:file://";
			int assets = i_Url.IndexOf("!/assets/", StringComparison.Ordinal);
			if (i_Url.StartsWith(jar, StringComparison.OrdinalIgnoreCase) && assets >= 0)
			{
				return Path.Combine(Application.streamingAssetsPath, Uri.UnescapeDataString(i_Url.Substring(assets + "!/assets/".Length)));
			}
			if (i_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				return "/" + Uri.UnescapeDataString(i_Url.Substring("file://".Length)).TrimStart('/');
			}
			if (i_Url.Contains("://"))
			{
				return null;
			}
			return i_Url;
		}
	}
}
