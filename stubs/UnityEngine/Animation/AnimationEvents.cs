// Stand-in for Unity's animation event delivery: the function is sent to the animated GameObject's components, with the
// parameter its receiver takes (none, float, int, string, Object or the AnimationEvent itself); no receiver is no error.
using System;
using System.Reflection;

namespace UnityEngine
{
	internal static class AnimationEvents
	{
		internal static void Send(GameObject i_Target, string i_Function, string i_String, float i_Float, int i_Int, Object i_Object)
		{
			if (i_Target == null || string.IsNullOrEmpty(i_Function))
			{
				return;
			}
			Type parameterType = ReceiverParameter(i_Target, i_Function);
			object argument = null;
			if (parameterType == typeof(float))
			{
				argument = i_Float;
			}
			else if (parameterType == typeof(int))
			{
				argument = i_Int;
			}
			else if (parameterType == typeof(string))
			{
				argument = i_String ?? "";
			}
			else if (parameterType == typeof(AnimationEvent))
			{
				AnimationEvent animationEvent = new AnimationEvent();
				animationEvent.functionName = i_Function;
				animationEvent.stringParameter = i_String;
				animationEvent.floatParameter = i_Float;
				animationEvent.intParameter = i_Int;
				animationEvent.objectReferenceParameter = i_Object;
				argument = animationEvent;
			}
			else if (parameterType != null && typeof(Object).IsAssignableFrom(parameterType))
			{
				argument = i_Object;
			}
			// Unity logs an error when an animation event finds no receiver; this stub reports
			// nothing itself and sends the call on even when ReceiverParameter found no method, in
			// which case the argument stays null.
			Host.SendToObject(i_Target, i_Function, argument);
		}

		private static Type ReceiverParameter(GameObject i_Target, string i_Function)
		{
			foreach (Component component in i_Target.GetComponents<Component>())
			{
				for (Type type = component.GetType(); type != null && type != typeof(Object); type = type.BaseType)
				{
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (method.Name == i_Function && method.GetParameters().Length == 1)
						{
							return method.GetParameters()[0].ParameterType;
						}
					}
				}
			}
			return null;
		}
	}
}
