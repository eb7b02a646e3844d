// Stand-in for Unity's UnityEvent family: inspector (persistent) calls invoked by reflection, then runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class PersistentCall
	{
		public GameObject target;
		public string method;
		public string argument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> calls = new List<PersistentCall>();

		protected void InvokePersistent(object[] i_Args)
		{
			if (calls == null)
			{
				return;
			}
			for (int i = 0; i < calls.Count; i++)
			{
				PersistentCall l_Call = calls[i];
				if (l_Call == null || l_Call.target == null || string.IsNullOrEmpty(l_Call.method))
				{
					continue;
				}
				InvokeCall(l_Call, i_Args);
			}
		}

		/// <summary>
		/// This stub calls only the first receiver with a matching method name, trying the
		/// GameObject before its components in their order; in Unity, each persistent call names
		/// its own target object and is invoked on that object.
		/// </summary>
		private static void InvokeCall(PersistentCall i_Call, object[] i_Args)
		{
			List<object> l_Receivers = new List<object>();
			l_Receivers.Add(i_Call.target);
			l_Receivers.AddRange(i_Call.target.GetComponents<Component>());
			foreach (object l_Receiver in l_Receivers)
			{
				MethodInfo l_Method = FindMethod(l_Receiver.GetType(), i_Call, i_Args);
				if (l_Method == null)
				{
					continue;
				}
				ParameterInfo[] l_Params = l_Method.GetParameters();
				object[] l_Values = new object[l_Params.Length];
				if (l_Params.Length == 1)
				{
					l_Values[0] = i_Call.argument != null ? ConvertArgument(i_Call.argument, l_Params[0].ParameterType) : i_Args[0];
				}
				try
				{
					l_Method.Invoke(l_Receiver, l_Values);
				}
				catch (TargetInvocationException l_Exception)
				{
					Debug.LogError(l_Exception.InnerException.ToString());
				}
				return;
			}
			Debug.LogWarning("UnityEvent: no method '" + i_Call.method + "' on " + i_Call.target.name);
		}

		private static MethodInfo FindMethod(Type i_Type, PersistentCall i_Call, object[] i_Args)
		{
			BindingFlags l_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type l_Type = i_Type; l_Type != null; l_Type = l_Type.BaseType)
			{
				foreach (MethodInfo l_Method in l_Type.GetMethods(l_Flags | BindingFlags.DeclaredOnly))
				{
					if (l_Method.Name != i_Call.method || l_Method.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] l_Params = l_Method.GetParameters();
					if (i_Call.argument != null)
					{
						if (l_Params.Length == 1)
						{
							return l_Method;
						}
					}
					else if (l_Params.Length == 0)
					{
						return l_Method;
					}
					else if (l_Params.Length == 1 && i_Args.Length == 1 && (i_Args[0] == null || l_Params[0].ParameterType.IsInstanceOfType(i_Args[0])))
					{
						return l_Method;
					}
				}
			}
			return null;
		}

		private static object ConvertArgument(string i_Value, Type i_Type)
		{
			if (i_Type == typeof(string))
			{
				return i_Value;
			}
			if (i_Type.IsEnum)
			{
				return Enum.Parse(i_Type, i_Value);
			}
			if (i_Type == typeof(bool))
			{
				return bool.Parse(i_Value);
			}
			return Convert.ChangeType(i_Value, i_Type, CultureInfo.InvariantCulture);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized]
		private List<UnityAction> m_Listeners;

		private List<UnityAction> Listeners
		{
			get
			{
				if (m_Listeners == null)
				{
					m_Listeners = new List<UnityAction>();
				}
				return m_Listeners;
			}
		}

		public void AddListener(UnityAction call)
		{
			Listeners.Add(call);
		}

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction l_Listener in Listeners.ToArray())
			{
				l_Listener();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized]
		private List<UnityAction<T0>> m_Listeners;

		private List<UnityAction<T0>> Listeners
		{
			get
			{
				if (m_Listeners == null)
				{
					m_Listeners = new List<UnityAction<T0>>();
				}
				return m_Listeners;
			}
		}

		public void AddListener(UnityAction<T0> call)
		{
			Listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> l_Listener in Listeners.ToArray())
			{
				l_Listener(arg0);
			}
		}
	}
}
