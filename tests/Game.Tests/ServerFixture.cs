// The game server stand-in, started in this test process on the port that the program's settings
// (App/AppInfo, App/AppBuild) name; the tests run one class at a time, so each class has its own server.
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class ServerFixture : IDisposable
	{
		public const int PORT = 8765;

		public GameServer.Server server { get; private set; }

		public ServerFixture()
		{
			server = GameServer.Server.Start(PORT);
		}

		public void Dispose()
		{
			server.Stop();
		}
	}
}
