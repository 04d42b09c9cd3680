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

		// Plays hands until the match is over (the coin tally or the kill screen shows) or stop answers true for a
		// screen: draws, and if fire is set fires the gun whenever it is loaded. Returns the last screen.
		private static string PlayHands(GameProcess game, bool fire, Func<string, bool> stop, out int shots)
		{
			shots = 0;
			string screen = "";
			DateTime end = DateTime.UtcNow.AddSeconds(90);
			while (!screen.Contains("CoinTallyPanel") && !screen.Contains("KillScreenPanel") && DateTime.UtcNow < end)
			{
				game.Click("DeckButton");
				game.Send("wait 0.5");
				if (fire && game.Click("m_primaryWeaponButton")) shots++;
				game.Send("wait 0.5");
				screen = game.Screen();
				if (stop(screen)) break;
			}
			return screen;
		}

		private static void AssertMatchOver(GameProcess game, string screen)
		{
			Assert.True(screen.Contains("CoinTallyPanel") || screen.Contains("KillScreenPanel"), "The match never ended:\n" + screen + "\nLog:\n" + game.log);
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

				bool tutorial = false;
				int shots;
				screen = PlayHands(game, true, s => { tutorial |= s.Contains("Tap your deck to draw a card"); return false; }, out shots);
				AssertMatchOver(game, screen);
				Assert.True(shots > 0, "the gun was never loaded");
				Assert.True(tutorial, "the first-run tutorial never showed");
				// A marshal rating of 1 or more (hands, gun uses, wars won, a win), which a match this long with the gun
				// fired reaches, ends on the kill screen, pushed over the results a moment after the coin tally shows; a
				// touch away from any button dismisses it.
				game.WaitFor("KillScreenPanel", 5);
				game.Send("tap");
				game.Send("wait 0.5");
				screen = game.Screen();
				Assert.DoesNotContain("KillScreenPanel", screen);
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
				// Each avatar won in the match (e.g. for 25 gun shots or five wars won) is shown first, with its own Next.
				game.Send("wait 1");
				for (int i = 0; i < 10 && game.Screen().Contains("CenterAchievementPopupPanel"); i++)
				{
					Assert.True(game.Click("NextButton"));
					game.Send("wait 1");
				}
				// Next goes back to the single-player lobby, one badge fewer.
				Assert.Contains("BadgeLabel label \"4\"", game.WaitFor("m_soloButton"));
			}
		}

		[Fact]
		public void AfterThreeLostHandsTheDeadMansHandIsPlayedAsAWarWhenTheTimeIsUp()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, resources: GameProcess.ShortMatchResources(12)))
			{
				StartMatchWith(game, 5);
				game.WaitFor("DeckButton");
				// Hands drawn without weapons, which the AI uses, until it has won three in a row: the placard is
				// offered (its up arrow goes) and tapped.
				int shots;
				string screen = PlayHands(game, false, s => !s.Contains("m_upArrowTexture"), out shots);
				Assert.False(screen.Contains("m_upArrowTexture"), "The placard was never offered:\n" + screen);
				Assert.True(game.Click("m_placardObject"));
				// Played on to the time limit, then the Dead Man's Hand: its intro, then a war that ends the match.
				bool intro = false;
				screen = PlayHands(game, false, s => { intro |= s.Contains("DeadManIntroPanel"); return false; }, out shots);
				AssertMatchOver(game, screen);
				// The status exchanged at DEAD_MAN_CHECK: ACTIVATED, then at the time limit the intro and a war, after it
				// IN_PROGRESS on both sides (which makes it COMPLETED), and the match ended.
				string log = game.log;
				int activated = log.IndexOf("AckState: DEAD_MAN_CHECK [deadManStatus=ACTIVATED");
				int introEnd = log.IndexOf("DEAD_MAN_INTRO=>WAR_START");
				int war = log.IndexOf("=>WAR_RESULT", Math.Max(0, introEnd));
				int inProgress = log.IndexOf("AckState: DEAD_MAN_CHECK [deadManStatus=IN_PROGRESS");
				int result = log.IndexOf("=>GAME_RESULT");
				Assert.True(0 <= activated && activated < introEnd && introEnd < war && war < inProgress && inProgress < result, "Log:\n" + log);
				Assert.True(intro, "the Dead Man's Hand intro never showed");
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

		// Spends a badge on a match left by pause and quit, then asks for another match; returns the lobby it asked from.
		internal static string PlayQuitAndSoloAgain(GameProcess game, int badges)
		{
			SinglePlayerTests.StartMatchWith(game, badges);
			game.WaitFor("PauseButton");
			Assert.True(game.Click("PauseButton"));
			game.WaitFor("QuitButton");
			Assert.True(game.Click("QuitButton"));
			game.WaitFor("MainMenuPanel");
			Assert.True(game.Click("MarshalModeButton"));
			string lobby = game.WaitFor("m_soloButton");
			Assert.True(game.Click("m_soloButton"));
			return lobby;
		}

		private static string UseTheLastBadge(GameProcess game)
		{
			Assert.Contains("BadgeLabel label \"0\"", PlayQuitAndSoloAgain(game, 1));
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
