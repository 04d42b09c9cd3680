// Stand-in for the game's server on loopback.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
