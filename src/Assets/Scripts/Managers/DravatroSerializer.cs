/*
 * Writes values to a BinaryWriter and reads them back with no field names or type markers apart
 * from the optional tag, so a reader must ask for the same types in the same order as the writer
 * used. The single-type class fixes T and hands off to the shared WriteValue and ReadValue, which
 * branch on the declared type. The dictionary class builds on the single-type class for each key
 * and value. A null string, array, class serializable or dictionary is stored as a false flag or a
 * count of -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DravatroSerialization
{
	// Binary writer and reader of one value: primitives, strings, Color, IDravatroSerializable, and arrays of those.
	// i_Tagged writes the type name before the value and checks it on reading.
	public static class DravatroSerializer<T>
	{
		public static void Write(BinaryWriter i_Output, T i_Value, bool i_Tagged)
		{
			if (i_Tagged)
			{
				// The tag is the full type name as a length-prefixed string, so a renamed or moved
				// type no longer matches on reading.
				i_Output.Write(typeof(T).FullName);
			}
			DravatroSerializer.WriteValue(i_Output, typeof(T), i_Value);
		}

		public static void Read(BinaryReader i_Input, ref T io_Value, bool i_Tagged)
		{
			if (i_Tagged)
			{
				string l_Tag = i_Input.ReadString();
				if (l_Tag != typeof(T).FullName)
				{
					// The check runs before any of the value is consumed, so the stream is left
					// just after the tag.
					throw new InvalidDataException("Save data holds a " + l_Tag + " where a " + typeof(T).FullName + " was expected");
				}
			}
			// The current value is passed on, so an IDravatroSerializable already held by the
			// caller is filled in place rather than replaced.
			io_Value = (T)DravatroSerializer.ReadValue(i_Input, typeof(T), io_Value);
		}
	}

	// Dictionaries: the count, then each key and value as DravatroSerializer<T> writes them.
	public static class DravatroSerializer<TDict, TKey, TValue> where TDict : IDictionary<TKey, TValue>, new()
	{
		public static void Write(BinaryWriter i_Output, TDict i_Dictionary)
		{
			if (i_Dictionary == null)
			{
				// A count of -1 marks a null dictionary; Read turns it back into default(TDict),
				// i.e. null for a class.
				i_Output.Write(-1);
				return;
			}
			i_Output.Write(i_Dictionary.Count);
			foreach (KeyValuePair<TKey, TValue> l_Pair in i_Dictionary)
			{
				DravatroSerializer<TKey>.Write(i_Output, l_Pair.Key, false);
				DravatroSerializer<TValue>.Write(i_Output, l_Pair.Value, false);
			}
		}

		public static void Read(BinaryReader i_Input, ref TDict io_Dictionary)
		{
			int l_Count = i_Input.ReadInt32();
			if (l_Count < 0)
			{
				io_Dictionary = default(TDict);
				return;
			}
			if (io_Dictionary == null)
			{
				io_Dictionary = new TDict();
			}
			// Entries already in the caller's dictionary are dropped. If a key repeats in the
			// stream, the later value wins through the indexer.
			io_Dictionary.Clear();
			for (int i = 0; i < l_Count; i++)
			{
				TKey l_Key = default(TKey);
				TValue l_Value = default(TValue);
				DravatroSerializer<TKey>.Read(i_Input, ref l_Key, false);
				DravatroSerializer<TValue>.Read(i_Input, ref l_Value, false);
				io_Dictionary[l_Key] = l_Value;
			}
		}
	}

	// The value formats shared by the generic serializers.
	internal static class DravatroSerializer
	{
		public static void WriteValue(BinaryWriter i_Output, Type i_Type, object i_Value)
		{
			if (i_Type == typeof(int))
			{
				i_Output.Write((int)i_Value);
			}
			else if (i_Type == typeof(bool))
			{
				i_Output.Write((bool)i_Value);
			}
			else if (i_Type == typeof(float))
			{
				i_Output.Write((float)i_Value);
			}
			else if (i_Type == typeof(string))
			{
				// A bool flag comes first: null writes only false, while an empty string writes
				// true followed by a zero length.
				i_Output.Write(i_Value != null);
				if (i_Value != null)
				{
					i_Output.Write((string)i_Value);
				}
			}
			else if (i_Type == typeof(Color))
			{
				Color l_Color = (Color)i_Value;
				i_Output.Write(l_Color.r);
				i_Output.Write(l_Color.g);
				i_Output.Write(l_Color.b);
				i_Output.Write(l_Color.a);
			}
			else if (i_Type.IsArray)
			{
				Array l_Array = (Array)i_Value;
				// Arrays write their length, or -1 for null. Each element then goes through the
				// element type, so nested arrays recurse.
				i_Output.Write(l_Array == null ? -1 : l_Array.Length);
				if (l_Array != null)
				{
					for (int i = 0; i < l_Array.Length; i++)
					{
						WriteValue(i_Output, i_Type.GetElementType(), l_Array.GetValue(i));
					}
				}
			}
			else if (typeof(IDravatroSerializable).IsAssignableFrom(i_Type))
			{
				// Value types get no null flag since they cannot be null; ReadValue skips the flag
				// for them in the same way.
				if (!i_Type.IsValueType)
				{
					i_Output.Write(i_Value != null);
				}
				if (i_Value != null)
				{
					((IDravatroSerializable)i_Value).WriteBinary(i_Output);
				}
			}
			else
			{
				// Any type not listed throws, including long, double and enums, whose type is not
				// typeof(int).
				throw new NotSupportedException("DravatroSerializer cannot write a " + i_Type.FullName);
			}
		}

		// i_Current is the caller's value: an IDravatroSerializable reads into it when it has one.
		public static object ReadValue(BinaryReader i_Input, Type i_Type, object i_Current)
		{
			if (i_Type == typeof(int))
			{
				return i_Input.ReadInt32();
			}
			if (i_Type == typeof(bool))
			{
				return i_Input.ReadBoolean();
			}
			if (i_Type == typeof(float))
			{
				return i_Input.ReadSingle();
			}
			if (i_Type == typeof(string))
			{
				return i_Input.ReadBoolean() ? i_Input.ReadString() : null;
			}
			if (i_Type == typeof(Color))
			{
				float l_R = i_Input.ReadSingle();
				float l_G = i_Input.ReadSingle();
				float l_B = i_Input.ReadSingle();
				float l_A = i_Input.ReadSingle();
				return new Color(l_R, l_G, l_B, l_A);
			}
			if (i_Type.IsArray)
			{
				int l_Length = i_Input.ReadInt32();
				if (l_Length < 0)
				{
					return null;
				}
				Type l_ElementType = i_Type.GetElementType();
				Array l_Array = Array.CreateInstance(l_ElementType, l_Length);
				for (int i = 0; i < l_Length; i++)
				{
					// Elements are read with no current value, so each class element is created
					// fresh through Activator and needs a parameterless constructor.
					l_Array.SetValue(ReadValue(i_Input, l_ElementType, null), i);
				}
				return l_Array;
			}
			if (typeof(IDravatroSerializable).IsAssignableFrom(i_Type))
			{
				if (!i_Type.IsValueType && !i_Input.ReadBoolean())
				{
					return null;
				}
				// The returned object is whatever ReadBinary gives back, not necessarily the
				// instance it was called on.
				IDravatroSerializable l_Target = (IDravatroSerializable)(i_Current ?? Activator.CreateInstance(i_Type));
				return l_Target.ReadBinary(i_Input);
			}
			throw new NotSupportedException("DravatroSerializer cannot read a " + i_Type.FullName);
		}
	}
}
