// Stand-in for the Unity engine's Resources: loads prefabs, ScriptableObjects and TextAssets from the JSON asset files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_textExtensions = { ".txt", ".xml", ".json", ".bytes" };

		internal static void ClearCache() { s_cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// A .json file that describes a prefab or object loads as that object unless TextAsset is
		/// asked for, whereas in Unity a .json file under Resources is a TextAsset; prefabs here
		/// come from such files, not from imported assets.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			path = path.Replace('\\', '/').Trim('/');
			bool text = type == typeof(TextAsset);
			string key = (text ? "text:" : "asset:") + path.ToLowerInvariant();
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && Object.Alive(cached)) return Fit(cached, type);
			Object asset = text ? LoadText(path) : LoadAsset(path, type);
			// A missing texture, sound, material, font, animation clip, controller or shader gives
			// an empty object named after the path, unlike Unity, which returns null for a path
			// that holds no asset.
			if (asset == null && IsArt(type))
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = Path.GetFileName(path);
			}
			if (asset == null) return null;
			s_cache[key] = asset;
			return Fit(asset, type);
		}

		static Object Fit(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static Object LoadText(string path)
		{
			string file = FindFile(path, s_textExtensions);
			if (file == null) return null;
			TextAsset asset = new TextAsset(File.ReadAllBytes(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		static Object LoadAsset(string path, Type type)
		{
			string file = FindFile(path, new string[] { ".json" });
			if (file != null)
			{
				using (JsonDocument doc = ParseOrNull(File.ReadAllBytes(file)))
				{
					if (doc != null && IsAssetJson(doc.RootElement)) return FromJson(doc.RootElement, type, Path.GetFileName(path));
				}
			}
			return type == typeof(Object) || type == typeof(TextAsset) ? LoadText(path) : null;
		}

		internal static JsonDocument ParseOrNull(byte[] bytes)
		{
			try
			{
				return JsonDocument.Parse(bytes, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			}
			catch (JsonException)
			{
				return null;
			}
		}

		internal static bool IsAssetJson(JsonElement e)
		{
			return e.ValueKind == JsonValueKind.Object
				&& (e.TryGetProperty("components", out _) || e.TryGetProperty("children", out _) || e.TryGetProperty("type", out _));
		}

		// A prefab (name, components, children) or an object of a type ("type", "fields").
		internal static Object FromJson(JsonElement e, Type wanted, string name)
		{
			JsonElement typeName;
			if (e.TryGetProperty("type", out typeName) && !e.TryGetProperty("components", out _))
			{
				Type t = Serialization.FindType(typeName.GetString());
				if (t == null || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t)) return null;
				Object obj = (Object)Activator.CreateInstance(t, true);
				obj.name = name;
				JsonElement fields;
				if (e.TryGetProperty("fields", out fields)) Serialization.SetFields(obj, fields, null);
				if (obj is ScriptableObject) EngineCore.s_otherObjects.Add(obj);
				return obj;
			}
			return Prefabs.Build(e, name);
		}

		// Unity's Resources paths ignore case; so does this lookup.
		internal static string FindFile(string path, string[] extensions)
		{
			string root = EngineHost.resourcesRoot;
			List<string> names = new List<string>();
			foreach (string ext in extensions) names.Add(path + ext);
			names.Add(path);
			foreach (string name in names)
			{
				string full = Path.Combine(root, name);
				if (File.Exists(full)) return full;
			}
			foreach (string name in names)
			{
				string found = FindIgnoringCase(root, name.Split('/'));
				if (found != null) return found;
			}
			return null;
		}

		static string FindIgnoringCase(string dir, string[] parts)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				string next = null;
				bool last = i == parts.Length - 1;
				foreach (string entry in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase)) { next = entry; break; }
				if (next == null) return null;
				dir = next;
			}
			return dir;
		}

		static bool IsArt(Type t)
		{
			return typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t) || typeof(Material).IsAssignableFrom(t)
				|| typeof(Font).IsAssignableFrom(t) || typeof(AnimationClip).IsAssignableFrom(t) || typeof(RuntimeAnimatorController).IsAssignableFrom(t)
				|| typeof(Shader).IsAssignableFrom(t);
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		// Every asset in the folder (and its subfolders) that is of the type.
		public static Object[] LoadAll(string path, Type type)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			List<Object> list = new List<Object>();
			string dir = path.Length == 0 ? EngineHost.resourcesRoot : DirIgnoringCase(path);
			if (dir == null || !Directory.Exists(dir))
			{
				Object single = Load(path, type);
				if (single != null) list.Add(single);
				return list.ToArray();
			}
			HashSet<string> seen = new HashSet<string>();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(EngineHost.resourcesRoot, file).Replace('\\', '/');
				string ext = Path.GetExtension(rel);
				string assetPath = ext.Length > 0 ? rel.Substring(0, rel.Length - ext.Length) : rel;
				if (!seen.Add(assetPath.ToLowerInvariant())) continue;
				Object o = Load(assetPath, type);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		static string DirIgnoringCase(string path)
		{
			string dir = EngineHost.resourcesRoot;
			foreach (string part in path.Split('/'))
			{
				string exact = Path.Combine(dir, part);
				if (Directory.Exists(exact)) { dir = exact; continue; }
				string next = null;
				if (Directory.Exists(dir))
					foreach (string entry in Directory.GetDirectories(dir))
						if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase)) { next = entry; break; }
				if (next == null) return null;
				dir = next;
			}
			return dir;
		}

		// Every live object of the type: scene objects, inactive ones and loaded assets.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject root in EngineCore.s_roots.ToArray())
				list.AddRange(EngineCore.OfType(root, type, true));
			foreach (GameObject root in EngineCore.s_assetRoots.ToArray())
				list.AddRange(EngineCore.OfType(root, type, true));
			foreach (Object o in EngineCore.s_otherObjects)
				if (type.IsInstanceOfType(o) && !o.m_destroyed && !list.Contains(o)) list.Add(o);
			foreach (Object o in s_cache.Values)
				if (type.IsInstanceOfType(o) && !o.m_destroyed && !list.Contains(o)) list.Add(o);
			return list.ToArray();
		}
	}

	internal static class Prefabs
	{
		// Builds a prefab template: not part of the scene, no Awake until it is instantiated.
		internal static GameObject Build(JsonElement e, string name)
		{
			bool wasAsset = EngineCore.s_creatingAsset;
			EngineCore.s_creatingAsset = true;
			EngineCore.BeginHold();
			int mark = EngineCore.CreatedMark();
			try
			{
				List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
				GameObject root = BuildObject(e, null, name, fields);
				foreach (KeyValuePair<Component, JsonElement> pair in fields)
					Serialization.SetFields(pair.Key, pair.Value, root);
				return root;
			}
			finally
			{
				EngineCore.EndHold(mark, true);
				EngineCore.s_creatingAsset = wasAsset;
			}
		}

		static GameObject BuildObject(JsonElement e, Transform parent, string name, List<KeyValuePair<Component, JsonElement>> fields)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : name);
			if (parent != null) go.transform.SetParent(parent, false);
			if (e.TryGetProperty("active", out v)) go.m_activeSelf = v.ValueKind != JsonValueKind.False;
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement ce in v.EnumerateArray())
				{
					Type t = Serialization.FindType(ce.GetProperty("type").GetString());
					if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
					Component c = t == typeof(Transform) ? go.transform : go.GetComponent(t) != null && IsEngineType(t) ? go.GetComponent(t) : go.AddComponent(t);
					JsonElement f;
					if (ce.TryGetProperty("fields", out f)) fields.Add(new KeyValuePair<Component, JsonElement>(c, f));
				}
			}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray())
					BuildObject(child, go.transform, "GameObject", fields);
			return go;
		}

		// An engine component added by a RequireComponent is the one the asset describes.
		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }
	}
}
