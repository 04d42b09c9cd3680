// Stand-in for GameAnalytics' GA_API: the event categories the game sends.
public class GA_API
{
	public GA_Design Design = new GA_Design();
	public GA_Business Business = new GA_Business();
}
