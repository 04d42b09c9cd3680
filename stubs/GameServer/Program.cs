// Stand-in for the game's server on loopback: the console start.
// dotnet run --project stubs/GameServer -- --port 8765 [--cdn <folder>, default Cdn beside the server] [--app-version 3.0] [--contest-hours 168]
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8765;
			ServerOptions options = new ServerOptions();
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
				case "--port": port = int.Parse(value); i++; break;
				case "--cdn": options.CdnFolder = value; i++; break;
				case "--app-version": options.AppVersion = value; i++; break;
				case "--contest-hours": options.ContestHours = int.Parse(value); i++; break;
				default:
					Console.Error.WriteLine("unknown argument: " + args[i]);
					return 2;
				}
			}

			Server server = Server.Start(port, options);
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
