// Stand-in for GameAnalytics' GA_Design: design events (what the player does), written to the log.
using System.Globalization;
using UnityEngine;

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		GA_Queue.Add("design " + eventName);
	}

	public void NewEvent(string eventName, float eventValue)
	{
		GA_Queue.Add("design " + eventName + " value=" + eventValue.ToString(CultureInfo.InvariantCulture));
	}

	public void NewEvent(string eventName, Vector3 trackPosition)
	{
		GA_Queue.Add("design " + eventName + " at=(" + trackPosition.x.ToString(CultureInfo.InvariantCulture) + ", "
			+ trackPosition.y.ToString(CultureInfo.InvariantCulture) + ", " + trackPosition.z.ToString(CultureInfo.InvariantCulture) + ")");
	}
}
