// Stand-in for Unity's ScriptableObject: data assets, created with CreateInstance (Awake and OnEnable sent).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> Live = new List<ScriptableObject>();

		public ScriptableObject()
		{
			Live.Add(this);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Host.OnAssetLoaded(instance);
			return instance;
		}

		internal static void ResetStatics()
		{
			Live.Clear();
		}
	}
}
