// Stand-in for GameAnalytics' GA: the entry point of the analytics calls. Events go to the log.
public static class GA
{
	private static readonly GA_API s_api = new GA_API();

	public static GA_API API
	{
		get { return s_api; }
	}
}
