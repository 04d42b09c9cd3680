// Stand-in for the Unity engine's player loop, driven by the host: one Step per frame, scenes, keys, reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static bool s_quitRequested;
		internal static bool s_inStep;
		static bool s_quitSent;
		static string s_resourcesRoot;

		// Raised at the start of every Step; other stand-ins hang their per-frame work on it.
		public static event Action frameStarted;

		public static bool quitRequested { get { return s_quitRequested; } }

		public static string resourcesRoot
		{
			get { return s_resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { s_resourcesRoot = value; Resources.ClearCache(); }
		}

		public static void RegisterScene(int index, string name, Action build) { Scenes.Register(index, name, build); }

		public static void LoadScene(int index) { Application.LoadLevel(index); }
		public static void LoadScene(string name) { Application.LoadLevel(name); }

		public static List<GameObject> Roots() { return EngineCore.LiveRoots(); }

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void Tap() { Input.Tap(); }

		// The immediate-mode GUI (debug overlays): the controls of the last frame, one "[gui] ..." line each; a
		// press of the button with that text (or first line) and typing into the text area after a label, both
		// taken by the next frame. They answer whether the last frame showed that button or label.
		public static string GuiText() { return GUI.Text(); }
		public static bool PressGuiButton(string text) { return GUI.Press(text); }
		public static bool TypeGuiText(string label, string text) { return GUI.Type(label, text); }

		// One frame: frameStarted, Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines,
		// deferred Destroy, scene loads that were asked for.
		public static void Step(float deltaTime)
		{
			if (s_inStep) throw new InvalidOperationException("EngineHost.Step is not reentrant.");
			s_inStep = true;
			try
			{
				Time.s_frameCount++;
				Time.s_deltaTime = deltaTime;
				Time.s_time += deltaTime;
				Time.s_realtime += deltaTime;
				Input.NextFrame();
				Action started = frameStarted;
				if (started != null)
				{
					try { started(); }
					catch (Exception e) { Debug.LogException(e); }
				}

				foreach (MonoBehaviour mb in EngineCore.LiveBehaviours())
				{
					if (mb.m_started || !Runs(mb)) continue;
					mb.m_started = true;
					Messages.Call(mb, "Start");
				}
				foreach (MonoBehaviour mb in EngineCore.LiveBehaviours())
					if (mb.m_started && Runs(mb)) Messages.Call(mb, "Update");
				Coroutines.Resume(false);
				Coroutines.RunInvokes();
				Scenes.Advance(false);
				foreach (MonoBehaviour mb in EngineCore.LiveBehaviours())
					if (mb.m_started && Runs(mb)) Messages.Call(mb, "LateUpdate");
				GUI.BeginFrame();
				foreach (MonoBehaviour mb in EngineCore.LiveBehaviours())
					if (mb.m_started && Runs(mb)) Messages.Call(mb, "OnGUI");
				GUI.EndFrame();
				Coroutines.Resume(true);
				EngineCore.ProcessDestroys();
				Scenes.Advance(true);
				if (s_quitRequested && !s_quitSent)
				{
					s_quitSent = true;
					foreach (MonoBehaviour mb in EngineCore.LiveBehaviours()) Messages.Call(mb, "OnApplicationQuit");
				}
			}
			finally
			{
				s_inStep = false;
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_Enabled && mb.m_gameObject.activeInHierarchy;
		}

		// Destroys every object and forgets scene state and registered builders.
		public static void Reset()
		{
			EngineCore.Clear();
			Coroutines.Clear();
			Scenes.Clear();
			Input.Clear();
			GUI.BeginFrame();
			GUI.EndFrame();
			Resources.ClearCache();
			PlayerPrefs.Forget();
			Time.s_frameCount = 0;
			Time.s_deltaTime = 0f;
			Time.s_time = 0f;
			Time.s_realtime = 0f;
			s_quitRequested = false;
			s_quitSent = false;
			s_inStep = false;
		}
	}
}
