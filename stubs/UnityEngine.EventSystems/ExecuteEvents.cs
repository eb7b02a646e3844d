// Stand-in for Unity's ExecuteEvents: calls an event on the handler components of an object, or of the first one up its hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Only pointer and drag functions exist here. Unity's ExecuteEvents also defines scroll,
		/// drop, select, move, submit and cancel functions, among others.
		/// </summary>
		private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
		private static readonly EventFunction<IPointerUpHandler> s_PointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
		private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
		private static readonly EventFunction<IPointerEnterHandler> s_PointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
		private static readonly EventFunction<IPointerExitHandler> s_PointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
		private static readonly EventFunction<IInitializePotentialDragHandler> s_InitializePotentialDrag = (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
		private static readonly EventFunction<IBeginDragHandler> s_BeginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
		private static readonly EventFunction<IDragHandler> s_DragHandler = (h, d) => h.OnDrag((PointerEventData)d);
		private static readonly EventFunction<IEndDragHandler> s_EndDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDownHandler; } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_PointerUpHandler; } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClickHandler; } }
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_PointerEnterHandler; } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_PointerExitHandler; } }
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return s_InitializePotentialDrag; } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_BeginDragHandler; } }
		public static EventFunction<IDragHandler> dragHandler { get { return s_DragHandler; } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return s_EndDragHandler; } }

		private static List<T> GetHandlers<T>(GameObject i_Target) where T : IEventSystemHandler
		{
			List<T> l_Handlers = new List<T>();
			if (i_Target == null || !i_Target.activeInHierarchy)
			{
				return l_Handlers;
			}
			foreach (Component l_Component in i_Target.GetComponents<Component>())
			{
				if (!(l_Component is T))
				{
					continue;
				}
				Behaviour l_Behaviour = l_Component as Behaviour;
				if (l_Behaviour != null && !l_Behaviour.isActiveAndEnabled)
				{
					continue;
				}
				l_Handlers.Add((T)(object)l_Component);
			}
			return l_Handlers;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> l_Handlers = GetHandlers<T>(target);
			foreach (T l_Handler in l_Handlers)
			{
				try
				{
					functor(l_Handler, eventData);
				}
				catch (Exception l_Exception)
				{
					// A handler that throws is logged here as an error message holding the
					// exception's text, where Unity logs it with Debug.LogException. In both, the
					// remaining handlers still run.
					Debug.LogError(l_Exception.ToString());
				}
			}
			return l_Handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			for (Transform l_Transform = root.transform; l_Transform != null; l_Transform = l_Transform.parent)
			{
				if (Execute(l_Transform.gameObject, eventData, callbackFunction))
				{
					return l_Transform.gameObject;
				}
			}
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetHandlers<T>(go).Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			for (Transform l_Transform = root.transform; l_Transform != null; l_Transform = l_Transform.parent)
			{
				if (CanHandleEvent<T>(l_Transform.gameObject))
				{
					return l_Transform.gameObject;
				}
			}
			return null;
		}
	}
}
