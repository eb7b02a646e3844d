/*
 * Keeps one T per closed type in a static field. Awake registers the first instance and destroys
 * the GameObject of any later one, and OnDestroy clears the field. Instance and Exists fall back
 * to a scene search, and Instance then creates a GameObject.
 */
using UnityEngine;

// The game's scene singleton: the first live instance wins; Instance finds it lazily or creates one.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>
	/// Static per T, so a subclass sets it before calling base.Awake.
	/// </summary>
	public static bool m_DontDestroyOnLoad = false;

	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();
				if (m_Instance == null)
				{
					m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return m_Instance;
		}
	}

	public static bool Exists()
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType<T>();
		}
		return m_Instance != null;
	}

	public static bool IsDestroyed()
	{
		return !Exists();
	}

	public virtual void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_Instance = this as T;
		if (m_DontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	public virtual void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}
