// Stand-in for Unity's asset deserialisation: reads a prefab or a data asset from its JSON (format in the README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Unity reads assets from its own serialized data, where objects are linked by file and GUID
	/// ids. This reader instead takes one JSON object per asset and names component and asset types
	/// by class name. It reaches other assets by Resources path.
	/// </summary>
	internal static class AssetReader
	{
		private sealed class Context
		{
			internal string File;
			internal GameObject Root;
			internal readonly List<KeyValuePair<Component, JsonElement>> Components = new List<KeyValuePair<Component, JsonElement>>();
		}

		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		private static readonly Dictionary<string, MemberInfo> s_Members = new Dictionary<string, MemberInfo>();
		private static readonly List<ScriptableObject> s_ToAwake = new List<ScriptableObject>();
		private static int s_Reading;

		// Reads i_File as an asset of type i_Type (GameObject for a prefab, whose Component types are also asked as prefabs).
		// i_Register is called with the new object before its fields are read, so assets referring to each other resolve.
		internal static Object Read(string i_File, string i_Name, Type i_Type, Action<Object> i_Register)
		{
			JsonDocument document;
			try
			{
				JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
				document = JsonDocument.Parse(System.IO.File.ReadAllText(i_File), options);
			}
			catch (Exception e) when (e is JsonException || e is IOException)
			{
				Debug.LogError("Cannot read asset " + i_File + ": " + e.Message);
				return null;
			}
			s_Reading++;
			Host.AssetDepth++;
			Object result;
			try
			{
				using (document)
				{
					result = ReadRoot(document.RootElement, i_File, i_Name, i_Type, i_Register);
				}
			}
			finally
			{
				Host.AssetDepth--;
				s_Reading--;
			}
			if (s_Reading == 0 && s_ToAwake.Count > 0)
			{
				ScriptableObject[] loaded = s_ToAwake.ToArray();
				s_ToAwake.Clear();
				foreach (ScriptableObject asset in loaded)
				{
					Host.OnAssetLoaded(asset);
				}
			}
			return result;
		}

		private static Object ReadRoot(JsonElement i_Json, string i_File, string i_Name, Type i_Type, Action<Object> i_Register)
		{
			if (i_Json.ValueKind != JsonValueKind.Object)
			{
				Debug.LogWarning("Asset " + i_File + " is not a JSON object");
				return null;
			}
			bool prefab = i_Type == typeof(GameObject) || typeof(Component).IsAssignableFrom(i_Type);
			if (!prefab && (i_Type == typeof(Object) || i_Type.IsAbstract))
			{
				prefab = i_Json.TryGetProperty("components", out _) || i_Json.TryGetProperty("children", out _);
			}
			Context context = new Context { File = i_File };
			if (prefab)
			{
				GameObject root = BuildObject(i_Json, null, context, i_Name);
				context.Root = root;
				i_Register(root);
				foreach (KeyValuePair<Component, JsonElement> pending in context.Components)
				{
					Fill(pending.Key, pending.Value, context, true);
				}
				return root;
			}
			Type type = TypeFromJson(i_Json, i_Type, i_File) ?? i_Type;
			if (type.IsAbstract || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				Debug.LogWarning("Asset " + i_File + " does not say its type (a \"type\" key) and " + i_Type.Name + " was asked");
				return null;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = i_Name;
			i_Register(asset);
			Fill(asset, i_Json, context, !HasMember(type, "type"));
			if (asset is ScriptableObject scriptable)
			{
				s_ToAwake.Add(scriptable);
			}
			return asset;
		}

		// ---------------------------------------------------------------- prefabs

		private static GameObject BuildObject(JsonElement i_Json, Transform i_Parent, Context i_Context, string i_DefaultName)
		{
			string name = i_Json.TryGetProperty("name", out JsonElement nameJson) && nameJson.ValueKind == JsonValueKind.String ? nameJson.GetString() : i_DefaultName;
			GameObject go = new GameObject(name);
			if (i_Parent != null)
			{
				go.transform.SetParent(i_Parent, false);
			}
			List<string> unknown = new List<string>();
			foreach (JsonProperty property in i_Json.EnumerateObject())
			{
				JsonElement value = property.Value;
				switch (property.Name)
				{
					case "name":
						break;
					case "layer":
						go.layer = value.ValueKind == JsonValueKind.String ? LayerOf(value.GetString(), i_Context) : (int)Convert(value, typeof(int), i_Context);
						break;
					case "tag":
						go.tag = value.GetString();
						break;
					case "active":
						go.SetActive((bool)Convert(value, typeof(bool), i_Context));
						break;
					case "position":
						go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3), i_Context);
						break;
					case "rotation":
						go.transform.localRotation = (Quaternion)Convert(value, typeof(Quaternion), i_Context);
						break;
					case "scale":
						// Unity's data always stores three numbers for a scale; here a lone number
						// is also taken as a uniform scale, so 2 gives (2, 2, 2).
						go.transform.localScale = value.ValueKind == JsonValueKind.Number ? Vector3.one * value.GetSingle() : (Vector3)Convert(value, typeof(Vector3), i_Context);
						break;
					case "components":
						foreach (JsonElement entry in Items(value))
						{
							AddComponent(go, entry, i_Context);
						}
						break;
					case "children":
						foreach (JsonElement child in Items(value))
						{
							if (child.ValueKind == JsonValueKind.Object)
							{
								BuildObject(child, go.transform, i_Context, "GameObject");
							}
						}
						break;
					default:
						unknown.Add(property.Name);
						break;
				}
			}
			WarnUnknown(unknown, "GameObject " + name, i_Context);
			return go;
		}

		private static void AddComponent(GameObject i_Object, JsonElement i_Json, Context i_Context)
		{
			string typeName = i_Json.ValueKind == JsonValueKind.Object && i_Json.TryGetProperty("type", out JsonElement typeJson) ? typeJson.GetString() : null;
			Type type = typeName == null ? null : FindType(typeName, typeof(Component));
			if (type == null)
			{
				Debug.LogWarning("Asset " + i_Context.File + ": unknown component type '" + typeName + "' on " + i_Object.name);
				return;
			}
			Component component = null;
			foreach (Component existing in i_Object.Components)
			{
				if (existing.GetType() == type && !i_Context.Components.Exists(p => ReferenceEquals(p.Key, existing)))
				{
					component = existing;
					break;
				}
			}
			if (component == null)
			{
				component = i_Object.AddComponent(type);
			}
			i_Context.Components.Add(new KeyValuePair<Component, JsonElement>(component, i_Json.Clone()));
		}

		private static int LayerOf(string i_Name, Context i_Context)
		{
			int layer = LayerMask.NameToLayer(i_Name);
			if (layer < 0)
			{
				Debug.LogWarning("Asset " + i_Context.File + ": unknown layer '" + i_Name + "'");
				return 0;
			}
			return layer;
		}

		// ---------------------------------------------------------------- fields

		private static object Fill(object i_Target, JsonElement i_Json, Context i_Context, bool i_SkipType)
		{
			List<string> unknown = new List<string>();
			foreach (JsonProperty property in i_Json.EnumerateObject())
			{
				if (i_SkipType && property.Name == "type")
				{
					continue;
				}
				MemberInfo member = FindMember(i_Target.GetType(), property.Name);
				if (member == null)
				{
					unknown.Add(property.Name);
					continue;
				}
				try
				{
					if (member is FieldInfo field)
					{
						field.SetValue(i_Target, Convert(property.Value, field.FieldType, i_Context));
					}
					else
					{
						PropertyInfo setter = (PropertyInfo)member;
						setter.SetValue(i_Target, Convert(property.Value, setter.PropertyType, i_Context));
					}
				}
				catch (Exception e) when (!(e is OutOfMemoryException))
				{
					Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					Debug.LogWarning("Asset " + i_Context.File + ": cannot set " + i_Target.GetType().Name + "." + property.Name + ": " + inner.Message);
				}
			}
			WarnUnknown(unknown, i_Target.GetType().Name, i_Context);
			return i_Target;
		}

		private static void WarnUnknown(List<string> i_Unknown, string i_Where, Context i_Context)
		{
			if (i_Unknown.Count > 0)
			{
				Debug.LogWarning("Asset " + i_Context.File + ": unknown keys on " + i_Where + ": " + string.Join(", ", i_Unknown));
			}
		}

		private static bool HasMember(Type i_Type, string i_Name)
		{
			return FindMember(i_Type, i_Name) != null;
		}

		// The field of that exact name (any visibility, inherited too), else a settable property.
		private static MemberInfo FindMember(Type i_Type, string i_Name)
		{
			string key = i_Type.AssemblyQualifiedName + "::" + i_Name;
			lock (s_Members)
			{
				if (s_Members.TryGetValue(key, out MemberInfo cached))
				{
					return cached;
				}
			}
			MemberInfo found = null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			// Unity's serializer fills only public or [SerializeField] fields of serializable
			// types and skips [NonSerialized] ones; here any instance field that is not readonly
			// matches, private ones included, and a settable property is used when no field has
			// the name.
			for (Type type = i_Type; type != null && found == null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(i_Name, flags);
				if (field != null && !field.IsInitOnly)
				{
					found = field;
				}
			}
			for (Type type = i_Type; type != null && found == null; type = type.BaseType)
			{
				foreach (PropertyInfo property in type.GetProperties(flags))
				{
					if (property.Name == i_Name && property.CanWrite && property.GetIndexParameters().Length == 0)
					{
						found = property;
						break;
					}
				}
			}
			lock (s_Members)
			{
				s_Members[key] = found;
			}
			return found;
		}

		// ---------------------------------------------------------------- values

		private static object Convert(JsonElement i_Json, Type i_Type, Context i_Context)
		{
			Type nullable = Nullable.GetUnderlyingType(i_Type);
			if (i_Json.ValueKind == JsonValueKind.Null)
			{
				return i_Type.IsValueType && nullable == null ? Activator.CreateInstance(i_Type) : null;
			}
			if (nullable != null)
			{
				i_Type = nullable;
			}
			if (i_Type == typeof(string))
			{
				return i_Json.ValueKind == JsonValueKind.String ? i_Json.GetString() : i_Json.GetRawText();
			}
			if (i_Type == typeof(bool))
			{
				switch (i_Json.ValueKind)
				{
					case JsonValueKind.True:
						return true;
					case JsonValueKind.False:
						return false;
					case JsonValueKind.Number:
						return i_Json.GetDouble() != 0;
					default:
						return bool.Parse(i_Json.GetString());
				}
			}
			if (i_Type.IsEnum)
			{
				return ConvertEnum(i_Json, i_Type);
			}
			if (i_Type.IsPrimitive || i_Type == typeof(decimal))
			{
				string text = i_Json.ValueKind == JsonValueKind.String ? i_Json.GetString() : i_Json.GetRawText();
				if (i_Type == typeof(float) || i_Type == typeof(double) || i_Type == typeof(decimal))
				{
					return System.Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), i_Type, CultureInfo.InvariantCulture);
				}
				if (i_Type == typeof(char))
				{
					return text.Length > 0 ? text[0] : '\0';
				}
				return System.Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), i_Type, CultureInfo.InvariantCulture);
			}
			if (i_Type == typeof(LayerMask))
			{
				return ConvertLayerMask(i_Json, i_Context);
			}
			if (typeof(Object).IsAssignableFrom(i_Type))
			{
				return ConvertReference(i_Json, i_Type, i_Context);
			}
			if (i_Type.IsArray)
			{
				Type element = i_Type.GetElementType();
				List<JsonElement> items = Items(i_Json);
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(Convert(items[i], element, i_Context), i);
				}
				return array;
			}
			if (i_Type.IsGenericType && i_Type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = i_Type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(i_Type);
				foreach (JsonElement item in Items(i_Json))
				{
					list.Add(Convert(item, element, i_Context));
				}
				return list;
			}
			if (i_Json.ValueKind == JsonValueKind.Array && i_Type.IsValueType)
			{
				return ConvertStructFromArray(i_Json, i_Type, i_Context);
			}
			if (i_Type == typeof(Color) && i_Json.ValueKind == JsonValueKind.String)
			{
				return ParseColor(i_Json.GetString(), i_Context);
			}
			if (i_Json.ValueKind == JsonValueKind.Object)
			{
				Type type = TypeFromJson(i_Json, i_Type, i_Context.File) ?? i_Type;
				if (type.IsAbstract || type.IsInterface)
				{
					Debug.LogWarning("Asset " + i_Context.File + ": cannot create a " + type.Name + " (give a concrete \"type\")");
					return null;
				}
				return Fill(SerializedFields.NewInstance(type), i_Json, i_Context, type != i_Type || !HasMember(type, "type"));
			}
			Debug.LogWarning("Asset " + i_Context.File + ": cannot read " + i_Json.GetRawText() + " as " + i_Type.Name);
			return i_Type.IsValueType ? Activator.CreateInstance(i_Type) : null;
		}

		private static List<JsonElement> Items(JsonElement i_Json)
		{
			List<JsonElement> items = new List<JsonElement>();
			if (i_Json.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in i_Json.EnumerateArray())
				{
					items.Add(item);
				}
			}
			else if (i_Json.ValueKind != JsonValueKind.Null && i_Json.ValueKind != JsonValueKind.Undefined)
			{
				items.Add(i_Json);
			}
			return items;
		}

		private static object ConvertEnum(JsonElement i_Json, Type i_Type)
		{
			if (i_Json.ValueKind == JsonValueKind.Number)
			{
				return Enum.ToObject(i_Type, i_Json.GetInt64());
			}
			if (i_Json.ValueKind == JsonValueKind.Array)
			{
				long flags = 0;
				foreach (JsonElement item in i_Json.EnumerateArray())
				{
					flags |= System.Convert.ToInt64(ConvertEnum(item, i_Type));
				}
				return Enum.ToObject(i_Type, flags);
			}
			return Enum.Parse(i_Type, i_Json.GetString().Replace('|', ','), true);
		}

		private static LayerMask ConvertLayerMask(JsonElement i_Json, Context i_Context)
		{
			if (i_Json.ValueKind == JsonValueKind.Number)
			{
				return i_Json.GetInt32();
			}
			if (i_Json.ValueKind == JsonValueKind.Object)
			{
				return (LayerMask)Fill(new LayerMask(), i_Json, i_Context, false);
			}
			int mask = 0;
			foreach (JsonElement item in Items(i_Json))
			{
				// Unity stores a LayerMask as its bits; here a list may mix numbers and layer
				// names, each name adding 1 << its layer, so names for layers 0 and 3 give 1 | 8 =
				// 9, and an unknown name counts as layer 0.
				mask |= item.ValueKind == JsonValueKind.Number ? item.GetInt32() : 1 << LayerOf(item.GetString(), i_Context);
			}
			return mask;
		}

		// [x, y, z] for vectors, [x, y, z, w] or Euler [x, y, z] for a quaternion, [r, g, b(, a)] for colours: the fields in order.
		private static object ConvertStructFromArray(JsonElement i_Json, Type i_Type, Context i_Context)
		{
			int count = i_Json.GetArrayLength();
			if (i_Type == typeof(Quaternion) && count == 3)
			{
				Vector3 euler = (Vector3)ConvertStructFromArray(i_Json, typeof(Vector3), i_Context);
				// Three numbers for a Quaternion are read as Euler angles in degrees, so [0, 90,
				// 0] turns a quarter around y; Unity's own data always stores the four components
				// x, y, z, w.
				return Quaternion.Euler(euler);
			}
			object value = Activator.CreateInstance(i_Type);
			if (i_Type == typeof(Color))
			{
				value = new Color(0f, 0f, 0f, 1f);
			}
			else if (i_Type == typeof(Color32))
			{
				value = new Color32(0, 0, 0, 255);
			}
			List<FieldInfo> fields = new List<FieldInfo>(i_Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
			fields.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
			int index = 0;
			foreach (JsonElement item in i_Json.EnumerateArray())
			{
				if (index >= fields.Count)
				{
					Debug.LogWarning("Asset " + i_Context.File + ": too many numbers for a " + i_Type.Name + ": " + i_Json.GetRawText());
					break;
				}
				fields[index].SetValue(value, Convert(item, fields[index].FieldType, i_Context));
				index++;
			}
			return value;
		}

		private static Color ParseColor(string i_Text, Context i_Context)
		{
			string hex = i_Text.TrimStart('#');
			// Colours may also be hex text, which Unity's data never uses: "#FF8000" has alpha FF
			// appended and reads as r 1, g 128/255, b 0, a 1.
			if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint rgba))
			{
				if (hex.Length == 6)
				{
					rgba = (rgba << 8) | 0xFF;
				}
				return new Color((rgba >> 24) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
			}
			Debug.LogWarning("Asset " + i_Context.File + ": cannot read colour '" + i_Text + "'");
			return new Color(1f, 1f, 1f, 1f);
		}

		// A path inside the prefab for a GameObject or Component ("" is the root), else a Resources path; an object is an inline asset.
		private static object ConvertReference(JsonElement i_Json, Type i_Type, Context i_Context)
		{
			bool sceneType = i_Type == typeof(GameObject) || i_Type == typeof(Object) || typeof(Component).IsAssignableFrom(i_Type);
			if (i_Json.ValueKind == JsonValueKind.String)
			{
				string path = i_Json.GetString();
				if (sceneType && i_Context.Root != null)
				{
					// Inside a prefab an empty string picks the root and any other string a child
					// path as Transform.Find reads it, where Unity's data would use a file id; a
					// path found nowhere falls through to Resources.Load.
					Transform found = path.Length == 0 ? i_Context.Root.transform : i_Context.Root.transform.Find(path);
					if (found != null)
					{
						if (!typeof(Component).IsAssignableFrom(i_Type))
						{
							return found.gameObject;
						}
						Component component = found.gameObject.GetComponent(i_Type);
						if (component == null)
						{
							Debug.LogWarning("Asset " + i_Context.File + ": '" + path + "' has no " + i_Type.Name);
						}
						return component;
					}
				}
				if (path.Length == 0)
				{
					return null;
				}
				return Resources.Load(path, i_Type);
			}
			if (i_Json.ValueKind == JsonValueKind.Object && !sceneType)
			{
				Type type = TypeFromJson(i_Json, i_Type, i_Context.File) ?? i_Type;
				Object asset = (Object)Activator.CreateInstance(type, true);
				Fill(asset, i_Json, i_Context, type != i_Type || !HasMember(type, "type"));
				if (asset is ScriptableObject scriptable)
				{
					s_ToAwake.Add(scriptable);
				}
				return asset;
			}
			Debug.LogWarning("Asset " + i_Context.File + ": cannot read " + i_Json.GetRawText() + " as a " + i_Type.Name + " reference");
			return null;
		}

		// ---------------------------------------------------------------- types

		// The "type" key of an object, when it names a concrete type assignable to the expected one (and the type has no such field).
		private static Type TypeFromJson(JsonElement i_Json, Type i_Expected, string i_File)
		{
			if (!i_Json.TryGetProperty("type", out JsonElement typeJson) || typeJson.ValueKind != JsonValueKind.String)
			{
				return null;
			}
			if (!i_Expected.IsAbstract && i_Expected != typeof(Object) && HasMember(i_Expected, "type"))
			{
				return null;
			}
			Type type = FindType(typeJson.GetString(), i_Expected);
			if (type == null)
			{
				Debug.LogWarning("Asset " + i_File + ": unknown type '" + typeJson.GetString() + "' for a " + i_Expected.Name);
			}
			return type;
		}

		// A type by simple or full name across the loaded assemblies (the game's first, then the stand-ins'), assignable to i_Base.
		internal static Type FindType(string i_Name, Type i_Base)
		{
			if (string.IsNullOrEmpty(i_Name))
			{
				return null;
			}
			string key = i_Name + "|" + i_Base.FullName;
			lock (s_Types)
			{
				if (s_Types.TryGetValue(key, out Type cached))
				{
					return cached;
				}
			}
			Type found = SearchType(i_Name, i_Base);
			if (found == null)
			{
				try
				{
					Assembly.Load("Game");
				}
				catch (Exception)
				{
				}
				found = SearchType(i_Name, i_Base);
			}
			if (found != null)
			{
				lock (s_Types)
				{
					s_Types[key] = found;
				}
			}
			return found;
		}

		private static Type SearchType(string i_Name, Type i_Base)
		{
			string dotted = i_Name.Replace('+', '.');
			Type best = null;
			int bestRank = int.MaxValue;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
				{
					continue;
				}
				string assemblyName = assembly.GetName().Name;
				int rank = assemblyName == "Game" ? 0 : assemblyName == "Stubs" ? 1 : 2;
				if (rank >= bestRank || assemblyName.StartsWith("System") || assemblyName.StartsWith("Microsoft"))
				{
					continue;
				}
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type != null && (type.Name == i_Name || type.FullName == i_Name || type.FullName.Replace('+', '.') == dotted)
						&& i_Base.IsAssignableFrom(type) && !type.IsAbstract)
					{
						best = type;
						bestRank = rank;
						break;
					}
				}
			}
			return best;
		}
	}
}
