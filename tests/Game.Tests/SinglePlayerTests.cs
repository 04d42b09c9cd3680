using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Matches against an AI, played from the start as a player would.
	public class SinglePlayerTests : IClassFixture<ServerFixture>
	{
		// Main menu to the single-player lobby, the avatar choice of the first play, then Solo.
		private static void StartMatch(GameProcess game, int badges = 5)
		{
			game.WaitFor("Gold Coins");
			Assert.True(game.Click("ButtonLeft"));
			Assert.True(game.Click("MarshalModeButton"));
			Assert.Contains("Tap the image to choose", game.WaitFor("CenterSinglePlayerLobbyTutorialPanel"));
			Assert.True(game.Click("Image Button"));
			game.WaitFor("AvatarButton1");
			Assert.True(game.Click("AvatarButton1"));
			Assert.Contains("BadgeLabel label \"" + badges + "\"", game.WaitFor("m_soloButton"));
			Assert.True(game.Click("m_soloButton"));
		}

		internal static void StartMatchWith(GameProcess game, int badges)
		{
			StartMatch(game, badges);
			game.WaitFor("MaxBetButton");
			Assert.True(game.Click("MinBetButton"));
			Assert.True(game.Click("m_continueButton"));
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

				// Continue answers once the coins are counted.
				DateTime tallied = DateTime.UtcNow.AddSeconds(30);
				bool continued;
				while (!(continued = game.Click("m_continueButton")) && DateTime.UtcNow < tallied) game.Send("wait 0.5");
				Assert.True(continued, "Continue never answered");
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

	// Badges: a match uses one, and with none left Solo shows the out-of-badges panel with the refill time, where a
	// refill is bought with coins. The assets are edited so that a profile starts with one badge of one.
	public class BadgeTests : IClassFixture<ServerFixture>
	{
		internal static string OneBadge(string refillPrice)
		{
			string folder = GameProcess.ShortMatchResources(180);
			Edit(folder, "Config/GameConfig.json", "\"m_livesMaximum\": *[0-9]+", "\"m_livesMaximum\": 1");
			Edit(folder, "Config/ProfileConfig.json", "(\"m_enum\": \"LIVES\",[^}]*\"m_strDefault\": )\"[0-9]+\"", "$1\"1\"");
			Edit(folder, "Config/CoinPurchasablesConfig.json", "(badgerefill\",[^}]*\"m_price\": )[0-9]+", "${1}" + refillPrice);
			return folder;
		}

		private static void Edit(string folder, string file, string pattern, string replacement)
		{
			string path = Path.Combine(folder, file);
			string text = File.ReadAllText(path);
			string edited = Regex.Replace(text, pattern, replacement);
			Assert.NotEqual(text, edited);
			File.WriteAllText(path, edited);
		}

		// Spends the only badge on a match left by pause and quit, then asks for another match.
		private static string UseTheLastBadge(GameProcess game)
		{
			SinglePlayerTests.StartMatchWith(game, 1);
			game.WaitFor("PauseButton");
			Assert.True(game.Click("PauseButton"));
			game.WaitFor("QuitButton");
			Assert.True(game.Click("QuitButton"));
			game.WaitFor("MainMenuPanel");
			Assert.True(game.Click("MarshalModeButton"));
			string lobby = game.WaitFor("m_soloButton");
			Assert.Contains("BadgeLabel label \"0\"", lobby);
			Assert.True(game.Click("m_soloButton"));
			return game.WaitFor("CenterOutOfBadgesPanel");
		}

		[Fact]
		public void WithNoBadgeLeftARefillIsBoughtWithCoins()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, resources: OneBadge("60")))
			{
				string panel = UseTheLastBadge(game);
				Assert.Matches(new Regex("BadgeTimerLabel label \"(29|30):[0-5][0-9]\""), panel);
				Assert.Contains("m_coinCost label \"60\"", panel);
				Assert.Contains("Balance: 90", panel);
				Assert.True(game.Click("m_buyButton"));
				string lobby = game.WaitFor("m_soloButton");
				Assert.DoesNotContain("BadgeLabel label \"0\"", lobby);
				// The refill took its price from the purse of 90.
				Assert.Contains("gold_coins\":{\"int\":30}", File.ReadAllText(Path.Combine(game.dataFolder, "PlayerPrefs.json")));
			}
		}

		[Fact]
		public void ARefillCostingMoreThanThePurseIsRefused()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, resources: OneBadge("500")))
			{
				UseTheLastBadge(game);
				Assert.True(game.Click("m_buyButton"));
				game.Send("wait 3");
				string screen = game.Screen();
				// The purse (90 after the bet of the quit match) keeps its coins and the badges stay at none.
				Assert.Contains("BadgeLabel label \"0\"", screen);
				Assert.Contains("Balance: 90", screen);
			}
		}
	}
}
