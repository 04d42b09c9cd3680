// Stand-in for the Unity engine's message dispatch: calls Awake/Start/Update/... and SendMessage targets by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		// The methods of that name declared on the type or its bases (an override hides its base method).
		static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (s_cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			HashSet<string> seen = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					string sig = "";
					foreach (ParameterInfo p in m.GetParameters()) sig += p.ParameterType.FullName + ";";
					if (seen.Add(sig)) list.Add(m);
				}
			}
			found = list.ToArray();
			s_cache[key] = found;
			return found;
		}

		// A message without argument (Awake, Start, Update, ...).
		internal static void Call(Component c, string name)
		{
			foreach (MethodInfo m in Methods(c.GetType(), name))
			{
				if (m.GetParameters().Length != 0) continue;
				Run(c, m, null);
				return;
			}
		}

		// A message with one argument (OnLevelWasLoaded, OnApplicationPause, ...).
		internal static void Call(Component c, string name, object arg)
		{
			Pick(c, name, arg, true, out MethodInfo m, out object[] args);
			if (m != null) Run(c, m, args);
		}

		// SendMessage: every component of an active object that has a method of that name.
		internal static bool Send(GameObject go, string name, object value, bool hasValue)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed) continue;
				Pick(c, name, value, hasValue, out MethodInfo m, out object[] args);
				if (m == null) continue;
				received = true;
				Run(c, m, args);
			}
			return received;
		}

		internal static object Invoke(Component c, string name, object value, bool hasValue)
		{
			Pick(c, name, value, hasValue, out MethodInfo m, out object[] args);
			return m != null ? Run(c, m, args) : null;
		}

		// Chooses the overload by argument count: with a value, a one-parameter method that takes it, else one without
		// parameters; without a value, one without parameters, else one whose parameters are all optional, else one
		// parameter given its default.
		static void Pick(Component c, string name, object value, bool hasValue, out MethodInfo method, out object[] args)
		{
			MethodInfo[] methods = Methods(c.GetType(), name);
			method = null;
			args = null;
			if (hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length >= 1 && Accepts(ps[0].ParameterType, value) && AllOptional(ps, 1))
					{
						method = m;
						args = Defaults(ps, 1);
						args[0] = value;
						return;
					}
				}
			}
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0) { method = m; args = null; return; }
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (AllOptional(ps, 0)) { method = m; args = Defaults(ps, 0); return; }
			}
			if (hasValue) return;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					method = m;
					args = new object[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
					return;
				}
			}
		}

		static bool Accepts(Type t, object value)
		{
			return value == null ? !t.IsValueType : t.IsInstanceOfType(value);
		}

		static bool AllOptional(ParameterInfo[] ps, int from)
		{
			for (int i = from; i < ps.Length; i++)
				if (!ps[i].IsOptional) return false;
			return true;
		}

		static object[] Defaults(ParameterInfo[] ps, int from)
		{
			object[] args = new object[ps.Length];
			for (int i = from; i < ps.Length; i++) args[i] = ps[i].DefaultValue;
			return args;
		}

		// Exceptions are logged and the loop goes on, as in Unity.
		static object Run(Component c, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
