// Stand-in for Unity's SceneManager and Scene: scenes are builders registered by the host (Host.RegisterScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		/// <summary>
		/// Only Single is defined here. Unity's LoadSceneMode also has Additive.
		/// </summary>
		Single = 0,
	}

	public struct Scene
	{
		private readonly string m_Name;
		private readonly int m_BuildIndex;

		internal Scene(string i_Name, int i_BuildIndex)
		{
			m_Name = i_Name;
			m_BuildIndex = i_BuildIndex;
		}

		public string name
		{
			get { return m_Name; }
		}

		/// <summary>
		/// Two scenes are equal here when their names match. Unity compares the scenes' handles
		/// instead.
		/// </summary>
		public static bool operator ==(Scene i_A, Scene i_B)
		{
			return i_A.m_Name == i_B.m_Name;
		}

		public static bool operator !=(Scene i_A, Scene i_B)
		{
			return i_A.m_Name != i_B.m_Name;
		}

		public override bool Equals(object i_Other)
		{
			return i_Other is Scene && (Scene)i_Other == this;
		}

		public override int GetHashCode()
		{
			return m_Name == null ? 0 : m_Name.GetHashCode();
		}
	}

	public static class SceneManager
	{
		private sealed class PendingLoad
		{
			internal string Name;
			internal LoadSceneMode Mode;
			internal AsyncOperation Operation;
		}

		private static readonly List<string> s_Names = new List<string>();
		private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		private static readonly List<string> s_Loaded = new List<string>();
		private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		private static Scene s_Active = new Scene("Main", -1);

		internal static readonly Scene DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", -1);

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		public static Scene GetSceneByName(string name)
		{
			int index = s_Names.IndexOf(name);
			return index < 0 ? default(Scene) : new Scene(name, index);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadScene(NameOf(sceneBuildIndex), mode);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!CanLoad(sceneName))
			{
				return;
			}
			// Outside a frame, the scene is built during this call. Unity's LoadScene does not
			// load during the call and finishes the load in the next frame.
			if (Host.InFrame)
			{
				s_Pending.Add(new PendingLoad { Name = sceneName, Mode = mode });
			}
			else
			{
				Load(sceneName, mode);
			}
		}

		internal static void Register(string i_Name, Action i_Builder)
		{
			if (!s_Names.Contains(i_Name))
			{
				s_Names.Add(i_Name);
			}
			s_Builders[i_Name] = i_Builder;
		}

		private static string NameOf(int i_BuildIndex)
		{
			return i_BuildIndex >= 0 && i_BuildIndex < s_Names.Count ? s_Names[i_BuildIndex] : "#" + i_BuildIndex;
		}

		private static bool CanLoad(string i_Name)
		{
			if (i_Name != null && s_Builders.ContainsKey(i_Name))
			{
				return true;
			}
			Debug.LogError("Scene '" + i_Name + "' couldn't be loaded because it has not been added to the build settings (no builder registered with Host.RegisterScene).");
			return false;
		}

		// At the end of a frame: the loads asked during it (an async one waits for allowSceneActivation).
		internal static void RunPendingLoads()
		{
			PendingLoad[] pending = s_Pending.ToArray();
			foreach (PendingLoad load in pending)
			{
				if (load.Operation != null && !load.Operation.allowSceneActivation)
				{
					continue;
				}
				s_Pending.Remove(load);
				Load(load.Name, load.Mode);
				if (load.Operation != null)
				{
					load.Operation.Complete();
				}
			}
		}

		private static void Load(string i_Name, LoadSceneMode i_Mode)
		{
			if (i_Mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in Host.RootObjects())
				{
					if (!root.KeptOnLoad && !root.IsDestroyed)
					{
						Host.DestroyNow(root);
					}
				}
				foreach (string loaded in s_Loaded.ToArray())
				{
					sceneUnloaded?.Invoke(GetSceneByName(loaded));
				}
				s_Loaded.Clear();
			}
			Scene scene = GetSceneByName(i_Name);
			s_Loaded.Add(i_Name);
			if (i_Mode == LoadSceneMode.Single)
			{
				Scene previous = s_Active;
				s_Active = scene;
				Time.OnLevelLoaded();
				activeSceneChanged?.Invoke(previous, scene);
			}
			try
			{
				s_Builders[i_Name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			sceneLoaded?.Invoke(scene, i_Mode);
		}

		internal static void ResetStatics()
		{
			s_Names.Clear();
			s_Builders.Clear();
			s_Loaded.Clear();
			s_Pending.Clear();
			s_Active = new Scene("Main", -1);
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}
	}
}
