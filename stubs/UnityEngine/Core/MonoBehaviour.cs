// Stand-in for Unity's MonoBehaviour: coroutines and Invoke, scheduled by Host's player loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal readonly List<Host.Invocation> Invocations = new List<Host.Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = Host.CallMethod(this, methodName, value, out bool found);
			if (!found)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Host.StartCoroutine(this, result as IEnumerator, methodName);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in Coroutines.ToArray())
			{
				coroutine.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			Host.AddInvoke(this, methodName, time, -1f);
		}

		public void CancelInvoke()
		{
			Invocations.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			Invocations.RemoveAll(i => i.Method == methodName);
		}
	}
}
