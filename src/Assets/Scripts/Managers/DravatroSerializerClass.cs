/*
 * Writes and reads self-serializing objects behind a marker: a bool before a single object, and a
 * count before a dictionary, with -1 for a null dictionary. In a dictionary, each key goes through
 * DravatroSerializer<TKey> and each value through the single-object form, so every value carries
 * its own presence bool. Read must mirror Write step for step, or every later field in the stream
 * is misread.
 */
using System.Collections.Generic;
using System.IO;

namespace DravatroSerialization
{
	// A class that serializes itself: a presence flag, then its own data. Read always builds a new instance.
	public static class DravatroSerializerClass<T> where T : IDravatroSerializable, new()
	{
		public static void Write(BinaryWriter i_Output, T i_Value)
		{
			i_Output.Write(i_Value != null);
			if (i_Value != null)
			{
				i_Value.WriteBinary(i_Output);
			}
		}

		public static void Read(BinaryReader i_Input, out T o_Value)
		{
			o_Value = default(T);
			if (i_Input.ReadBoolean())
			{
				o_Value = (T)new T().ReadBinary(i_Input);
			}
		}
	}

	// Dictionaries whose values serialize themselves: the count, then each key and value.
	public static class DravatroSerializerClass<TDict, TKey, TValue> where TDict : IDictionary<TKey, TValue>, new() where TValue : IDravatroSerializable, new()
	{
		public static void Write(BinaryWriter i_Output, TDict i_Dictionary)
		{
			// -1 keeps a null dictionary apart from an empty one, which writes 0 and reads back as
			// a new empty TDict.
			i_Output.Write(i_Dictionary == null ? -1 : i_Dictionary.Count);
			if (i_Dictionary == null)
			{
				return;
			}
			foreach (KeyValuePair<TKey, TValue> l_Pair in i_Dictionary)
			{
				DravatroSerializer<TKey>.Write(i_Output, l_Pair.Key, false);
				DravatroSerializerClass<TValue>.Write(i_Output, l_Pair.Value);
			}
		}

		public static void Read(BinaryReader i_Input, out TDict o_Dictionary)
		{
			int l_Count = i_Input.ReadInt32();
			o_Dictionary = default(TDict);
			if (l_Count < 0)
			{
				return;
			}
			o_Dictionary = new TDict();
			for (int i = 0; i < l_Count; i++)
			{
				TKey l_Key = default(TKey);
				TValue l_Value;
				DravatroSerializer<TKey>.Read(i_Input, ref l_Key, false);
				DravatroSerializerClass<TValue>.Read(i_Input, out l_Value);
				// An indexer set, so a repeated key keeps the last value rather than failing.
				o_Dictionary[l_Key] = l_Value;
			}
		}
	}
}
