// Stand-in for the Unity engine's Debug: one line per message on standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// The program stands for a release build for Android; the setting UNITY_DEVELOPMENT_BUILD=1 (an environment
		// variable) makes it a development build, as Unity's build setting of that name does.
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") == "1"; } }

		static void Write(string level, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(level + text.Replace("\r", "").Replace("\n", " | "));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
