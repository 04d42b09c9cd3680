// Stand-in for the Unity engine's object bookkeeping: roots, activation messages (Awake/OnEnable/OnDisable), Destroy, Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class EngineCore
	{
		internal static readonly List<GameObject> s_roots = new List<GameObject>();
		internal static readonly List<GameObject> s_assetRoots = new List<GameObject>();
		internal static readonly List<Object> s_otherObjects = new List<Object>();
		internal static bool s_creatingAsset;

		static int s_holdDepth;
		static readonly List<Component> s_pending = new List<Component>();
		static readonly List<Component> s_created = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();

		#region Roots
		internal static void Register(GameObject go)
		{
			(go.m_isAsset ? s_assetRoots : s_roots).Add(go);
		}

		internal static void AddRoot(GameObject go)
		{
			List<GameObject> list = go.m_isAsset ? s_assetRoots : s_roots;
			if (!list.Contains(go)) list.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_roots.Remove(go);
			s_assetRoots.Remove(go);
		}

		internal static void SetAsset(GameObject go, bool asset)
		{
			go.m_isAsset = asset;
			foreach (Transform c in go.transform.m_children) SetAsset(c.gameObject, asset);
		}

		internal static List<GameObject> LiveRoots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_roots)
				if (!go.m_destroyed) list.Add(go);
			return list;
		}

		// Components (or GameObjects) of a type on the active objects of the scene, in hierarchy order.
		internal static IEnumerable<Object> SceneObjectsOfType(Type type)
		{
			foreach (GameObject root in LiveRoots())
				foreach (Object o in OfType(root, type, false))
					yield return o;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				foreach (Object o in s_otherObjects.ToArray())
					if (type.IsInstanceOfType(o) && !o.m_destroyed) yield return o;
		}

		internal static IEnumerable<Object> OfType(GameObject go, Type type, bool includeInactive)
		{
			if (go.m_destroyed || (!includeInactive && !go.m_activeSelf)) yield break;
			if (type.IsInstanceOfType(go)) yield return go;
			foreach (Component c in go.m_components.ToArray())
				if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
			foreach (Transform t in go.transform.m_children.ToArray())
				foreach (Object o in OfType(t.gameObject, type, includeInactive))
					yield return o;
		}

		// Every active, enabled MonoBehaviour of the scene that has had its Awake, in hierarchy order.
		internal static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject root in LiveRoots()) CollectBehaviours(root, list);
			return list;
		}

		static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
		{
			if (!go.m_activeSelf || go.m_destroyed) return;
			foreach (Component c in go.m_components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Enabled && mb.m_awoken && !mb.m_destroyed) list.Add(mb);
			}
			foreach (Transform t in go.transform.m_children) CollectBehaviours(t.gameObject, list);
		}
		#endregion

		#region Awake, OnEnable, OnDisable
		// Awake and OnEnable wait while a scene is built, a prefab loaded or a tree copied.
		internal static void BeginHold() { s_holdDepth++; }

		internal static int CreatedMark() { return s_created.Count; }

		internal static void EndHold(int mark, bool fillPlaceholders)
		{
			try
			{
				if (fillPlaceholders)
				{
					List<Component> scope = s_created.GetRange(mark, s_created.Count - mark);
					foreach (Component c in scope)
					{
						if (c.m_destroyed) continue;
						try { Placeholders.Fill(c, 0); }
						catch (Exception e) { Debug.LogException(e); }
					}
				}
			}
			finally
			{
				s_holdDepth--;
			}
			if (s_holdDepth > 0) return;
			Component[] pending = s_pending.ToArray();
			s_pending.Clear();
			s_created.Clear();
			foreach (Component c in pending) Activate(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (s_holdDepth > 0)
			{
				s_pending.Add(c);
				s_created.Add(c);
			}
			else Activate(c);
		}

		internal static void Activate(Component c)
		{
			if (c.m_destroyed || c.m_gameObject.m_isAsset) return;
			if (s_holdDepth > 0)
			{
				if (!s_pending.Contains(c)) s_pending.Add(c);
				return;
			}
			if (!c.m_gameObject.activeInHierarchy) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				c.OnEngineActivated();
				return;
			}
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Call(mb, "Awake");
				if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		internal static void Deactivate(Component c, bool stopCoroutines)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				c.OnEngineDeactivated();
				return;
			}
			if (stopCoroutines) Coroutines.StopAll(mb);
			if (mb.m_onEnableCalled)
			{
				mb.m_onEnableCalled = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_Enabled) Activate(b);
			else Deactivate(b, false);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_activeSelf == value) return;
			bool was = go.activeInHierarchy;
			go.m_activeSelf = value;
			ActiveChanged(go, was);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive || go.m_isAsset) return;
			Propagate(go, now);
		}

		static void Propagate(GameObject go, bool active)
		{
			if (go.m_destroyed) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (active) Activate(c);
				else Deactivate(c, true);
			}
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.gameObject.m_activeSelf) Propagate(t.gameObject, active);
		}
		#endregion

		#region Destroy
		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		// The deferred Destroys whose time has come (run at the end of a frame).
		internal static void ProcessDestroys()
		{
			float now = Time.time;
			List<KeyValuePair<Object, float>> due = s_destroyQueue.FindAll(e => e.Value <= now);
			s_destroyQueue.RemoveAll(e => e.Value <= now);
			foreach (KeyValuePair<Object, float> e in due)
				if (!e.Key.m_destroyed) DestroyNow(e.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				bool active = go.activeInHierarchy && !go.m_isAsset;
				DestroyTree(go, active);
				Transform parent = go.transform.m_parent;
				if ((object)parent != null) parent.m_children.Remove(go.transform);
				else RemoveRoot(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
				// to destroy a Transform component and only logs an error.
				if (c is Transform) { DestroyNow(c.m_gameObject); return; }
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
			s_otherObjects.Remove(obj);
		}

		static void DestroyTree(GameObject go, bool active)
		{
			active = active && go.m_activeSelf;
			foreach (Transform t in go.transform.m_children.ToArray())
				DestroyTree(t.gameObject, active);
			foreach (Component c in go.m_components.ToArray())
				DestroyComponent(c);
			go.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				Coroutines.CancelInvoke(mb, null);
				if (mb.m_awoken) Messages.Call(mb, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		// Destroys every object without messages (EngineHost.Reset).
		internal static void Clear()
		{
			foreach (GameObject go in s_roots.ToArray()) MarkDestroyed(go);
			foreach (GameObject go in s_assetRoots.ToArray()) MarkDestroyed(go);
			foreach (Object o in s_otherObjects) o.m_destroyed = true;
			s_roots.Clear();
			s_assetRoots.Clear();
			s_otherObjects.Clear();
			s_pending.Clear();
			s_created.Clear();
			s_destroyQueue.Clear();
			s_holdDepth = 0;
			s_creatingAsset = false;
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (Transform t in go.transform.m_children) MarkDestroyed(t.gameObject);
			foreach (Component c in go.m_components) c.m_destroyed = true;
			go.m_destroyed = true;
		}
		#endregion

		#region Instantiate
		internal static Object Clone(Object original)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneObject();
				Serialization.CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				s_otherObjects.Add(copy);
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasAsset = s_creatingAsset;
			s_creatingAsset = false;
			BeginHold();
			int mark = CreatedMark();
			GameObject result;
			try
			{
				result = CopyTree(source, null, map);
				result.name = source.name + "(Clone)";
				result.transform.localPosition = source.transform.position;
				result.transform.localRotation = source.transform.rotation;
				result.transform.localScale = source.transform.lossyScale;
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						Serialization.CopyFields(pair.Key, pair.Value, map);
			}
			finally
			{
				s_creatingAsset = wasAsset;
				EndHold(mark, false);
			}
			return go != null ? (Object)result : map[comp];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.m_activeSelf = src.m_activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			if (parent != null)
			{
				RemoveRoot(dst);
				dst.transform.m_parent = parent;
				parent.m_children.Add(dst.transform);
			}
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = dst;
				dst.m_components.Add(copy);
				map[c] = copy;
				ComponentAdded(copy);
			}
			foreach (Transform t in src.transform.m_children)
				if (!t.m_destroyed) CopyTree(t.gameObject, dst.transform, map);
			return dst;
		}
		#endregion
	}
}
