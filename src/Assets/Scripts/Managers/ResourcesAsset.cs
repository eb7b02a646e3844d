using UnityEngine;

// A reference to an asset by its Resources path, set in the inspector (JSON: {"m_Path": "FX/Drop"}).
// Loads the asset, or instantiates the prefab and hands back the GameObject or one of its components.
[System.Serializable]
public class ResourcesAsset
{
	public string m_Path = string.Empty;

	public T Load<T>() where T : Object
	{
		// An empty path returns null without logging; a missing asset logs an error and returns
		// null.
		if (string.IsNullOrEmpty(m_Path))
		{
			return null;
		}
		T l_Asset = Resources.Load<T>(m_Path);
		if (l_Asset == null)
		{
			Debug.LogError("ResourcesAsset: no " + typeof(T).Name + " at Resources/" + m_Path);
		}
		return l_Asset;
	}

	public GameObject Instantiate()
	{
		GameObject l_Prefab = Load<GameObject>();
		return l_Prefab == null ? null : Object.Instantiate(l_Prefab);
	}

	public GameObject Instantiate(Vector3 i_Position, Quaternion i_Rotation)
	{
		GameObject l_Prefab = Load<GameObject>();
		return l_Prefab == null ? null : Object.Instantiate(l_Prefab, i_Position, i_Rotation);
	}

	public T Instantiate<T>() where T : Object
	{
		return Select<T>(Instantiate());
	}

	public T Instantiate<T>(Vector3 i_Position, Quaternion i_Rotation) where T : Object
	{
		return Select<T>(Instantiate(i_Position, i_Rotation));
	}

	private static T Select<T>(GameObject i_Object) where T : Object
	{
		if (i_Object == null)
		{
			return null;
		}
		if (typeof(T) == typeof(GameObject))
		{
			return i_Object as T;
		}
		// Looks on the root only. Without a T there, null is returned while the instance stays in
		// the scene.
		return i_Object.GetComponent<T>();
	}
}
