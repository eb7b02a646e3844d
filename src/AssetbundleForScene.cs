/*
 * Gathers a scene's asset bundle names from a serialized fixed list and from stored method
 * references, which are resolved by reflection and invoked on an Instance object obtained from
 * each type's base class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class AssetbundleForScene : ScriptableObject
{
	[AssetbundleSelector()]
	public List<string> m_AssetbundleNames = new List<string>();

	public List<DynamicCall> m_DynamicCalls = new List<DynamicCall>();

	[Serializable]
	public class DynamicCall
	{
		public string m_TypeName;

		public string m_Method;

		public DynamicCall(Type type, MethodInfo method)
		{
			m_TypeName = type.AssemblyQualifiedName;
			m_Method = method.Name;
		}

		public List<string> GetAssetbundleNames()
		{
			Type type = Type.GetType(m_TypeName);
			MethodInfo method = type.GetMethod(m_Method);
			// The null target means this reads a static Instance property declared on the base
			// type.
			object target = type.BaseType.GetMethod("get_Instance").Invoke(null, null);
			return (List<string>)method.Invoke(target, null);
		}
	}

	public List<string> GetAllAssetbundleNames()
	{
		List<string> list = new List<string>();
		foreach (DynamicCall dynamicCall in m_DynamicCalls)
		{
			list.AddRange(dynamicCall.GetAssetbundleNames());
		}
		// Names from dynamic calls come first and the fixed names follow, with duplicates kept.
		list.AddRange(m_AssetbundleNames);
		return list;
	}
}
