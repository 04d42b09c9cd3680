using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Matches against an AI, played from the start as a player would.
	public class SinglePlayerTests : IClassFixture<ServerFixture>
	{
		// Main menu to the single-player lobby, the avatar choice of the first play, then Solo.
		private static void StartMatch(GameProcess game)
		{
			game.WaitFor("Gold Coins");
			Assert.True(game.Click("ButtonLeft"));
			Assert.True(game.Click("MarshalModeButton"));
			Assert.Contains("Tap the image to choose", game.WaitFor("CenterSinglePlayerLobbyTutorialPanel"));
			Assert.True(game.Click("Image Button"));
			game.WaitFor("AvatarButton1");
			Assert.True(game.Click("AvatarButton1"));
			Assert.Contains("BadgeLabel label \"5\"", game.WaitFor("m_soloButton"));
			Assert.True(game.Click("m_soloButton"));
		}

		[Fact]
		public void AMatchGoesFromTheLobbyThroughABetToTheResultsAndBack()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, resources: GameProcess.ShortMatchResources(33)))
			{
				StartMatch(game);
				// The game clock runs on while the screen is read: the bet panel is up for 11 seconds of game time,
				// after which the selected (minimum) bet is placed by itself.
				string screen = game.WaitFor("CenterVersusPanel");
				DateTime betEnd = DateTime.UtcNow.AddSeconds(20);
				while (!screen.Contains("MaxBetButton") && !screen.Contains("DeckButton") && DateTime.UtcNow < betEnd) screen = game.Screen();
				bool maxBet = screen.Contains("MaxBetButton") && game.Click("MaxBetButton") && game.Click("m_continueButton");
				if (maxBet) Assert.Contains("Balance: 100", screen);

				// Each hand: draw, and fire the gun whenever it is loaded, until the match is over.
				int shots = 0;
				bool tutorial = false;
				DateTime end = DateTime.UtcNow.AddSeconds(60);
				while (!screen.Contains("CoinTallyPanel") && !screen.Contains("KillScreenPanel") && DateTime.UtcNow < end)
				{
					game.Click("DeckButton");
					game.Send("wait 0.5");
					if (game.Click("m_primaryWeaponButton")) shots++;
					game.Send("wait 0.5");
					screen = game.Screen();
					tutorial |= screen.Contains("Tap your deck to draw a card");
				}
				Assert.True(screen.Contains("CoinTallyPanel") || screen.Contains("KillScreenPanel"), "The match never ended:\n" + screen + "\nLog:\n" + game.log);
				Assert.True(shots > 0, "the gun was never loaded");
				Assert.True(tutorial, "the first-run tutorial never showed");
				// A win that lifts the marshal rating to 1 or more ends on the kill screen, which only a touch dismisses.
				if (screen.Contains("KillScreenPanel")) return;
				Assert.Contains("PlayerTotalPointsLabel", screen);
				Assert.Contains("Coins Earned", screen);
				// The bet (50, or 10 placed by the timer) left the purse of 100; a win pays twice the bet back.
				Assert.Matches(new Regex(maxBet ? "Balance: (50|150)\"" : "Balance: (90|110)\""), screen);

				Assert.True(game.Click("m_continueButton"));
				game.WaitFor("NextButton");
				Assert.True(game.Click("NextButton"));
				// Next goes back to the single-player lobby, one badge fewer.
				Assert.Contains("BadgeLabel label \"4\"", game.WaitFor("m_soloButton"));
			}
		}

		[Fact]
		public void PauseThenQuitLeavesTheMatchForTheMenus()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				StartMatch(game);
				game.WaitFor("MaxBetButton");
				Assert.True(game.Click("MinBetButton"));
				Assert.True(game.Click("m_continueButton"));
				game.WaitFor("PauseButton");
				Assert.True(game.Click("PauseButton"));
				Assert.Contains("ResumeButton", game.WaitFor("CenterPausePanel"));
				Assert.True(game.Click("QuitButton"));
				Assert.Contains("MarshalModeButton", game.WaitFor("MainMenuPanel"));
			}
		}
	}
}
