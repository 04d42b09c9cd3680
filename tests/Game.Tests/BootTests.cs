/*
 * Starts the whole program in its own process and reads its screen text: the first class runs with
 * ServerFixture's server and expects the main menu online, and the second takes no fixture and
 * expects the unavailable notice before an offline menu.
 */
using Xunit;

namespace Game.Tests
{
	public class BootTests : IClassFixture<ServerFixture>
	{
		[Fact]
		public void BootsOnlineToTheMainMenu()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				string screen = game.WaitFor("MainMenuPanel");
				Assert.Contains("MarshalModeButton", screen);
				Assert.Contains("PlayOnlineButton", screen);
				Assert.DoesNotContain("Online Temporarily Unavailable", screen);
			}
		}
	}

	public class OfflineBootTests
	{
		[Fact]
		public void WithoutTheServerOffersToPlayOffline()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				game.WaitFor("Online Temporarily Unavailable");
				Assert.True(game.Click("ButtonLeft"));
				Assert.Contains("MarshalModeButton", game.WaitFor("MainMenuPanel"));
			}
		}
	}
}
