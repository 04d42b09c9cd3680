// Stand-in for the Unity engine's Application: Android platform values, scene loading, OpenURL logged, Quit.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, LinuxPlayer = 13,
		MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_progress; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Application
	{
		/// <summary>
		/// Always Android on any machine; Unity reports the platform actually running, and the
		/// reachability below is fixed the same way.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// The folder of the game's assets: the one that holds the Resources folder.
		public static string dataPath { get { return Path.GetDirectoryName(Path.GetFullPath(EngineHost.resourcesRoot).TrimEnd(Path.DirectorySeparatorChar)); } }

		// The folder named by the setting UNITY_PERSISTENT_DATA, else PersistentData beside the program.
		public static string persistentDataPath
		{
			get
			{
				string dir = PersistentDir();
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		internal static string PersistentDir()
		{
			string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
			return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "PersistentData") : dir;
		}

		public static int loadedLevel { get { return Scenes.s_loadedLevel; } }
		public static string loadedLevelName { get { return Scenes.s_loadedLevelName; } }

		public static void LoadLevel(int index) { Scenes.Load(index, null); }
		public static void LoadLevel(string name) { Scenes.Load(-1, name); }
		public static AsyncOperation LoadLevelAsync(int index) { return Scenes.LoadAsync(index, null); }
		public static AsyncOperation LoadLevelAsync(string name) { return Scenes.LoadAsync(-1, name); }

		/// <summary>
		/// Only logs the address; Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit()
		{
			EngineHost.s_quitRequested = true;
			PlayerPrefs.Save();
		}
	}
}
