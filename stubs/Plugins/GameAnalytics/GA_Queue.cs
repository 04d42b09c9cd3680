// Stand-in for GameAnalytics' GA_Queue: events wait here until submitted. Each event is logged when it
// is made; ForceSubmit logs how many were sent and empties the queue (there is no service to send to).
using System.Collections.Generic;
using UnityEngine;

public static class GA_Queue
{
	private static readonly List<string> s_queue = new List<string>();

	internal static void Add(string analyticsEvent)
	{
		Debug.Log("GA: " + analyticsEvent);
		s_queue.Add(analyticsEvent);
	}

	public static void ForceSubmit()
	{
		Debug.Log("GA: submitted " + s_queue.Count + " event(s)");
		s_queue.Clear();
	}
}
