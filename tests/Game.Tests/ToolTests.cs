// The developers' tools run as their users start them: the stress-test and SWF-test scenes opened on their own,
// and the debug tools of a development build.
using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// There is no ServerFixture, so no server is started for this class, though the port is still
	/// passed to GameProcess.
	/// </summary>
	public class StressTestSceneTests
	{
		[Fact]
		public void ChoosingAnEffectPlaysItAndCountsItsParticles()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, scene: "StressTest"))
			{
				// The FPS label appears once the scene runs, so the lists are only set after it
				// shows.
				Assert.Contains("FPS: ", game.WaitFor("FpsLabel label \"FPS"));
				Assert.True(game.Type("OwnerList", "Opponent"));
				// Each list change replays the effect; a second on, the opponent's first lasso holds the card Smoke Bomb and Dynamite read.
				Assert.True(game.Type("ResultList", "Failure"));
				// The pause lets the replayed Failure effect reach its first lasso before the next
				// choices replace it.
				game.Send("wait 1.2");
				Assert.True(game.Type("AnimationList", "Smoke Bomb"));
				Assert.True(game.Type("AnimationList", "Dynamite"));
				Assert.True(game.Type("AnimationList", "Lasso"));
				Assert.True(game.Type("ResultList", "Success"));
				// The Lasso is read at once after the change, with no wait, and must be gone 6
				// seconds later.
				Assert.Contains("LassoAnimation(Clone)", game.Screen());
				game.Send("wait 6");
				Assert.DoesNotContain("LassoAnimation(Clone)", game.Screen());
				// A slider takes its value through Type just as a list takes an entry name.
				Assert.True(game.Type("ParticleMaxSlider", "0.85"));
				Assert.Contains("Label label \"4x Max\"", game.Screen());
				Assert.True(game.Type("AnimationList", "Dynamite"));
				// The screen dump carries line breaks as a backslash and an n, so the patterns
				// hold the escaped form.
				string screen = game.WaitFor(" particles\\n1 systems");
				Assert.Contains("DynamiteAnimation(Clone)", screen);
				// Generate adds a second particle system beside the playing one.
				Assert.True(game.Click("GenerateButton"));
				Assert.Contains("\\n2 systems", game.WaitFor("\\n2 systems"));
				Assert.True(game.Type("AnimationList", "Firework 0"));
				game.WaitFor("Playing : Firework0(Clone)");
				Assert.True(game.Type("AnimationList", "Lasso"));
				// 29 Generate clicks, 0.3 seconds apart, stack Lasso effects; the 6-second wait
				// lets them run out before the next switches.
				for (int i = 1; i < 30; i++)
				{
					game.Send("wait 0.3");
					Assert.True(game.Click("GenerateButton"));
				}
				game.Send("wait 6");
				Assert.True(game.Type("AnimationList", "Smoke Bomb"));
				Assert.True(game.Type("AnimationList", "Dynamite"));
				game.Send("wait 1");
				// The log must show no empty-draw-pile message and no exception after all of this.
				Assert.DoesNotContain("No Cards in Draw Pile", game.log);
				Assert.DoesNotContain("Exception", game.log);
			}
		}
	}

	/// <summary>
	/// The SwfTest scene starts with the clip named in Resources/Text/SwfTest.txt under the test
	/// output folder, and a clip chosen in the list is written back there.
	/// </summary>
	public class SwfTestSceneTests
	{
		[Fact]
		public void PlaysTheClipTheTextNamesThenTheOneChosen()
		{
			string saved = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Text", "SwfTest.txt");
			string before = File.ReadAllText(saved);
			// The finally restores the file's text, so later runs start from the same clip even
			// when an assertion fails.
			try
			{
				using (GameProcess game = new GameProcess(ServerFixture.PORT, scene: "SwfTest"))
				{
					game.WaitFor("CurrentFrameLabel");
					Assert.True(game.Click("PlayButton"));
					game.WaitFor("Current Frame: 59");
					// The log shows that the first play used the name from the file, with its
					// surrounding whitespace trimmed.
					Assert.Contains("OnSelectionChange: " + before.Trim(), game.log);
					Assert.True(game.Type("PopupList", "GAMEOVER_TIMEOUT"));
					Assert.True(game.Click("PlayButton"));
					Assert.Contains("PopupList list \"GAMEOVER_TIMEOUT\"", game.WaitFor("Current Frame: 59"));
					Assert.True(game.Click("StopButton"));
					Assert.DoesNotContain("Exception", game.log);
				}
				// Once the process has ended, the file holds just the chosen name, with no
				// trailing line break.
				Assert.Equal("GAMEOVER_TIMEOUT", File.ReadAllText(saved));
			}
			finally
			{
				File.WriteAllText(saved, before);
			}
		}
	}

	public class DebugToolTests : IClassFixture<ServerFixture>
	{
		[Fact]
		public void DevelopmentBuildOffersTheConsoleCheaterPanelAndBotAccounts()
		{
			// developmentBuild: true starts the game as a development build, so the debug toggle
			// can appear.
			using (GameProcess game = new GameProcess(ServerFixture.PORT, developmentBuild: true))
			{
				game.WaitFor("MainMenuPanel");
				Assert.True(game.Click("ButtonLeft"));
				string screen = game.WaitFor("DebugToggle(Clone)");
				// The console only opens after the toggle is clicked.
				Assert.DoesNotContain("KGF console", screen);
				Assert.True(game.Click("DebugToggle(Clone)"));
				screen = game.WaitFor("[gui] label KGF console");
				Assert.Contains("[gui] label KGF log", screen);

				Assert.True(game.Click("Cheater Panel"));
				// The Novice Strategist row shows 9 of its 10 wins; clicking it leaves
				// OFFLINE.stats.wins at 9 in PlayerPrefs.json.
				Assert.Contains("[gui] button Novice Strategist\\nWin 10 matches.\\n9/10", game.WaitFor("Novice Strategist"));
				Assert.True(game.Click("Novice Strategist"));
				game.WaitFor("[gui] button Cheater Panel");
				Assert.Contains("\"OFFLINE.stats.wins\":{\"int\":9}", File.ReadAllText(Path.Combine(game.dataFolder, "PlayerPrefs.json")));

				Assert.True(game.Click("Create Bot Hydra Accounts"));
				// The bot accounts take a few seconds to create, so the wait comes before the log
				// is read.
				game.Send("wait 5");
				game.Screen();
				Assert.Contains("Account creation complete", game.log);
				Assert.Contains("CREATED bot_dusty", game.log);
				Assert.Contains("New avatar: http://devnam.pelsatia.example/Dusty%2Fcowboy", game.log);
				Assert.True(game.Type("Username", "bot_dusty"));
				Assert.True(game.Click("Update Identity"));
				game.Send("wait 2");
				game.Screen();
				Assert.Contains("Setting identity info for Dusty", game.log);
			}
		}

		// The unlimitedBadges cheat: with the only badge of the profile spent, Solo still starts a match.
		[Fact]
		public void TheUnlimitedBadgesCheatKeepsSoloOpenWithNoBadgeLeft()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT, resources: BadgeTests.OneBadge("60"), cheat: "unlimitedBadges"))
			{
				// The 99 is the badge count the lobby must show before the first match, although
				// the profile starts with one badge.
				BadgeTests.PlayQuitAndSoloAgain(game, 99);
				Assert.DoesNotContain("CenterOutOfBadgesPanel", game.WaitFor("MaxBetButton"));
				// The saved lives stat is 0, so the badge was still spent and the cheat only kept
				// Solo open.
				Assert.Contains("stats.lives\":{\"int\":0}", File.ReadAllText(Path.Combine(game.dataFolder, "PlayerPrefs.json")));
			}
		}

		[Fact]
		public void ReleaseBuildHasNoDebugTools()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				string screen = game.WaitFor("MainMenuPanel");
				Assert.DoesNotContain("DebugToggle", screen);
				Assert.DoesNotContain("[gui]", screen);
				// A release build writes this line to its log when it turns off the debug display.
				Assert.Contains("Disabling debug display", game.log);
			}
		}
	}
}
