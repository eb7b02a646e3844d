// Stand-in for Unity's serializer: which fields are serialized, and their deep copy with Object references re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private const int k_MaxDepth = 10;
		private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		private static readonly Dictionary<Type, bool> s_PlainStructs = new Dictionary<Type, bool>();

		// Public instance fields and [SerializeField] ones, inherited too, except [NonSerialized], readonly and unserializable types.
		internal static FieldInfo[] Of(Type i_Type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(i_Type, out FieldInfo[] cached))
				{
					return cached;
				}
			}
			List<Type> chain = new List<Type>();
			for (Type type = i_Type; type != null && type != typeof(Object) && type != typeof(object) && type != typeof(ValueType); type = type.BaseType)
			{
				chain.Insert(0, type);
			}
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type type in chain)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
					{
						continue;
					}
					if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					if (IsSerializable(field.FieldType))
					{
						fields.Add(field);
					}
				}
			}
			FieldInfo[] result = fields.ToArray();
			lock (s_Fields)
			{
				s_Fields[i_Type] = result;
			}
			return result;
		}

		internal static bool IsSerializable(Type i_Type)
		{
			if (i_Type.IsPrimitive || i_Type.IsEnum || i_Type == typeof(string) || i_Type == typeof(decimal))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(i_Type))
			{
				return true;
			}
			// Jagged arrays and lists of lists pass here, because only the element type is
			// checked; Unity serializes neither.
			if (i_Type.IsArray)
			{
				return i_Type.GetArrayRank() == 1 && IsSerializable(i_Type.GetElementType());
			}
			if (i_Type.IsGenericType && i_Type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(i_Type.GetGenericArguments()[0]);
			}
			if (i_Type.IsPointer || i_Type.IsInterface || i_Type == typeof(object) || typeof(Delegate).IsAssignableFrom(i_Type))
			{
				return false;
			}
			if (i_Type.IsGenericType && i_Type.Namespace != null && i_Type.Namespace.StartsWith("System"))
			{
				return false;
			}
			// Any struct counts here, with or without [Serializable], while Unity serializes a
			// custom struct only when it is marked [Serializable].
			if (i_Type.IsValueType)
			{
				return true;
			}
			return i_Type.IsSerializable || i_Type.Assembly == typeof(Object).Assembly;
		}

		// Copies the serialized fields of i_Source onto i_Target; i_Remap re-points Object references.
		internal static void Copy(object i_Source, object i_Target, Func<Object, Object> i_Remap)
		{
			foreach (FieldInfo field in Of(i_Source.GetType()))
			{
				field.SetValue(i_Target, CopyValue(field.GetValue(i_Source), field.FieldType, i_Remap, 0));
			}
		}

		internal static object CopyValue(object i_Value, Type i_Type, Func<Object, Object> i_Remap, int i_Depth)
		{
			if (i_Value == null)
			{
				return null;
			}
			if (i_Value is Object reference)
			{
				return i_Remap(reference);
			}
			Type type = i_Value.GetType();
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
			{
				return i_Value;
			}
			if (i_Depth > k_MaxDepth)
			{
				return i_Type.IsValueType ? i_Value : null;
			}
			if (i_Value is Array array)
			{
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), element, i_Remap, i_Depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				IList source = (IList)i_Value;
				IList copy = (IList)Activator.CreateInstance(type, source.Count);
				foreach (object item in source)
				{
					copy.Add(CopyValue(item, element, i_Remap, i_Depth + 1));
				}
				return copy;
			}
			if (type.IsValueType)
			{
				if (IsPlainStruct(type))
				{
					return i_Value;
				}
				object boxed = i_Value;
				foreach (FieldInfo field in Of(type))
				{
					field.SetValue(boxed, CopyValue(field.GetValue(i_Value), field.FieldType, i_Remap, i_Depth + 1));
				}
				return boxed;
			}
			object instance = NewInstance(type);
			foreach (FieldInfo field in Of(type))
			{
				field.SetValue(instance, CopyValue(field.GetValue(i_Value), field.FieldType, i_Remap, i_Depth + 1));
			}
			return instance;
		}

		// A new instance with its field initialisers run when it has a parameterless constructor.
		internal static object NewInstance(Type i_Type)
		{
			if (i_Type.IsValueType || i_Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(i_Type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(i_Type);
		}

		private static bool IsPlainStruct(Type i_Type)
		{
			lock (s_PlainStructs)
			{
				if (s_PlainStructs.TryGetValue(i_Type, out bool plain))
				{
					return plain;
				}
				s_PlainStructs[i_Type] = true;
			}
			bool result = true;
			foreach (FieldInfo field in i_Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type type = field.FieldType;
				if (!(type.IsPrimitive || type.IsEnum || (type.IsValueType && type != i_Type && IsPlainStruct(type))))
				{
					result = false;
					break;
				}
			}
			lock (s_PlainStructs)
			{
				s_PlainStructs[i_Type] = result;
			}
			return result;
		}
	}
}
