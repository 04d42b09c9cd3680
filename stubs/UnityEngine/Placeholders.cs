// Stand-in for what Unity's scenes and prefabs would hold: serialized fields a scene or prefab leaves unset get blank values.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		// Strings, arrays, lists and serializable classes are never null after loading; an unset GameObject or
		// Component field of a project component gets a blank child named after the field with a blank component.
		internal static void Fill(Component c, int depth)
		{
			bool projectType = IsProjectType(c.GetType());
			foreach (FieldInfo f in Serialization.Fields(c.GetType()))
			{
				if (f.GetValue(c) != null && !(typeof(Object).IsAssignableFrom(f.FieldType) && !Object.Alive((Object)f.GetValue(c)))) continue;
				Type t = f.FieldType;
				if (typeof(Object).IsAssignableFrom(t))
				{
					if (!projectType || depth > 1) continue;
					if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)) continue;
					GameObject child = new GameObject(f.Name);
					child.transform.SetParent(c.transform, false);
					Component added = t == typeof(GameObject) ? null : child.AddComponent(t);
					f.SetValue(c, t == typeof(GameObject) ? (object)child : added);
					if (added != null && !(added is Transform)) Fill(added, depth + 1);
				}
				else f.SetValue(c, Blank(t, 0));
			}
		}

		static object Blank(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (Serialization.IsList(t)) return Activator.CreateInstance(t);
			if (depth > 6) return null;
			object inst = Serialization.NewInstance(t);
			foreach (FieldInfo f in Serialization.Fields(t))
				if (f.GetValue(inst) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(inst, Blank(f.FieldType, depth + 1));
			return inst;
		}

		// The stand-ins' own types keep Unity's "null means the default" references.
		static bool IsProjectType(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm != "UnityEngine" && asm != "Plugins" && asm != "Hydra";
		}
	}
}
