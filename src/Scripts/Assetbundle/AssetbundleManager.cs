/*
 * Loads Unity asset bundles from a local or a server location and keeps them in memory with
 * reference counts, as a singleton kept across scenes. Initialize runs at Awake, at Start or when
 * the caller invokes it, according to m_LoadTime. It sets both root paths and starts LoadManifest,
 * which fetches the local and/or server manifest; IsReady becomes true only when every requested
 * manifest loaded. LoadAssetBundle then walks the manifest dependencies so each bundle is fetched
 * after the ones it needs, adding a reference per request. UnLoadAssetBundle walks the same tree,
 * releasing references and unloading at zero. GetManifest decides per bundle which manifest, and
 * so which root, supplies it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// The AssetbundleManager is a singleton.
/// It manage the downloading of assetbundles.
/// </summary>
public sealed class AssetbundleManager : Singleton<AssetbundleManager>
{
    public enum LoadTime
    {
        Awake,
        Start,
        /// <summary>
        /// With this choice nothing calls Initialize automatically; the caller must.
        /// </summary>
        LetMeInitialize
    }

    [Flags]
    public enum ManifestLocation
    {
		Local	=	1 << 0,
		/// <summary>
		/// These are flags, so both locations can be set at once (value 3), in which case both
		/// manifests are fetched.
		/// </summary>
		Server	=	1 << 1
    }

    /// <summary>
    /// Use this class to check if what you need to load is already in memory.
    /// </summary>
    public class LoadedAssetbundle
    {
		public AssetBundle m_AssetBundle;
        public bool m_IsLoaded;
		public int m_ReferencedCount;

		/// <summary>
		/// A null bundle creates a placeholder marking a download in progress; the first request
		/// counts as one reference.
		/// </summary>
		public LoadedAssetbundle(AssetBundle assetBundle)
        {
			m_AssetBundle = assetBundle;
			m_ReferencedCount = 1;
            m_IsLoaded = assetBundle != null;
        }
    }

    [SerializeField]
    private LoadTime             m_LoadTime;

	private AssetBundleManifest	m_LocalManifest = null;
	private AssetBundleManifest	m_ServerManifest = null;
    
	private string	m_LocalPath;
	private string	m_Platform;
    /// <summary>
    /// Keyed by bundle name; holds placeholders for downloads in progress as well as loaded
    /// bundles.
    /// </summary>
    public readonly Dictionary<string, LoadedAssetbundle> m_Bundles = new Dictionary<string, LoadedAssetbundle>();
    private bool m_IsReady = false;
    private bool m_InitLaunched = false;

    [SerializeField]
    private bool    m_UseInEditor = false;
    [SerializeField]
    private bool    m_ForceAddInScenesSettings = false;


    public bool IsReady
    {
        get { return m_IsReady; }
    }

    [SerializeField, EnumFlags]
	private ManifestLocation    m_ManifestLocation = ManifestLocation.Local;

    [SerializeField]
    private string              m_ServerPath = string.Empty;

    /// <summary>
    /// Singleton Awake to initialize DontDestroyOnLoad
    /// </summary>
    public override void Awake()
    {
	    m_DontDestroyOnLoad = true;
	    base.Awake ();

        if (m_LoadTime == LoadTime.Awake)
        {
            Initialize(null);
        }
    }

	void Start()
    {
		if (m_LoadTime == LoadTime.Start)
        {
			Initialize(null);
        }
	}

	public void	Initialize(string	serverPath = null)
    {
		if (IsReady || m_InitLaunched)
        {
			return;
        }

        // Set before the coroutine starts, so a second call during the download returns at once;
        // LoadManifest clears it, so a failed start can be retried.
        m_InitLaunched = true;

        m_LocalPath = "file:///" + Application.streamingAssetsPath + "/";
       
        m_LocalPath = "jar:file://" + Application.dataPath + "!/assets/"; //ANDROID

        m_Platform = "android";
		// An explicit server root replaces the serialized one; otherwise it is built from the
		// bundle name and version read from ApplicationSettings and the platform folder.
		if (!string.IsNullOrEmpty (serverPath)) {
			m_ServerPath = serverPath;
		}
        else
        {
            string SVNVersion = ApplicationSettings.GetSVNVersion();
            string bundleName = ApplicationSettings.GetBundleName();
            string folderName = "final";

            m_ServerPath = string.Format("https://s3.amazonaws.com/galdavoassetbundle/{0}/{1}/{2}/{3}/", bundleName, folderName, SVNVersion, m_Platform);
        }
        // From here on m_Platform is the manifest bundle's file name, appended to each root in
        // LoadManifest.
        m_Platform += "_manifest";

		StartCoroutine (LoadManifest ());
    }

	IEnumerator LoadManifest ()
    {
        bool downloadSucess = true;
		// The local manifest is fetched before the server one. A failure in either leaves IsReady
		// false, while setting neither flag gives IsReady true with no manifest.
		if ((m_ManifestLocation & ManifestLocation.Local) == ManifestLocation.Local) {
			using (WWW www = new WWW (m_LocalPath + m_Platform))
			{
				yield return www;
				if (!string.IsNullOrEmpty (www.error)) {
					Debug.LogError (www.error);
					Debug.LogError ("Path : " + m_LocalPath + m_Platform);
					downloadSucess = false;
				} else {
					m_LocalManifest = www.assetBundle.LoadAsset<AssetBundleManifest> ("AssetBundleManifest");
					yield return null;
					// Unloading with false frees the manifest bundle but keeps the loaded
					// AssetBundleManifest object.
					www.assetBundle.Unload (false);
					downloadSucess &= m_LocalManifest != null;
				}
			}
		}
		if ((m_ManifestLocation & ManifestLocation.Server) == ManifestLocation.Server) {
			using (WWW www = new WWW (m_ServerPath + m_Platform))
			{
				yield return www;
				if (!string.IsNullOrEmpty (www.error)) {
					Debug.LogError (www.error);
					Debug.LogError ("Path : " + m_ServerPath + m_Platform);
					downloadSucess = false;
				} else {
					m_ServerManifest = www.assetBundle.LoadAsset<AssetBundleManifest> ("AssetBundleManifest");
					yield return null;
					www.assetBundle.Unload (false);
					downloadSucess &= m_ServerManifest != null;
				}
			}
		}
        m_IsReady = downloadSucess;
        m_InitLaunched = false;
    }

	public AssetBundle GetAssetBundle(string bundleName)
    {
        // Returns null both for an unknown name and for a bundle still downloading.
        if (m_Bundles.ContainsKey(bundleName) && m_Bundles[bundleName].m_IsLoaded)
        {
			return m_Bundles[bundleName].m_AssetBundle;
        }
        return null;

    }

	/// <summary>
	/// With both manifests, local is used if the bundle is listed locally and the server hash is
	/// invalid or equal; server is used if the hashes differ or the bundle is only on the server.
	/// With one manifest, that one is used. Example: local hash A and server hash B picks the
	/// server, so the bundle is downloaded from the server root.
	/// </summary>
	private AssetBundleManifest GetManifest(string assetbundle)
    {
		if (m_LocalManifest != null) {
			if( m_ServerManifest != null ) {
				Hash128 localHash = m_LocalManifest.GetAssetBundleHash(assetbundle);
				if( localHash.isValid ) {
					Hash128 serverHash = m_ServerManifest.GetAssetBundleHash(assetbundle);
					if( serverHash.isValid && serverHash != localHash ) {
						return m_ServerManifest;
					}
                    return m_LocalManifest;
                } else {
                    return m_ServerManifest;
                }
            } else {
				return m_LocalManifest;
			}
        }
		return m_ServerManifest;
    }

	public Coroutine UnLoadAssetBundle(string bundleName, bool forceUnload)
    {
		return StartCoroutine (UnLoadAssetBundleCoroutine(bundleName, forceUnload));
    }

	public Coroutine UnLoadAllAssetBundle(bool forceUnload)
    {
		return StartCoroutine (UnLoadAllAssetBundleCoroutine(forceUnload));
    }

    public Coroutine LoadAssetBundle(string bundleName)
    {
        return StartCoroutine(LoadAssetbundleCoroutine(bundleName));
    }

	IEnumerator LoadAssetbundleCoroutine(string bundleName)
	{
        // Loading requires IsReady; a call before the manifests arrive only logs and ends.
        if (!IsReady)
        {
            Debug.LogError("Wait for the assetbundle system to be ready before trying to access it.");
            yield break;
        }

        // Depth-first expansion: each unseen direct dependency is inserted before the current
        // entry and parse stays put, so it is processed next. An entry is loaded only once all its
        // dependencies are already listed. Example: if A needs B and B needs C, [A] becomes [B,A],
        // then [C,B,A], and C, B and A load in that order.
        List<string> dependencies = new List<string>();
        dependencies.Add(bundleName);
        int count = dependencies.Count;
        int parse = 0;
        while (parse < count)
        {

            string dependency = dependencies[parse];
            AssetBundleManifest manifestDependence = GetManifest(dependency);

            bool needToAdd = false;
            foreach (string dependencyName in manifestDependence.GetDirectDependencies(dependency))
            {
                // The Contains check lists each bundle once, also when dependencies are shared or
                // circular.
                if (!dependencies.Contains(dependencyName))
                {
                    needToAdd = true;
                    dependencies.Insert(parse, dependencyName);
                    count++;
                }
            }
            if (needToAdd == false)
            {
                ++parse;

                if (!m_Bundles.ContainsKey(dependency))
                {
					// The placeholder goes in before the download yields, so concurrent requests
					// for the same bundle add a reference and wait instead of downloading it
					// again.
					m_Bundles.Add(dependency, new LoadedAssetbundle(null));

					string url = ((manifestDependence == m_LocalManifest) ? m_LocalPath : m_ServerPath) + dependency;

                    // The manifest hash acts as the cache version: a cached copy with the same
                    // hash is reused, and a different hash triggers a download.
                    using (WWW www = WWW.LoadFromCacheOrDownload(url, manifestDependence.GetAssetBundleHash(dependency)))
                    {
                        yield return www;
                        if (!string.IsNullOrEmpty(www.error))
                        {
                            Debug.Log(www.error);
                            // Removing the failed entry lets waiting requests stop waiting.
                            m_Bundles.Remove(dependency);
                        }
                        else
                        {
							m_Bundles[dependency].m_AssetBundle = www.assetBundle;
							m_Bundles[dependency].m_IsLoaded = true;
						}
                    }
				}
                else
                {
					m_Bundles[dependency].m_ReferencedCount++;
					// Waits until the first request's download finishes, or fails and removes the
					// entry.
					while(m_Bundles.ContainsKey(dependency) && m_Bundles[dependency].m_IsLoaded == false)
					{
						yield return null;
					}
				}
            }
        }
    }

	IEnumerator UnLoadAssetBundleCoroutine(string bundleName, bool forceUnload)
    {
		// Only bundles this manager holds are unloaded; the walk lists dependencies the same way
		// as loading, so each loses the reference the load added.
		if (m_Bundles.ContainsKey(bundleName))
        {
			List<string> dependencies = new List<string>();
			dependencies.Add(bundleName);
			int count = dependencies.Count;
			int parse = 0;
			while (parse < count)
			{
				string dependency = dependencies[parse];
				AssetBundleManifest manifestDependence = GetManifest(dependency);

				bool needToAdd = false;
				foreach (string dependencyName in manifestDependence.GetDirectDependencies(dependency))
				{
					if (!dependencies.Contains(dependencyName))
					{
						needToAdd = true;
						dependencies.Insert(parse, dependencyName);
						count++;
					}
				}
				if (needToAdd == false)
				{
					++parse;

					if (m_Bundles.ContainsKey(dependency))
					{
						LoadedAssetbundle bundle = m_Bundles[dependency];
						// At zero references a still-downloading bundle is waited for, then
						// unloaded; forceUnload true also destroys assets already loaded from it.
						if (--bundle.m_ReferencedCount == 0)
						{
							while (bundle.m_IsLoaded == false && m_Bundles.ContainsValue(bundle))
							{
								yield return null;
							}
							if (bundle.m_IsLoaded)
							{
								bundle.m_AssetBundle.Unload(forceUnload);
								m_Bundles.Remove(dependency);
							}
						}
					}
				}
			}
		}
    }

	IEnumerator UnLoadAllAssetBundleCoroutine(bool forceUnload)
    {
        // A copy: loads and unloads may change the bundles while this waits.
        foreach (KeyValuePair<string, LoadedAssetbundle> entry in new List<KeyValuePair<string, LoadedAssetbundle>>(m_Bundles))
        {
			// Reference counts are ignored here; each pending download is waited for before
			// unloading.
			while (entry.Value.m_IsLoaded == false && m_Bundles.ContainsValue(entry.Value))
			{
				yield return null;
			}
			if (m_Bundles.ContainsValue(entry.Value))
			{
				entry.Value.m_AssetBundle.Unload(forceUnload);
				m_Bundles.Remove(entry.Key);
			}
        }
    }

	public Dictionary<string, LoadedAssetbundle> GetDebugAssetbundles()
    {
		// Returns the live dictionary, not a copy.
		return m_Bundles;
    }
}
