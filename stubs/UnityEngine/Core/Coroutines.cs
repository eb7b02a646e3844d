// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction and the waits a coroutine can yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Condition,
		}

		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Routine;
		internal readonly string MethodName;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal bool Done;
		internal WaitKind Kind;
		internal double ResumeTime;
		internal int YieldFrame;
		internal int YieldFixedStep;
		internal Func<bool> Condition;

		internal Coroutine(MonoBehaviour i_Owner, IEnumerator i_Routine, string i_MethodName)
		{
			Owner = i_Owner;
			Routine = i_Routine;
			MethodName = i_MethodName;
			Stack.Push(i_Routine);
		}

		internal void Stop()
		{
			Done = true;
			Stack.Clear();
			if (Owner != null)
			{
				Owner.Coroutines.Remove(this);
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		private bool m_IsDone;
		private Action<AsyncOperation> m_Completed;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public virtual float progress
		{
			// This gives only 0 or 1 here; Unity reports progress between them while the operation
			// runs.
			get { return m_IsDone ? 1f : 0f; }
		}

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone)
				{
					value(this);
				}
				else
				{
					m_Completed += value;
				}
			}
			remove { m_Completed -= value; }
		}

		internal void Complete()
		{
			if (m_IsDone)
			{
				return;
			}
			m_IsDone = true;
			Action<AsyncOperation> completed = m_Completed;
			m_Completed = null;
			if (completed != null)
			{
				try
				{
					completed(this);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
