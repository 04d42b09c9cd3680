// Stand-in for GameAnalytics' GA_Business: money events, written to the log.
public class GA_Business
{
	public void NewEvent(string eventName, string currency, int amount)
	{
		GA_Queue.Add("business " + eventName + " " + amount + " " + currency);
	}
}
