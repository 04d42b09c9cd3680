// Stand-in for the Unity engine's serializer: which fields are serialized, copying them for Instantiate, reading them from JSON assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		#region Serialized fields
		// Public or [SerializeField] instance fields of a serializable type, down to UnityEngine.Object.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (s_fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || f.Name.IndexOf('<') >= 0) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType, 0)) continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			s_fields[type] = found;
			return found;
		}

		internal static bool IsSerializable(Type t, int depth)
		{
			if (depth > 1) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Only these engine structs count; others such as LayerMask fall to the [Serializable]
			// check below and are skipped, though Unity serializes LayerMask fields.
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Color32) || t == typeof(Rect)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static object NewInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
		}
		#endregion

		#region Instantiate
		// Copies the serialized fields, pointing references inside the copied tree at the copies.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			// A null array, list or serializable class stays null in the copy, while Unity's
			// serializer does not keep such fields null and gives an empty array, an empty list or
			// a fresh instance.
			if (v == null) return null;
			Object uo = v as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : v;
			}
			if (v is string || v.GetType().IsValueType) return v;
			if (depth > 8) return null;
			Array array = v as Array;
			if (array != null)
			{
				Type et = array.GetType().GetElementType();
				Array copy = Array.CreateInstance(et, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (IsList(v.GetType()))
			{
				Type et = v.GetType().GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) copy.Add(CopyValue(e, et, map, depth + 1));
				return copy;
			}
			object inst = NewInstance(v.GetType());
			foreach (FieldInfo f in Fields(v.GetType()))
				f.SetValue(inst, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
			return inst;
		}
		#endregion

		#region JSON assets
		internal static Type FindType(string fullName)
		{
			Type found;
			if (s_types.TryGetValue(fullName, out found)) return found;
			found = Search(fullName);
			if (found == null)
			{
				LoadReferencedAssemblies();
				found = Search(fullName);
			}
			if (found == null) Debug.LogError("Asset type not found: " + fullName);
			else s_types[fullName] = found;
			return found;
		}

		static Type Search(string fullName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(fullName, false);
				if (t != null) return t;
			}
			return null;
		}

		// The program's assemblies load when first used; an asset may name a type of one not used yet.
		static void LoadReferencedAssemblies()
		{
			HashSet<string> loaded = new HashSet<string>();
			Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (Assembly a in queue) loaded.Add(a.GetName().Name);
			while (queue.Count > 0)
			{
				foreach (AssemblyName name in queue.Dequeue().GetReferencedAssemblies())
				{
					if (!loaded.Add(name.Name) || name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft")) continue;
					try { queue.Enqueue(Assembly.Load(name)); }
					catch (Exception) { }
				}
			}
		}

		// Sets the fields (or settable properties) named in a JSON object.
		internal static void SetFields(object target, JsonElement fields, GameObject prefabRoot)
		{
			if (fields.ValueKind != JsonValueKind.Object) return;
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				FieldInfo f = FindField(target.GetType(), p.Name);
				try
				{
					if (f != null)
					{
						f.SetValue(target, FromJson(p.Value, f.FieldType, prefabRoot));
						continue;
					}
					PropertyInfo prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (prop != null && prop.CanWrite) prop.SetValue(target, FromJson(p.Value, prop.PropertyType, prefabRoot));
					else Debug.LogWarning("Asset field not found: " + target.GetType().FullName + "." + p.Name);
				}
				catch (Exception e)
				{
					Debug.LogError("Asset field " + target.GetType().FullName + "." + p.Name + ": " + e.Message);
				}
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags);
				if (f != null && !f.IsStatic) return f;
			}
			return null;
		}

		static float F(JsonElement o, string name, float def)
		{
			JsonElement v;
			return o.ValueKind == JsonValueKind.Object && o.TryGetProperty(name, out v) ? (float)v.GetDouble() : def;
		}

		internal static object FromJson(JsonElement e, Type t, GameObject prefabRoot)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (t.IsPrimitive)
			{
				object n = e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble();
				return Convert.ChangeType(n, t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (t == typeof(Vector2)) return new Vector2(F(e, "x", 0f), F(e, "y", 0f));
			if (t == typeof(Vector3)) return new Vector3(F(e, "x", 0f), F(e, "y", 0f), F(e, "z", 0f));
			if (t == typeof(Quaternion))
				return e.TryGetProperty("w", out _) ? new Quaternion(F(e, "x", 0f), F(e, "y", 0f), F(e, "z", 0f), F(e, "w", 1f))
					: Quaternion.Euler(F(e, "x", 0f), F(e, "y", 0f), F(e, "z", 0f));
			if (t == typeof(Color)) return new Color(F(e, "r", 0f), F(e, "g", 0f), F(e, "b", 0f), F(e, "a", 1f));
			if (t == typeof(Color32)) return new Color32((byte)F(e, "r", 0f), (byte)F(e, "g", 0f), (byte)F(e, "b", 0f), (byte)F(e, "a", 255f));
			if (t == typeof(Rect)) return new Rect(F(e, "x", 0f), F(e, "y", 0f), F(e, "width", 0f), F(e, "height", 0f));
			if (typeof(Object).IsAssignableFrom(t)) return Reference(e, t, prefabRoot);
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				List<object> items = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) items.Add(FromJson(item, et, prefabRoot));
				Array array = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
				return array;
			}
			if (IsList(t))
			{
				Type et = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in e.EnumerateArray()) list.Add(FromJson(item, et, prefabRoot));
				return list;
			}
			object inst = NewInstance(t);
			SetFields(inst, e, prefabRoot);
			return inst;
		}

		// "res:Path" names another asset, "#Child/Path" an object inside the same prefab ("#" is its root);
		// an object with "type" is an asset written in place.
		static Object Reference(JsonElement e, Type t, GameObject prefabRoot)
		{
			if (e.ValueKind == JsonValueKind.Object) return Resources.FromJson(e, t, "");
			string s = e.GetString();
			if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), t);
			if (s.StartsWith("#") && prefabRoot != null)
			{
				string path = s.Substring(1).Trim('/');
				Transform tr = path.Length == 0 ? prefabRoot.transform : prefabRoot.transform.Find(path);
				if (tr == null)
				{
					Debug.LogError("Asset reference not found: " + s + " in " + prefabRoot.name);
					return null;
				}
				if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
				return tr.gameObject.GetComponent(t);
			}
			Debug.LogError("Asset reference not understood: " + s);
			return null;
		}
		#endregion
	}
}
