using System;
using System.Collections;
using UnityEngine;

// Loads assets from Resources/<folder>/<name> and hands them to a callback with the caller's load id.
// A synchronous load calls back before GetResource returns; an asynchronous one once Resources.LoadAsync is done.
public class ResourcesManager : Singleton<ResourcesManager>
{
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
	}

	public void GetResource(string i_Folder, string i_Name, Type i_Type, Action<string, UnityEngine.Object> i_Callback, string i_LoadID, bool i_Async)
	{
		string l_Path = string.IsNullOrEmpty(i_Folder) ? i_Name : i_Folder + "/" + i_Name;
		if (i_Async)
		{
			StartCoroutine(LoadAsync(l_Path, i_Type, i_Callback, i_LoadID));
			return;
		}
		UnityEngine.Object l_Resource = Resources.Load(l_Path, i_Type);
		if (l_Resource == null)
		{
			Debug.LogError("ResourcesManager: no " + i_Type.Name + " at Resources/" + l_Path);
		}
		i_Callback(i_LoadID, l_Resource);
	}

	IEnumerator LoadAsync(string i_Path, Type i_Type, Action<string, UnityEngine.Object> i_Callback, string i_LoadID)
	{
		ResourceRequest l_Request = Resources.LoadAsync(i_Path, i_Type);
		yield return l_Request;
		if (l_Request.asset == null)
		{
			Debug.LogError("ResourcesManager: no " + i_Type.Name + " at Resources/" + i_Path);
		}
		i_Callback(i_LoadID, l_Request.asset);
	}
}
