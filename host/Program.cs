// The start: does the engine host's part (scenes, player loop, typed commands).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
