// Stand-in for the Unity engine's scene loading: builders registered by the host, LoadLevel and LoadLevelAsync.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Scenes
	{
		sealed class Scene
		{
			public int index;
			public string name;
			public Action build;
		}

		static readonly List<Scene> s_scenes = new List<Scene>();
		static readonly List<KeyValuePair<Scene, AsyncOperation>> s_requests = new List<KeyValuePair<Scene, AsyncOperation>>();
		internal static int s_loadedLevel = -1;
		internal static string s_loadedLevelName = "";

		internal static void Register(int index, string name, Action build)
		{
			s_scenes.RemoveAll(s => s.index == index || s.name == name);
			s_scenes.Add(new Scene { index = index, name = name, build = build });
		}

		static Scene Find(int index, string name)
		{
			Scene scene = s_scenes.Find(s => name != null ? s.name == name : s.index == index);
			if (scene == null) Debug.LogError("Level '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
			return scene;
		}

		// Outside the player loop a scene loads at once; inside it, at the end of the frame.
		internal static void Load(int index, string name)
		{
			Scene scene = Find(index, name);
			if (scene == null) return;
			if (!EngineHost.s_inStep) LoadNow(scene);
			else s_requests.Add(new KeyValuePair<Scene, AsyncOperation>(scene, null));
		}

		internal static AsyncOperation LoadAsync(int index, string name)
		{
			AsyncOperation op = new AsyncOperation();
			Scene scene = Find(index, name);
			if (scene == null) { op.m_isDone = true; return op; }
			s_requests.Add(new KeyValuePair<Scene, AsyncOperation>(scene, op));
			return op;
		}

		// Async loads make progress every frame up to 0.9; they finish when activation is allowed.
		internal static void Advance(bool endOfFrame)
		{
			foreach (KeyValuePair<Scene, AsyncOperation> r in s_requests.ToArray())
			{
				AsyncOperation op = r.Value;
				if (op == null)
				{
					if (!endOfFrame) continue;
					s_requests.Remove(r);
					LoadNow(r.Key);
					continue;
				}
				if (!endOfFrame)
				{
					// Progress here rises by a fixed 0.3 each frame, giving 0.3, then 0.6, then
					// 0.9 on the third frame, so the scene loads at the end of that third frame at
					// the earliest; Unity's progress instead follows the actual load.
					op.m_progress = Math.Min(0.9f, op.m_progress + 0.3f);
					continue;
				}
				if (op.m_progress < 0.9f || !op.allowSceneActivation) continue;
				s_requests.Remove(r);
				LoadNow(r.Key);
				op.m_progress = 1f;
				op.m_isDone = true;
			}
		}

		static void LoadNow(Scene scene)
		{
			foreach (GameObject root in EngineCore.LiveRoots())
				if (!root.m_keepOnLoad) EngineCore.DestroyNow(root);
			bool first = s_loadedLevel < 0;
			s_loadedLevel = scene.index;
			s_loadedLevelName = scene.name;
			EngineCore.BeginHold();
			int mark = EngineCore.CreatedMark();
			try
			{
				scene.build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				EngineCore.EndHold(mark, true);
			}
			// As in Unity, the first scene of a run gets no OnLevelWasLoaded.
			if (first) return;
			foreach (MonoBehaviour mb in EngineCore.LiveBehaviours())
				if (!mb.m_destroyed) Messages.Call(mb, "OnLevelWasLoaded", scene.index);
		}

		internal static void Clear()
		{
			s_scenes.Clear();
			s_requests.Clear();
			s_loadedLevel = -1;
			s_loadedLevelName = "";
		}
	}
}
