/*
 * Keeps open UI windows under one persistent canvas root, ordered by layer and then creation time.
 * AddWindow asks ResourcesManager to load a window prefab and puts the ID and layer into a load
 * key. GetResourceCallback reads that key back, instantiates the prefab, registers it through
 * SetupWindow and runs any caller callback. Removal only asks the window to close, and its entry
 * leaves the list in FinalizeRemoveWindow. Every list change ends in UpdateLayers, which sets
 * sibling order and z depth.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DaltaZo;

namespace ZenviTro
{
	public class WindowManager : Singleton<WindowManager>
	{
	//----------------------------
	//		PRIVATE
	//----------------------------

		private class WindowInfo
		{
			public Window		m_Window;
			public RectTransform	m_Transform;
			/// <summary>
			/// This is the sort key, and windows with higher values are placed after and above
			/// lower ones.
			/// </summary>
			public int			m_Layer;
			public float		m_TimeCreated;
			public WindowID.ID	m_ID;
			/// <summary>
			/// Holds the largest local z found in the window's hierarchy, used as its depth when
			/// stacking.
			/// </summary>
			public float		m_Size;
		}

		// ATTRIBUTES:
		private bool	m_DisableBackButton;
		/// <summary>
		/// This counter is appended to load keys, so two requests for the same ID and layer never
		/// collide in m_LoadedCallbacks.
		/// </summary>
		private int		m_NbWindows;

		private List<WindowInfo> m_WindowsList = new List<WindowInfo>();
		private Dictionary<string, Action> m_LoadedCallbacks = new Dictionary<string, Action>();
		private Transform m_WindowRoot;
		private Camera m_CameraUI;
		private Canvas m_RootCanvas;

	//----------------------------
	//		PUBLIC
	//----------------------------

		public WindowManager()
		{

		}

		public Camera UICamera { get { return m_CameraUI; } }
		public Canvas RootCanvas { get { return m_RootCanvas; } }

		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();
			
			// The root prefab must sit in a Resources folder, and like the manager it is kept
			// across scene loads.
			GameObject rootPrefab = Resources.Load<GameObject>("Windows");
			if (rootPrefab != null)
			{
				GameObject root = GameObject.Instantiate(rootPrefab);
				root.name = rootPrefab.name;
				GameObject.DontDestroyOnLoad(root);
				
				m_WindowRoot = root.GetComponent<RectTransform>();
				m_RootCanvas = m_WindowRoot.GetComponent<Canvas>();
				m_CameraUI = m_RootCanvas.worldCamera;
				
				return;
			}
			else
			{				
				Debug.LogError("Window root must be in a Resources folder!");
			}
		}

		void Start ()
		{
			
		}
	
		void Update()
		{
			// The top window is last in the sorted list, so Escape goes to windows from the top
			// down until one returns true.
			if(Input.GetKeyDown(KeyCode.Escape) && !m_DisableBackButton)
			{
				for(int i = m_WindowsList.Count - 1; i >= 0; --i)
				{
					if(m_WindowsList[i].m_Window.OnBackButton())
					{
						break;
					}
				}
			}
		}

		public void AddWindow(WindowID.ID i_ID, Action i_WindowLoaded = null)
		{
			AddWindow(i_ID, -1, i_WindowLoaded);
		}
		
		public void AddWindow(WindowID.ID i_ID, int i_Layer, Action i_WindowLoaded = null)
		{
			// The back button stays off until a load completes; GetResourceCallback turns it on
			// again.
			m_DisableBackButton = true;

			// The key format is ID;layer;counter, for example "3;-1;7".
			string id = ((int)i_ID).ToString() + ";" + i_Layer.ToString() + ";" + m_NbWindows++.ToString();

			if(i_WindowLoaded != null)
			{
				m_LoadedCallbacks.Add(id, i_WindowLoaded);
			}

			Singleton<ResourcesManager>.Instance.GetResource("Windows", i_ID.ToString(), typeof(GameObject), GetResourceCallback, id, false);
		}

		public void RemoveWindow(Window i_Window)
		{
			// An unknown window or ID does nothing. Close gets true here, while RemoveWindows
			// passes false.
			_RemoveWindow(_GetWindowInfo(i_Window));
		}
		
		public void RemoveWindow(WindowID.ID i_ID)
		{
			_RemoveWindow(_GetWindowInfo(i_ID));
		}

		public void RemoveWindows(WindowID.ID i_ID)
		{
			_RemoveWindows(_GetWindowInfos(i_ID));
		}

		/// <summary>
		/// Drops the entry and restacks the remaining windows. Until this runs, a closing window is
		/// still listed and counted by WindowOpen.
		/// </summary>
		public void FinalizeRemoveWindow(Window i_Window)
		{
			for(int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if(m_WindowsList[i].m_Window == i_Window)
				{
					m_WindowsList.RemoveAt(i);
					UpdateLayers();
					break;
				}
			}
		}

		public Window GetWindow(WindowID.ID i_ID)
		{
			WindowInfo info = _GetWindowInfo(i_ID);
			return info != null ? info.m_Window : null;
		}

		public Window[] GetWindows(WindowID.ID i_ID)
		{
			return _GetWindows(i_ID);
		}

		/// <summary>
		/// Walks from the top, and each call closes the topmost window with that entry's ID.
		/// </summary>
		public void CloseAllWindows()
		{
			for(int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				RemoveWindow(m_WindowsList[i].m_ID);
			}
		}
		
		public void SetLayer(Window i_Window, int i_Layer)
		{
			_SetLayer(_GetWindowInfo(i_Window), i_Layer);
		}
		
		public void SetLayer(WindowID.ID i_ID, int i_Layer)
		{
			_SetLayer(_GetWindowInfo(i_ID), i_Layer);
		}
		
		/// <summary>
		/// Returns true if any listed window has any of the given IDs, and false when no IDs are
		/// given.
		/// </summary>
		public bool WindowOpen(params WindowID.ID[] i_IDs)
		{
			foreach(WindowInfo info in m_WindowsList)
			{
				for(int i = 0; i < i_IDs.Length; ++i)
				{
					if(info.m_ID == i_IDs[i])
					{
						return true;
					}
				}
			}
			
			return false;
		}

	// PRIVATE:
		void _SetLayer(WindowInfo i_Info, int i_Layer)
		{
			i_Info.m_Layer = i_Layer;			
			UpdateLayers();
		}

		Window[] _GetWindows(WindowID.ID i_ID)
		{
			List<WindowInfo> list = _GetWindowInfos(i_ID);
			
			Window[] windows = new Window[list.Count];
			for(int i = 0; i < list.Count; ++i)
			{
				windows[i] = list[i].m_Window;
			}
			
			return windows;
		}
		
		void _RemoveWindow(WindowInfo i_Info)
		{
			if(i_Info != null)
			{
				i_Info.m_Window.Close(true);
			}
		}

		void _RemoveWindows(List<WindowInfo> i_Infos)
		{
			for(int i = 0; i < i_Infos.Count; ++i)
			{
				i_Infos[i].m_Window.Close(false);
			}
		}

		WindowInfo _GetWindowInfo(Window i_Window)
		{
			for(int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if(m_WindowsList[i].m_Window == i_Window)
				{
					return m_WindowsList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Scans from the end, so among duplicates the topmost window is returned.
		/// </summary>
		WindowInfo _GetWindowInfo(WindowID.ID i_ID)
		{
			for(int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if(m_WindowsList[i].m_ID == i_ID)
				{
					return m_WindowsList[i];
				}
			}
			
			return null;
		}

		List<WindowInfo> _GetWindowInfos(WindowID.ID i_ID)
		{
			List<WindowInfo> list = new List<WindowInfo>();

			for(int i = m_WindowsList.Count - 1; i >= 0; --i)
			{
				if(m_WindowsList[i].m_ID == i_ID)
				{
					list.Add(m_WindowsList[i]);
				}
			}
			
			return list;
		}

		void GetResourceCallback(string i_LoadID, UnityEngine.Object i_Ressource)
		{
			m_DisableBackButton = false;
			// Only the ID and layer fields are read; the counter only keeps the key unique.
			string[] split = i_LoadID.Split(char.Parse(";"));
			int id = Int32.Parse(split[0]);
			int layer = Int32.Parse(split[1]);

			// Error check
			if(i_Ressource != null)
			{
				GameObject window = (GameObject)Instantiate(i_Ressource);
				window.name =  i_Ressource.name;
				SetupWindow( window, (WindowID.ID)id, layer );

				if(m_LoadedCallbacks.ContainsKey(i_LoadID))
				{
					m_LoadedCallbacks[i_LoadID]();
					m_LoadedCallbacks.Remove(i_LoadID);
				}
			}
		}

		void SetupWindow(GameObject i_Obj, WindowID.ID i_ID, int i_Layer)
		{
			WindowInfo info = new WindowInfo();
			info.m_Window = i_Obj.GetComponent<Window>();
			info.m_Transform = i_Obj.GetComponent<RectTransform>();
			info.m_ID = i_ID;
			// A layer of -1 means the caller gave none, so the window's own GetLayer value is
			// used.
			info.m_Layer = i_Layer == -1 ? info.m_Window.GetLayer() : i_Layer;
			info.m_TimeCreated = Time.realtimeSinceStartup;

			// Walks the whole hierarchy breadth-first. maxZ starts at 0, so a window whose objects
			// all have zero or negative z gets size 0.
			float maxZ = 0;
			List<Transform> list = new List<Transform>();
			list.Add(i_Obj.transform);
			while(list.Count > 0)
			{
				if(list[0].localPosition.z > maxZ)
				{
					maxZ = list[0].localPosition.z;
				}
				
				for(int i = 0; i < list[0].childCount; ++i)
				{
					list.Add(list[0].GetChild(i));
				}
				list.RemoveAt(0);
			}
			info.m_Size = maxZ;

			m_WindowsList.Add(info);
			
			// Reset after parenting so the window sits on its anchors with no leftover offset or
			// scale.
			info.m_Transform.SetParent(m_WindowRoot);
			info.m_Transform.anchoredPosition = Vector2.zero;
			info.m_Transform.sizeDelta = Vector2.zero;
			info.m_Transform.localScale = Vector3.one;

			UpdateLayers();
		}

		void UpdateLayers()
		{
			// Sorts ascending by layer and then by creation time, so the last entry is the top
			// window.
			m_WindowsList.Sort(new Comparison<WindowInfo>(SortWindows));

			float totalWindowsSize = 0;
			for(int i = 0; i < m_WindowsList.Count; ++i)
			{
				m_WindowsList[i].m_Transform.SetSiblingIndex(i);
				totalWindowsSize += m_WindowsList[i].m_Size;
			}
			
			// Each window's z is the summed size of the windows after it. Sizes 10, 5 and 2 give z
			// values 7, 2 and 0, so the top window is at 0.
			for(int i = 0; i < m_WindowsList.Count; ++i)
			{
				totalWindowsSize = (totalWindowsSize - m_WindowsList[i].m_Size);
				m_WindowsList[i].m_Transform.localPosition = new Vector3(0, 0, totalWindowsSize);
			}
		}
		
		int SortWindows(WindowInfo i_A, WindowInfo i_B)
		{
			int dif = i_A.m_Layer - i_B.m_Layer;
			if(dif != 0)
			{
				return dif; //sort lists by window type
			}

			return i_A.m_TimeCreated.CompareTo(i_B.m_TimeCreated); // sort lists based on time it was created, (so the latest opened window is on top)
		}

		/// <summary>
		/// Sets the Unity object layer on every object under the transform; this is separate from
		/// the window sort layer.
		/// </summary>
		public void SetLayerRecursive( Transform i_GO, int i_Layer )
		{
			i_GO.gameObject.layer = i_Layer;
			foreach ( Transform v_Child in i_GO )
			{
				SetLayerRecursive( v_Child, i_Layer );
			}
		}
	}
}
