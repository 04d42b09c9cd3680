// Stand-in for KGF's KGFDebug: the kit's categorised logger; every entry goes to the log with its level
// and category.
using UnityEngine;

public static class KGFDebug
{
	public static void LogDebug(string message, string category)
	{
		Debug.Log(Format("Debug", message, category));
	}

	public static void LogInfo(string message, string category)
	{
		Debug.Log(Format("Info", message, category));
	}

	public static void LogWarning(string message, string category)
	{
		Debug.LogWarning(Format("Warning", message, category));
	}

	public static void LogError(string message)
	{
		LogError(message, "");
	}

	public static void LogError(string message, string category)
	{
		Debug.LogError(Format("Error", message, category));
	}

	public static void LogFatal(string message, string category)
	{
		Debug.LogError(Format("Fatal", message, category));
	}

	private static string Format(string level, string message, string category)
	{
		return "KGF " + level + (string.IsNullOrEmpty(category) ? "" : " [" + category + "]") + ": " + message;
	}
}
