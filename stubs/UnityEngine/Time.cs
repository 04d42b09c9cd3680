// Stand-in for the Unity engine's Time: advanced by the host's step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_deltaTime;
		internal static float s_time;
		internal static float s_realtime;
		internal static int s_frameCount;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
	}
}
