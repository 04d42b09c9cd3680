// Stand-in for the Unity engine's Object: names, destroyed-equals-null, Destroy, Instantiate, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;

		internal bool m_destroyed;
		int m_id;
		string m_name = "";

		public Object()
		{
			m_id = ++s_nextId;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && (object)c.m_gameObject != null ? c.m_gameObject.name : m_name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.m_gameObject != null) c.m_gameObject.name = value;
				else m_name = value ?? "";
			}
		}

		// A memberwise copy of a plain (non-GameObject) object is a new object.
		internal Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_id = ++s_nextId;
			return copy;
		}

		internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == (object)b) return true;
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return false;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return Alive(o); }

		public override bool Equals(object other)
		{
			if (other == null) return !Alive(this);
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() { return m_id; }

		/// <summary>
		/// Uses the stored name, which stays empty for a component on a game object because the
		/// name setter writes to the game object, so such a component prints as " (type)"; Unity
		/// prints the game object's name before the type.
		/// </summary>
		public override string ToString() { return m_name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the frame (after the current Update loop), as Unity does.
		public static void Destroy(Object obj)
		{
			if (Alive(obj)) EngineCore.QueueDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) EngineCore.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj)) EngineCore.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			// Only a root object is kept (with its children); on a child object it does nothing.
			if (go != null && go.transform.parent == null) go.m_keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return EngineCore.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : (copy is Component ? ((Component)copy).transform : null);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineCore.SceneObjectsOfType(type)) return o;
			return null;
		}
	}
}
