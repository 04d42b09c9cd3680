using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Online matches from the main menu, as players would play them, against the game server stand-in.
	public static class Online
	{
		// Main menu to the multiplayer lobby: the first-run purse popup, Play Online, a unique name.
		public static void ToLobby(GameProcess game, string uniqueName)
		{
			game.WaitFor("Gold Coins");
			Assert.True(game.Click("ButtonLeft"));
			Assert.True(game.Click("PlayOnlineButton"));
			game.WaitFor("UniqueNameEditPanel");
			Assert.True(game.Type("m_textInputField", uniqueName));
			Assert.True(game.Click("m_okButton"));
			game.WaitFor("Username set!");
			Assert.True(game.Click("ButtonLeft"));
			game.WaitFor("PlayNowButton");
		}

		// Runs the game until its results show the coin tally (or the kill screen of a high rating).
		public static string ToResults(GameProcess game, int seconds = 120)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			string screen = "";
			while (DateTime.UtcNow < end)
			{
				game.Send("wait 1");
				screen = game.Screen();
				if (screen.Contains("CoinTallyPanel") || screen.Contains("KillScreenPanel")) return screen;
			}
			throw new TimeoutException("No results:\n" + screen + "\nLog:\n" + game.log);
		}

		public static string Label(string screen, string name)
		{
			Match m = Regex.Match(screen, Regex.Escape(name) + " label \"([^\"]*)\"");
			Assert.True(m.Success, name + " is not on the screen:\n" + screen);
			return m.Groups[1].Value;
		}

		// The versus intro once it names the opponent.
		public static string Versus(GameProcess game)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(60);
			while (DateTime.UtcNow < end)
			{
				string versus = Block(game.Screen(), "CenterVersusPanel");
				if (versus.Contains("OpponentNameLabel label \"") && !versus.Contains("OpponentNameLabel label \"\"")) return versus;
			}
			throw new TimeoutException("No versus intro:\n" + game.log);
		}

		// The lines of the screen under the first object of that name ("" when it is not shown).
		public static string Block(string screen, string name)
		{
			string[] lines = screen.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string trimmed = lines[i].TrimStart();
				if (!trimmed.StartsWith(name)) continue;
				int indent = lines[i].Length - trimmed.Length;
				int j = i + 1;
				while (j < lines.Length && lines[j].Length - lines[j].TrimStart().Length > indent) j++;
				return string.Join("\n", lines, i, j - i);
			}
			return "";
		}

		public static int Stat(GameProcess game, string stat)
		{
			JsonObject prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(game.dataFolder, "PlayerPrefs.json"))) as JsonObject;
			JsonNode value = prefs["OFFLINE.stats." + stat];
			return value == null ? 0 : (int)value["int"];
		}
	}

	public class OnlineMatchTests : IClassFixture<ServerFixture>
	{
		[Fact]
		public void TwoPlayersAreMatchedAndBothReachTheResultsOfTheSameMatch()
		{
			string resources = GameProcess.ShortMatchResources(20);
			using (GameProcess one = new GameProcess(ServerFixture.PORT, resources: resources))
			using (GameProcess two = new GameProcess(ServerFixture.PORT, resources: resources))
			{
				Online.ToLobby(one, "playerone");
				Online.ToLobby(two, "playertwo");
				Assert.True(one.Click("PlayNowButton"));
				Assert.True(two.Click("PlayNowButton"));

				// The versus intro names the other player on both sides.
				// (both programs run on while one is looked at, so both are watched in turn)
				string versusOne = null, versusTwo = null;
				DateTime end = DateTime.UtcNow.AddSeconds(60);
				while ((versusOne == null || versusTwo == null) && DateTime.UtcNow < end)
				{
					string screen = one.Screen();
					if (Online.Block(screen, "CenterVersusPanel").Contains("OpponentNameLabel label \"p")) versusOne = screen;
					screen = two.Screen();
					if (Online.Block(screen, "CenterVersusPanel").Contains("OpponentNameLabel label \"p")) versusTwo = screen;
				}
				Assert.True(versusOne != null && versusTwo != null, "No versus intro:\n" + one.log + "\n" + two.log);
				Assert.Contains("OpponentNameLabel label \"playertwo\"", Online.Block(versusOne, "CenterVersusPanel"));
				Assert.Contains("OpponentNameLabel label \"playerone\"", Online.Block(versusTwo, "CenterVersusPanel"));

				string a = Online.ToResults(one);
				string b = Online.ToResults(two);
				Assert.Equal("playerone", Online.Label(a, "PlayerNameLabel"));
				Assert.Equal("playertwo", Online.Label(a, "OpponentNameLabel"));
				Assert.Equal("playertwo", Online.Label(b, "PlayerNameLabel"));
				Assert.Equal("playerone", Online.Label(b, "OpponentNameLabel"));
				// One match, seen from both ends: the same two totals, mirrored.
				Assert.Equal(Online.Label(a, "PlayerTotalPointsLabel"), Online.Label(b, "OpponentTotalPointsLabel"));
				Assert.Equal(Online.Label(a, "OpponentTotalPointsLabel"), Online.Label(b, "PlayerTotalPointsLabel"));
				// ...and one outcome: a win on one side is a loss on the other, or a tie on both.
				Assert.Equal(1, Online.Stat(one, "online_games"));
				Assert.Equal(1, Online.Stat(two, "online_games"));
				Assert.Equal(Online.Stat(one, "online_wins"), Online.Stat(two, "online_losses"));
				Assert.Equal(Online.Stat(one, "online_losses"), Online.Stat(two, "online_wins"));
				Assert.Equal(Online.Stat(one, "online_ties"), Online.Stat(two, "online_ties"));
				Assert.Equal(0, Online.Stat(one, "online_bot_games"));
			}
		}
	}

	public class BotMatchTests : IClassFixture<ServerFixture>
	{
		[Fact]
		public void AnAutomatchWithNoOneToMeetPlaysABotFromTheBotList()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, resources: GameProcess.ShortMatchResources(20)))
			{
				Online.ToLobby(game, "lonerider");
				Assert.True(game.Click("PlayNowButton"));
				string screen = Online.ToResults(game);

				string opponent = Online.Label(screen, "OpponentNameLabel");
				JsonArray bots = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "BotConfig.json")))["components"][0]["fields"]["m_bots"];
				Assert.Contains(bots, bot => (string)bot["m_uniqueName"] == opponent);
				// A bot counts as an online game against a bot.
				Assert.Equal(1, Online.Stat(game, "online_bot_games"));
				Assert.Equal(1, Online.Stat(game, "online_games"));
			}
		}
	}
	// After a match the first player sends a rematch from the results; the second is invited in its results scene.
	public class RematchTests : IClassFixture<ServerFixture>
	{
		// Plays one match between the two, then the first sends a rematch and waits; returns once the second sees it.
		private static void MatchThenInvite(GameProcess one, GameProcess two, string host, string guest)
		{
			Online.ToLobby(one, host);
			Online.ToLobby(two, guest);
			Assert.True(one.Click("PlayNowButton"));
			Assert.True(two.Click("PlayNowButton"));
			Online.ToResults(one);
			Online.ToResults(two);
			one.WaitFor("m_continueButton");
			Assert.True(one.Click("m_continueButton"));
			one.WaitFor("RematchButton");
			Assert.True(one.Click("RematchButton"));
			one.WaitFor("Send Rematch");
			Assert.True(one.Click("PlayNowButton"));
			one.WaitFor("CenterConnectPanel");
			two.WaitFor(host + " invites you to a game!");
		}

		// The invited player taps the invitation, goes to the lobby and presses Play Now: accept or decline.
		private static void OpenInvitation(GameProcess two, string host)
		{
			Assert.True(two.Click("PopDownPanel(Clone)/PanelBar"));
			two.WaitFor("PlayNowButton");
			Assert.True(two.Click("PlayNowButton"));
			two.WaitFor("Would you like to accept a match invitation from " + host + "?");
		}

		[Fact]
		public void AnAcceptedRematchStartsANewMatchBetweenTheSameTwo()
		{
			string resources = GameProcess.ShortMatchResources(20);
			using (GameProcess one = new GameProcess(ServerFixture.PORT, resources: resources))
			using (GameProcess two = new GameProcess(ServerFixture.PORT, resources: resources))
			{
				MatchThenInvite(one, two, "hostplayer", "guestplayer");
				OpenInvitation(two, "hostplayer");
				Assert.True(two.Click("ButtonRight"));
				Assert.True(Online.Versus(two).Contains("OpponentNameLabel label \"hostplayer\""));
				Assert.Contains("OpponentNameLabel label \"guestplayer\"", Online.ToResults(one));
				Assert.Equal(2, Online.Stat(one, "online_games"));
			}
		}

		[Fact]
		public void ADeclinedRematchTellsTheHost()
		{
			string resources = GameProcess.ShortMatchResources(20);
			using (GameProcess one = new GameProcess(ServerFixture.PORT, resources: resources))
			using (GameProcess two = new GameProcess(ServerFixture.PORT, resources: resources))
			{
				MatchThenInvite(one, two, "declinehost", "declineguest");
				OpenInvitation(two, "declinehost");
				Assert.True(two.Click("ButtonLeft"));
				try { one.WaitFor("Opponent has declined the rematch!"); }
				catch (TimeoutException e) { throw new TimeoutException(e.Message + "\nInvited:\n" + two.log); }
			}
		}

		[Fact]
		public void AHostCancellingTheRematchTellsTheInvited()
		{
			string resources = GameProcess.ShortMatchResources(20);
			using (GameProcess one = new GameProcess(ServerFixture.PORT, resources: resources))
			using (GameProcess two = new GameProcess(ServerFixture.PORT, resources: resources))
			{
				MatchThenInvite(one, two, "cancelhost", "cancelguest");
				Assert.True(one.Click("BackButton"));
				one.WaitFor("Going back cancels the rematch. Are you sure?");
				Assert.True(one.Click("ButtonRight"));
				try { two.WaitFor("cancelhost has canceled the invitation."); }
				catch (TimeoutException e) { throw new TimeoutException(e.Message + "\nHost:\n" + one.log); }
			}
		}
	}
}
