// Stand-in for Unity's player loop and native side: the object registry, messages by reflection, frames, destroys, scenes.
// Entry points for the host and tests: RunFrame, Reset, RegisterScene, DataFolder, ResourcesFolder, SendMessage, Quit, Pause, Focus.
// For the asset part (B): while AssetDepth > 0 new GameObjects are assets (not in the scene, never sent messages; MakeAsset
// does the same after the fact); while Silent > 0 AddComponent/SetActive send no messages; after building a clone call
// OnInstantiated(root) (Awake/OnEnable as Unity does); after filling a loaded ScriptableObject call OnAssetLoaded(it);
// CompleteNextFrame(op) completes an AsyncOperation at the start of the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour Owner;
			internal string Method;
			internal double Time;
			internal float Repeat;
		}

		private sealed class Messages
		{
			internal MethodInfo Awake;
			internal MethodInfo OnEnable;
			internal MethodInfo Start;
			internal MethodInfo FixedUpdate;
			internal MethodInfo Update;
			internal MethodInfo LateUpdate;
			internal MethodInfo OnDisable;
			internal MethodInfo OnDestroy;
		}

		private sealed class PendingDestroy
		{
			internal Object Target;
			internal double Time;
		}

		private static readonly List<GameObject> s_Objects = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<Invocation> s_Invocations = new List<Invocation>();
		private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		private static readonly List<AsyncOperation> s_PendingOperations = new List<AsyncOperation>();
		private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
		private static readonly Dictionary<string, MethodInfo[]> s_Methods = new Dictionary<string, MethodInfo[]>();
		private static int s_FixedStep;
		private static bool s_InFrame;
		private static bool s_Compact;
		private static List<MethodInfo> s_ResetMethods;

		internal static int AssetDepth;
		internal static int Silent;

		public static string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".horsegame");
		public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Set by Application.Quit: the host stops its frames and calls Quit().
		public static bool QuitRequested { get; set; }

		internal static bool InFrame
		{
			get { return s_InFrame; }
		}

		// ---------------------------------------------------------------- host entry points

		public static void RunFrame(float i_DeltaTime)
		{
			s_InFrame = true;
			try
			{
				Time.BeginFrame(i_DeltaTime);
				CompletePendingOperations();
				RunStarts();
				while (Time.NextFixedStep())
				{
					RunStarts();
					Broadcast(m => m.FixedUpdate);
					try
					{
						Physics.Simulate(Time.fixedDeltaTime);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					s_FixedStep++;
					ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
				}
				Time.EndFixedSteps();
				RunStarts();
				Broadcast(m => m.Update);
				RunInvokes();
				ResumeCoroutines(Coroutine.WaitKind.NextFrame);
				Broadcast(m => m.LateUpdate);
				ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
				RunDestroys(false);
				SceneManager.RunPendingLoads();
				Compact();
				Input.EndFrame();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		public static void RegisterScene(string i_Name, Action i_Builder)
		{
			SceneManager.Register(i_Name, i_Builder);
		}

		public static void SendMessage(GameObject i_Target, string i_Method, object i_Arg)
		{
			if (i_Target != null)
			{
				SendToObject(i_Target, i_Method, i_Arg);
			}
		}

		// OnApplicationQuit to every active component, then every object is destroyed (OnDisable, OnDestroy) as Unity does.
		public static void Quit()
		{
			BroadcastToAll("OnApplicationQuit", null);
			foreach (GameObject root in RootObjects())
			{
				DestroyNow(root);
			}
			Compact();
		}

		public static void Pause(bool i_Paused)
		{
			BroadcastToAll("OnApplicationPause", i_Paused);
		}

		public static void Reset()
		{
			// Objects made by OnDestroy while everything goes (a singleton asked for again) go too.
			for (int pass = 0; pass < 3; ++pass)
			{
				foreach (GameObject root in RootObjects())
				{
					DestroyNow(root);
				}
			}
			foreach (Coroutine coroutine in s_Coroutines)
			{
				coroutine.Done = true;
			}
			s_Objects.Clear();
			s_Components.Clear();
			s_Coroutines.Clear();
			s_Invocations.Clear();
			s_Destroys.Clear();
			s_PendingOperations.Clear();
			s_FixedStep = 0;
			AssetDepth = 0;
			Silent = 0;
			QuitRequested = false;
			foreach (MethodInfo reset in ResetMethods())
			{
				try
				{
					reset.Invoke(null, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}

		// Every stand-in class keeping statics declares `internal static void ResetStatics()`; Reset calls them all.
		private static List<MethodInfo> ResetMethods()
		{
			if (s_ResetMethods == null)
			{
				s_ResetMethods = new List<MethodInfo>();
				foreach (Type type in typeof(Host).Assembly.GetTypes())
				{
					MethodInfo method = type.GetMethod("ResetStatics", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (method != null && !type.IsGenericTypeDefinition)
					{
						s_ResetMethods.Add(method);
					}
				}
			}
			return s_ResetMethods;
		}

		// ---------------------------------------------------------------- for the asset part

		internal static void OnInstantiated(GameObject i_Root)
		{
			Sync(i_Root);
		}

		internal static void OnAssetLoaded(ScriptableObject i_Asset)
		{
			CallMethod(i_Asset, "Awake", null, out _);
			CallMethod(i_Asset, "OnEnable", null, out _);
		}

		internal static void CompleteNextFrame(AsyncOperation i_Operation)
		{
			s_PendingOperations.Add(i_Operation);
		}

		// ---------------------------------------------------------------- registry

		internal static void Register(GameObject i_Object)
		{
			if (!i_Object.IsAsset)
			{
				i_Object.SceneOf = SceneManager.GetActiveScene();
				s_Objects.Add(i_Object);
			}
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.IsDestroyed && !go.IsAsset)
				{
					yield return go;
				}
			}
		}

		internal static List<GameObject> RootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in LiveObjects())
			{
				if (go.transform.parent == null)
				{
					roots.Add(go);
				}
			}
			return roots;
		}

		internal static List<Object> FindObjects(Type i_Type, bool i_FirstOnly, bool i_IncludeInactive)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in LiveObjects())
			{
				if (!i_IncludeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (i_Type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				foreach (Component component in go.Components)
				{
					if (!component.IsDestroyed && i_Type.IsInstanceOfType(component))
					{
						result.Add(component);
					}
				}
				if (i_FirstOnly && result.Count > 0)
				{
					break;
				}
			}
			if (result.Count == 0 && typeof(ScriptableObject).IsAssignableFrom(i_Type))
			{
				foreach (ScriptableObject asset in ScriptableObject.Live)
				{
					if (!asset.IsDestroyed && i_Type.IsInstanceOfType(asset))
					{
						result.Add(asset);
					}
				}
			}
			return result;
		}

		// ---------------------------------------------------------------- messages

		private static Messages MessagesOf(Type i_Type)
		{
			if (!s_Messages.TryGetValue(i_Type, out Messages messages))
			{
				messages = new Messages();
				messages.Awake = FindMethod(i_Type, "Awake", 0);
				messages.OnEnable = FindMethod(i_Type, "OnEnable", 0);
				messages.Start = FindMethod(i_Type, "Start", 0);
				messages.FixedUpdate = FindMethod(i_Type, "FixedUpdate", 0);
				messages.Update = FindMethod(i_Type, "Update", 0);
				messages.LateUpdate = FindMethod(i_Type, "LateUpdate", 0);
				messages.OnDisable = FindMethod(i_Type, "OnDisable", 0);
				messages.OnDestroy = FindMethod(i_Type, "OnDestroy", 0);
				s_Messages[i_Type] = messages;
			}
			return messages;
		}

		private static MethodInfo FindMethod(Type i_Type, string i_Name, int i_ParameterCount)
		{
			foreach (MethodInfo method in MethodsNamed(i_Type, i_Name))
			{
				if (method.GetParameters().Length == i_ParameterCount)
				{
					return method;
				}
			}
			return null;
		}

		private static MethodInfo[] MethodsNamed(Type i_Type, string i_Name)
		{
			string key = i_Type.AssemblyQualifiedName + "::" + i_Name;
			if (!s_Methods.TryGetValue(key, out MethodInfo[] methods))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type type = i_Type; type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
				{
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (method.Name == i_Name && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
						{
							if (!found.Exists(m => m.GetBaseDefinition() == method.GetBaseDefinition()))
							{
								found.Add(method);
							}
						}
					}
				}
				methods = found.ToArray();
				s_Methods[key] = methods;
			}
			return methods;
		}

		private static object Invoke(Object i_Target, MethodInfo i_Method, object[] i_Args)
		{
			try
			{
				return i_Method.Invoke(i_Target, i_Args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e) when (e is ArgumentException || e is TargetParameterCountException)
			{
				Debug.LogException(e);
			}
			return null;
		}

		private static void Call(Component i_Component, MethodInfo i_Method)
		{
			object result = Invoke(i_Component, i_Method, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && i_Component is MonoBehaviour behaviour && !behaviour.IsDestroyed)
			{
				StartCoroutine(behaviour, routine, null);
			}
		}

		// Calls the method of that name (one taking the argument, or none), as SendMessage does; returns what it returned.
		internal static object CallMethod(Object i_Target, string i_Method, object i_Arg, out bool o_Found)
		{
			MethodInfo[] methods = MethodsNamed(i_Target.GetType(), i_Method);
			MethodInfo chosen = null;
			foreach (MethodInfo method in methods)
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && (i_Arg == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(i_Arg)))
				{
					chosen = method;
					break;
				}
			}
			if (chosen == null)
			{
				foreach (MethodInfo method in methods)
				{
					if (method.GetParameters().Length == 0)
					{
						chosen = method;
						break;
					}
				}
			}
			o_Found = chosen != null;
			if (chosen == null)
			{
				return null;
			}
			object[] args = chosen.GetParameters().Length == 1 ? new object[] { i_Arg } : null;
			return Invoke(i_Target, chosen, args);
		}

		internal static bool SendToObject(GameObject i_Target, string i_Method, object i_Arg)
		{
			bool received = false;
			foreach (Component component in i_Target.Components.ToArray())
			{
				if (component.IsDestroyed)
				{
					continue;
				}
				object result = CallMethod(component, i_Method, i_Arg, out bool found);
				received |= found;
				if (result is IEnumerator routine && component is MonoBehaviour behaviour && !behaviour.IsDestroyed)
				{
					StartCoroutine(behaviour, routine, null);
				}
			}
			return received;
		}

		private static void BroadcastToAll(string i_Method, object i_Arg)
		{
			foreach (Component component in s_Components.ToArray())
			{
				if (!component.IsDestroyed && component.EnableSent)
				{
					CallMethod(component, i_Method, i_Arg, out _);
				}
			}
		}

		private static void Broadcast(Func<Messages, MethodInfo> i_Message)
		{
			int count = s_Components.Count;
			for (int i = 0; i < count; i++)
			{
				Component component = s_Components[i];
				if (component.IsDestroyed || !component.Started || !component.EnableSent)
				{
					continue;
				}
				MethodInfo method = i_Message(MessagesOf(component.GetType()));
				if (method != null)
				{
					Invoke(component, method, null);
				}
			}
		}

		private static void RunStarts()
		{
			for (int i = 0; i < s_Components.Count; i++)
			{
				Component component = s_Components[i];
				if (component.IsDestroyed || component.Started || !component.Awoken || !component.EnableSent)
				{
					continue;
				}
				component.Started = true;
				MethodInfo start = MessagesOf(component.GetType()).Start;
				if (start != null)
				{
					Call(component, start);
				}
			}
		}

		// ---------------------------------------------------------------- activation

		internal static void Sync(GameObject i_Object)
		{
			if (Silent > 0 || i_Object.IsAsset || i_Object.IsDestroyed)
			{
				return;
			}
			foreach (Component component in i_Object.Components.ToArray())
			{
				SyncComponent(component);
			}
			foreach (Transform child in i_Object.transform.Children.ToArray())
			{
				Sync(child.gameObject);
			}
		}

		private static void SyncComponent(Component i_Component)
		{
			if (i_Component.IsDestroyed || i_Component.Awakening)
			{
				return;
			}
			bool active = i_Component.gameObject.activeInHierarchy;
			if (!i_Component.Registered)
			{
				i_Component.Registered = true;
				s_Components.Add(i_Component);
			}
			Messages messages = MessagesOf(i_Component.GetType());
			if (active)
			{
				if (!i_Component.Awoken)
				{
					i_Component.Awakening = true;
					if (messages.Awake != null)
					{
						Invoke(i_Component, messages.Awake, null);
					}
					i_Component.Awakening = false;
					i_Component.Awoken = true;
					if (i_Component.IsDestroyed || !i_Component.gameObject.activeInHierarchy)
					{
						return;
					}
				}
				if (i_Component.IsEnabledForMessages && !i_Component.EnableSent)
				{
					i_Component.EnableSent = true;
					if (messages.OnEnable != null)
					{
						Invoke(i_Component, messages.OnEnable, null);
					}
				}
				else if (!i_Component.IsEnabledForMessages && i_Component.EnableSent)
				{
					i_Component.EnableSent = false;
					if (messages.OnDisable != null)
					{
						Invoke(i_Component, messages.OnDisable, null);
					}
				}
			}
			else
			{
				if (i_Component.EnableSent)
				{
					i_Component.EnableSent = false;
					if (messages.OnDisable != null)
					{
						Invoke(i_Component, messages.OnDisable, null);
					}
				}
				if (i_Component is MonoBehaviour behaviour && behaviour.Coroutines.Count > 0)
				{
					behaviour.StopAllCoroutines();
				}
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void QueueDestroy(Object i_Target, float i_Delay)
		{
			if (i_Target.IsDestroyRequested && i_Delay <= 0f)
			{
				return;
			}
			i_Target.IsDestroyRequested = true;
			s_Destroys.Add(new PendingDestroy { Target = i_Target, Time = Time.timeAsDouble + Math.Max(0f, i_Delay) });
		}

		private static void RunDestroys(bool i_All)
		{
			List<PendingDestroy> due = s_Destroys.FindAll(d => i_All || d.Time <= Time.timeAsDouble + 0.00001);
			s_Destroys.RemoveAll(d => due.Contains(d));
			foreach (PendingDestroy destroy in due)
			{
				if (!destroy.Target.IsDestroyed)
				{
					DestroyNow(destroy.Target);
				}
			}
		}

		internal static void DestroyNow(Object i_Target)
		{
			if (i_Target.IsDestroyed)
			{
				return;
			}
			GameObject go = i_Target as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject member in tree)
				{
					foreach (Component component in member.Components.ToArray())
					{
						SendDisable(component);
					}
				}
				foreach (GameObject member in tree)
				{
					foreach (Component component in member.Components.ToArray())
					{
						SendDestroy(component);
					}
				}
				Transform parent = go.transform.parent;
				if (parent != null)
				{
					parent.Children.Remove(go.transform);
				}
				foreach (GameObject member in tree)
				{
					foreach (Component component in member.Components)
					{
						component.IsDestroyed = true;
					}
					member.IsDestroyed = true;
				}
				s_Compact = true;
				return;
			}
			Component target = i_Target as Component;
			if (target != null)
			{
				SendDisable(target);
				SendDestroy(target);
				if (target.gameObject != null)
				{
					target.gameObject.Components.Remove(target);
				}
				target.IsDestroyed = true;
				s_Compact = true;
				return;
			}
			ScriptableObject asset = i_Target as ScriptableObject;
			if (asset != null)
			{
				CallMethod(asset, "OnDisable", null, out _);
				CallMethod(asset, "OnDestroy", null, out _);
			}
			i_Target.IsDestroyed = true;
		}

		private static void CollectTree(GameObject i_Root, List<GameObject> o_Tree)
		{
			o_Tree.Add(i_Root);
			foreach (Transform child in i_Root.transform.Children)
			{
				CollectTree(child.gameObject, o_Tree);
			}
		}

		private static void SendDisable(Component i_Component)
		{
			if (i_Component is MonoBehaviour behaviour)
			{
				behaviour.StopAllCoroutines();
				behaviour.CancelInvoke();
			}
			if (i_Component.EnableSent)
			{
				i_Component.EnableSent = false;
				MethodInfo method = MessagesOf(i_Component.GetType()).OnDisable;
				if (method != null)
				{
					Invoke(i_Component, method, null);
				}
			}
		}

		private static void SendDestroy(Component i_Component)
		{
			if (i_Component.Awoken && !i_Component.IsDestroyed)
			{
				MethodInfo method = MessagesOf(i_Component.GetType()).OnDestroy;
				if (method != null)
				{
					Invoke(i_Component, method, null);
				}
			}
			if (i_Component is MonoBehaviour behaviour)
			{
				behaviour.StopAllCoroutines();
				behaviour.CancelInvoke();
			}
		}

		private static void Compact()
		{
			if (!s_Compact)
			{
				return;
			}
			s_Compact = false;
			s_Objects.RemoveAll(o => o.IsDestroyed);
			s_Components.RemoveAll(c => c.IsDestroyed);
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour i_Owner, IEnumerator i_Routine, string i_MethodName)
		{
			if (i_Routine == null)
			{
				return null;
			}
			if (i_Owner.IsDestroyed || !i_Owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + i_Owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(i_Owner, i_Routine, i_MethodName);
			i_Owner.Coroutines.Add(coroutine);
			s_Coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		private static void Step(Coroutine i_Coroutine)
		{
			while (!i_Coroutine.Done)
			{
				if (i_Coroutine.Stack.Count == 0)
				{
					i_Coroutine.Stop();
					return;
				}
				IEnumerator top = i_Coroutine.Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					i_Coroutine.Stop();
					return;
				}
				if (i_Coroutine.Done)
				{
					return;
				}
				if (!more)
				{
					i_Coroutine.Stack.Pop();
					continue;
				}
				object current = top.Current;
				// Between frames (the host's input) counts as the coming frame: a yield goes on the frame after it.
				i_Coroutine.YieldFrame = s_InFrame ? Time.frameCount : Time.frameCount + 1;
				i_Coroutine.YieldFixedStep = s_FixedStep;
				i_Coroutine.Condition = null;
				if (current == null)
				{
					i_Coroutine.Kind = Coroutine.WaitKind.NextFrame;
					return;
				}
				if (current is WaitForSeconds seconds)
				{
					i_Coroutine.Kind = Coroutine.WaitKind.Seconds;
					i_Coroutine.ResumeTime = Time.timeAsDouble + seconds.Seconds;
					return;
				}
				if (current is WaitForEndOfFrame)
				{
					i_Coroutine.Kind = Coroutine.WaitKind.EndOfFrame;
					return;
				}
				if (current is WaitForFixedUpdate)
				{
					i_Coroutine.Kind = Coroutine.WaitKind.FixedUpdate;
					return;
				}
				if (current is Coroutine awaited)
				{
					if (awaited.Done)
					{
						continue;
					}
					i_Coroutine.Kind = Coroutine.WaitKind.Condition;
					i_Coroutine.Condition = () => awaited.Done;
					return;
				}
				if (current is AsyncOperation operation)
				{
					if (operation.isDone)
					{
						continue;
					}
					i_Coroutine.Kind = Coroutine.WaitKind.Condition;
					i_Coroutine.Condition = () => operation.isDone;
					return;
				}
				if (current is IEnumerator nested)
				{
					i_Coroutine.Stack.Push(nested);
					continue;
				}
				i_Coroutine.Kind = Coroutine.WaitKind.NextFrame;
				return;
			}
		}

		private static void ResumeCoroutines(Coroutine.WaitKind i_Phase)
		{
			Coroutine[] coroutines = s_Coroutines.ToArray();
			foreach (Coroutine coroutine in coroutines)
			{
				if (coroutine.Done)
				{
					continue;
				}
				if (coroutine.Owner.IsDestroyed)
				{
					coroutine.Stop();
					continue;
				}
				bool resume;
				switch (coroutine.Kind)
				{
					case Coroutine.WaitKind.EndOfFrame:
						resume = i_Phase == Coroutine.WaitKind.EndOfFrame;
						break;
					case Coroutine.WaitKind.FixedUpdate:
						resume = i_Phase == Coroutine.WaitKind.FixedUpdate && coroutine.YieldFixedStep < s_FixedStep;
						break;
					case Coroutine.WaitKind.Seconds:
						resume = i_Phase == Coroutine.WaitKind.NextFrame && coroutine.YieldFrame < Time.frameCount
							&& Time.timeAsDouble + 0.00001 >= coroutine.ResumeTime;
						break;
					case Coroutine.WaitKind.Condition:
						resume = i_Phase == Coroutine.WaitKind.NextFrame && coroutine.YieldFrame < Time.frameCount && ConditionMet(coroutine);
						break;
					default:
						resume = i_Phase == Coroutine.WaitKind.NextFrame && coroutine.YieldFrame < Time.frameCount;
						break;
				}
				if (resume)
				{
					Step(coroutine);
				}
			}
			s_Coroutines.RemoveAll(c => c.Done);
		}

		private static bool ConditionMet(Coroutine i_Coroutine)
		{
			try
			{
				return i_Coroutine.Condition();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				i_Coroutine.Stop();
				return false;
			}
		}

		// ---------------------------------------------------------------- invoke

		internal static void AddInvoke(MonoBehaviour i_Owner, string i_Method, float i_Delay, float i_Repeat)
		{
			Invocation invocation = new Invocation { Owner = i_Owner, Method = i_Method, Time = Time.timeAsDouble + Math.Max(0f, i_Delay), Repeat = i_Repeat };
			i_Owner.Invocations.Add(invocation);
			s_Invocations.Add(invocation);
		}

		private static void RunInvokes()
		{
			foreach (Invocation invocation in s_Invocations.ToArray())
			{
				MonoBehaviour owner = invocation.Owner;
				if (owner.IsDestroyed || !owner.Invocations.Contains(invocation))
				{
					s_Invocations.Remove(invocation);
					continue;
				}
				if (Time.timeAsDouble + 0.00001 < invocation.Time)
				{
					continue;
				}
				if (invocation.Repeat > 0f)
				{
					invocation.Time += invocation.Repeat;
				}
				else
				{
					owner.Invocations.Remove(invocation);
					s_Invocations.Remove(invocation);
				}
				if (owner.gameObject.activeInHierarchy || invocation.Repeat <= 0f)
				{
					CallMethod(owner, invocation.Method, null, out bool found);
					if (!found)
					{
						Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + invocation.Method + " couldn't be called.");
					}
				}
			}
		}

		private static void CompletePendingOperations()
		{
			AsyncOperation[] pending = s_PendingOperations.ToArray();
			s_PendingOperations.Clear();
			foreach (AsyncOperation operation in pending)
			{
				operation.Complete();
			}
		}
	}
}
