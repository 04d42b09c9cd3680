// The start: does the engine host's part. Registers a builder per scene, loads the first scene, runs the
// player loop at 30 frames a second (--fast: without waiting) and takes typed commands from standard input:
// click <object>, type <object> <text>, key <KeyCode>, tap, wait <seconds>, screen, quit (as the engine quits).
// --resources <folder> reads the assets from that folder instead of the Resources beside the program.
// --cheat <name> turns on one of the developers' switches in AppManager.cheats (BellesWar.Cheats), as they set them.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public const float FRAME_TIME = 1f / 30f;
	private const int QUIT_FRAMES = 30;

	public static int Main(string[] args)
	{
		string scene = "0";
		bool fast = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--fast") fast = true;
			else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
			else if (args[i] == "--resources" && i + 1 < args.Length) EngineHost.resourcesRoot = args[++i];
			else if (args[i] == "--cheat" && i + 1 < args.Length) typeof(BellesWar.Cheats).GetField(args[++i]).SetValue(Pelsatia.AppManager.instance.cheats, true);
		}

		SceneBuilders.RegisterAll();
		int index;
		if (int.TryParse(scene, out index)) Application.LoadLevel(index);
		else Application.LoadLevel(scene);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Commands commands = new Commands(Console.Out);
		while (!EngineHost.quitRequested && !commands.quit)
		{
			string line;
			while (!commands.waiting && lines.TryTake(out line)) commands.Run(line);
			if (!commands.waiting && lines.IsCompleted) break;
			EngineHost.Step(FRAME_TIME);
			commands.FramePassed();
			Thread.Sleep(fast ? 1 : (int)(FRAME_TIME * 1000));
		}
		// The engine's quit: OnApplicationQuit runs (the game ends its server session there), and a second of
		// frames lets the calls it made go out before the program ends.
		Application.Quit();
		for (int i = 0; i < QUIT_FRAMES; i++)
		{
			EngineHost.Step(FRAME_TIME);
			Thread.Sleep((int)(FRAME_TIME * 1000));
		}
		return 0;
	}
}
