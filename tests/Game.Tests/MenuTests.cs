// The menu jobs, each run from the start as a player would: the shop, the account, the avatar choice, the
// achievements, the settings, the credits, the promotion panel and the analytics events they report.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Every test starts its own GameProcess against the shared server fixture and plays it with
	/// Click, Type, Send and WaitFor, then checks the screen dump, the game's log or the
	/// PlayerPrefs file the game writes.
	/// </summary>
	public class MenuTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// The balance is traced through each step: it starts at 400, a billing purchase that
		/// answers unpaid leaves it at 400, and the 500-coin deck is refused at 400. Once the
		/// server holds 600 the deck goes through, leaving 600 - 500 = 100.
		/// </summary>
		[Fact]
		public void ShopSellsCoinPacksOnlyThroughBillingAndDecksForCoins()
		{
			// a returning player with 400 coins saved on the server
			string folder = ServerPlayer.Returning("shop-player", "{\"data.purchases.initial_purse_awarded\":true,\"data.purchases.gold_coins\":400}");
			// The folder from Returning already holds this device's id, so the game logs in as
			// shop-player and not as a new device.
			using (GameProcess game = new GameProcess(ServerFixture.PORT, folder))
			{
				game.WaitFor("MainMenuPanel");
				Assert.True(game.Click("StoreButton"));
				// Waiting for the label text, not only the panel, makes sure the saved 400 is
				// shown before any purchase is tried.
				game.WaitFor("m_balanceLabel label \"400\"");
				// the free deck is equipped with a tap, with no question
				Assert.True(game.Click("DefaultDeck"));
				// Without this pause, a DoesNotContain check made right after the tap could pass
				// before a confirmation had time to appear.
				game.Send("wait 1");
				Assert.DoesNotContain("Purchase Item?", game.Screen());

				// a coin pack goes through billing, which answers unpaid: nothing is granted
				Assert.True(game.Click("m_coinsButton"));
				game.WaitFor("Coins1");
				Assert.True(game.Click("Coins1"));
				game.WaitFor("Purchase Failed!");
				Assert.True(game.Click("ButtonLeft"));
				// WaitFor returns the screen on which the coin popup is back, so this checks the
				// balance after the failed purchase.
				Assert.Contains("m_balanceLabel label \"400\"", game.WaitFor("PurchaseCoinsPopup"));
				// This design event names the coin product, which shows that billing was reached
				// and reported the error.
				Assert.Contains("GA: design Purchase:Error:com.pelsatia.belleswar.currency.opt1", game.log);

				// the deck costs 500 coins: refused with 400
				Assert.True(game.Click("BackButton"));
				game.WaitFor("ElviraDeck");
				Assert.True(game.Click("ElviraDeck"));
				game.WaitFor("Purchase Item?");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("Not enough coins");
				// ButtonRight closes the not-enough-coins message; the store panel is awaited
				// again below before the next tap.
				Assert.True(game.Click("ButtonRight"));

				// coins saved to the account elsewhere count: the purchase reloads the profile first
				ServerPlayer.Save("shop-player", "{\"data.purchases.gold_coins\":600}");
				game.WaitFor("StorePanel");
				Assert.True(game.Click("ElviraDeck"));
				game.WaitFor("Purchase Item?");
				Assert.True(game.Click("ButtonLeft"));
				// The 600 saved on the server minus the 500-coin price gives 100.
				game.WaitFor("m_balanceLabel label \"100\"");
				game.Send("wait 2");
				Assert.DoesNotContain("BW_Gold_Coin_SD", game.Screen());
				// Pref returns the stored value as text, so the flag is compared as "1". The same
				// purchase also sets the avatar id to elvira.
				Assert.Equal("1", game.Pref("OFFLINE.purchases.elvira_deck"));
				Assert.Equal("elvira", game.Pref("OFFLINE.settings.avatar_id"));

				// the bought deck is equipped with a tap: no question, no second charge
				Assert.True(game.Click("ElviraDeck"));
				game.Send("wait 1");
				Assert.DoesNotContain("Purchase Item?", game.Screen());
				Assert.Contains("m_balanceLabel label \"100\"", game.Screen());
				Assert.Equal("ElviraDeck", game.Pref("OFFLINE.settings.equipped_deck"));
			}
		}

		/// <summary>
		/// TakenName is refused because another device holds it, Rider1 is accepted, and an email
		/// and password are added. The game then switches into the other device's account.
		/// </summary>
		[Fact]
		public void AccountTakesAFreeUniqueNameEmailPasswordAndSwitches()
		{
			// This account is made on the server before the game starts. It gives both the name
			// that clashes and the account that is switched to at the end.
			ServerPlayer.Named("other-device", "TakenName", "pw2");
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				// A fresh data folder shows the first-run message, and ButtonLeft must close it
				// before the menu can be used.
				game.WaitFor("Enjoy!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Click("SettingsButton"));
				game.WaitFor("m_accountsButton");
				Assert.True(game.Click("m_accountsButton"));

				// without a unique name the accounts panel asks for one; a taken one is refused
				game.WaitFor("UniqueNameEditPanel");
				// Type fills the named input field. The result is true only when the game accepts
				// the input, so each step is asserted.
				Assert.True(game.Type("m_textInputField", "TakenName"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("That username is already taken!");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("UniqueNameEditPanel");
				Assert.True(game.Type("m_textInputField", "Rider1"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Username set!");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("m_nameInputLabel label \"Rider1\"");

				Assert.True(game.Click("m_emailInputButton"));
				game.WaitFor("EmailAddInputPanel");
				Assert.True(game.Type("m_textInputField", "rider@example.com"));
				Assert.True(game.Type("m_confirmTextInputField", "rider@example.com"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Email updated!");
				Assert.True(game.Click("ButtonLeft"));

				game.WaitFor("AccountsPanel");
				Assert.True(game.Click("m_setPwButton"));
				game.WaitFor("AccountPasswordPanel");
				Assert.True(game.Type("m_textInputField", "secret77"));
				Assert.True(game.Type("m_confirmTextInputField", "secret77"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Password updated!");
				Assert.True(game.Click("ButtonLeft"));
				// the name and password now log in on the server
				ServerPlayer.LogIn("Rider1", "secret77");

				game.WaitFor("AccountsPanel");
				Assert.True(game.Click("m_switchAcctButton"));
				game.WaitFor("SwitchAccountPanel");
				Assert.True(game.Type("m_textInputField", "TakenName"));
				Assert.True(game.Type("m_passwordInputField", "pw2"));
				Assert.True(game.Click("m_okButton"));
				// The escaped backslash makes the awaited text a backslash followed by n, not a
				// newline. It has to appear that way in the screen dump.
				game.WaitFor("Logged in as\\nTakenName");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("m_nameInputLabel label \"TakenName\"");
				Assert.Contains("GA: design Accounts:Result:SwitchAccount:Success", game.log);
			}
		}

		/// <summary>
		/// The locked tab lists york, and the purchase tab prices undertaker, whose billing
		/// purchase fails and leaves it for sale. From the unlocked tab, gambler is chosen and
		/// saved.
		/// </summary>
		[Fact]
		public void AvatarChosenFromTheUnlockedTabIsSavedAndShown()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				game.WaitFor("Enjoy!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Click("MarshalModeButton"));
				game.WaitFor("Tap the image to choose");
				Assert.True(game.Click("Image Button"));
				game.WaitFor("m_avatarPageTitleLabel label \"Unlocked\"");

				Assert.True(game.Click("m_lockedButton"));
				string locked = game.WaitFor("m_avatarPageTitleLabel label \"Locked\"");
				Assert.Contains("Portrait texture \"york\"", locked);
				Assert.True(game.Click("m_purchaseButton"));
				Assert.Contains("PriceLabel label \"$0.99\"", game.WaitFor("m_avatarPageTitleLabel label \"Purchase\""));
				// A character is sold through billing, which answers unpaid: the purchase fails and it stays for sale.
				Assert.True(game.Click("AvatarButton1"));
				// After the failed purchase the title still reads Purchase and undertaker is still
				// listed.
				Assert.Contains("Portrait texture \"undertaker\"", game.WaitFor("m_avatarPageTitleLabel label \"Purchase\""));
				Assert.Contains("Purchase:Error:com.pelsatia.belleswar.avatar.undertaker", game.log);

				Assert.True(game.Click("m_unlockedButton"));
				string unlocked = game.WaitFor("m_avatarPageTitleLabel label \"Unlocked\"");
				Assert.Contains("Portrait texture \"gambler\"", unlocked);
				Assert.True(game.Click("AvatarButton3"));
				// The prefs are read only after the player image shows the new texture, so the
				// saved id is checked after the choice took effect.
				game.WaitFor("SPPlayerAvatarImage texture \"gambler\"");
				Assert.Equal("gambler", game.Pref("OFFLINE.settings.avatar_id"));
			}
		}

		[Fact]
		public void AchievementsPanelShowsTheProgressOfTheSavedProfile()
		{
			// The profile holds 3 wins and 5 war wins. These should show as 3/10 on the ten-match
			// feat and 5/5 on the five-war feat.
			string folder = ServerPlayer.Returning("achiever", "{\"data.purchases.initial_purse_awarded\":true,\"data.stats.wins\":3,\"data.stats.war_wins\":5}");
			using (GameProcess game = new GameProcess(ServerFixture.PORT, folder))
			{
				game.WaitFor("MainMenuPanel");
				Assert.True(game.Click("AchievementsButton"));
				string screen = game.WaitFor("CenterAchievementsPanel");
				// The embedded newlines and indentation tie the title, description and progress to
				// one entry in the dump. A 3/10 on some other achievement would not match.
				Assert.Contains("m_achievementTitle label \"Novice Strategist\"\n              m_achievementDescription label \"Win 10 matches.\"\n              m_achievementProgressLabel label \"3/10\"", screen);
				Assert.Contains("m_achievementTitle label \"Private\"\n              m_achievementDescription label \"You won 5 wars.\"\n              m_achievementProgressLabel label \"5/5\"", screen);
			}
		}

		[Fact]
		public void AnAchievementReachedInAMatchPopsDown()
		{
			// hands_played starts at 999, so the first hand played in the solo match is the
			// thousandth. The 100 coins allow minimum bets.
			string folder = ServerPlayer.Returning("flipper", "{\"data.purchases.initial_purse_awarded\":true,\"data.settings.avatar_id\":\"cowboy\",\"data.purchases.gold_coins\":100,\"data.stats.hands_played\":999}");
			using (GameProcess game = new GameProcess(ServerFixture.PORT, folder))
			{
				game.WaitFor("MainMenuPanel");
				Assert.True(game.Click("MarshalModeButton"));
				game.WaitFor("m_soloButton");
				Assert.True(game.Click("m_soloButton"));
				// bet and draw: the thousandth hand played completes "Play 1000 hands"
				DateTime end = DateTime.UtcNow.AddSeconds(90);
				string screen = "";
				while (!screen.Contains("Message label \"Feat Earned: Dedicated Flipper\"") && DateTime.UtcNow < end)
				{
					game.Click("MinBetButton");
					game.Click("DeckButton");
					game.Send("wait 1");
					screen = game.Screen();
				}
				// The deadline alone ends the loop without the message, so this assertion is what
				// fails in that case.
				Assert.Contains("Message label \"Feat Earned: Dedicated Flipper\"", screen);
				Assert.Contains("MainGamePanel", screen);
				// 999 saved hands plus the one played gives 1000.
				Assert.Equal("1000", game.Pref("OFFLINE.stats.hands_played"));
			}
		}

		[Fact]
		public void SettingsKeepMusicAndSoundOffAcrossARestartAndOpenTheWebsite()
		{
			string folder;
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				// The folder is kept so the second process reuses the same PlayerPrefs file and
				// device account.
				folder = game.dataFolder;
				game.WaitFor("Enjoy!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Click("SettingsButton"));
				game.WaitFor("MusicButton texture \"BW_Music_s_SD\"");
				Assert.True(game.Click("MusicButton"));
				Assert.True(game.Click("AudioButton"));
				// Waiting for the sound-off texture shows both taps were handled. The music state
				// is checked only after the restart.
				game.WaitFor("AudioButton texture \"BW_Sound_Off_Btn_s_SD\"");
				Assert.True(game.Click("m_websiteLinkButton"));
				game.Send("wait 1");
				game.Screen();
				// Only the start of the address is checked, so any URL logged by OpenURL satisfies
				// it.
				Assert.Contains("Application.OpenURL: http", game.log);
				// leaving the panel saves the settings
				Assert.True(game.Click("BackButton"));
				game.WaitFor("MainMenuPanel");
			}
			// With the same folder, the restarted game goes straight to MainMenuPanel without the
			// first-run message.
			using (GameProcess again = new GameProcess(ServerFixture.PORT, folder))
			{
				again.WaitFor("MainMenuPanel");
				Assert.True(again.Click("SettingsButton"));
				string screen = again.WaitFor("SettingsPanel");
				Assert.Contains("MusicButton texture \"BW_Music_Off_s_SD\"", screen);
				Assert.Contains("AudioButton texture \"BW_Sound_Off_Btn_s_SD\"", screen);
				Assert.True(again.Click("m_accountsButton"));
				// Saving the settings gives no unique name, so the accounts button still asks for
				// one.
				again.WaitFor("UniqueNameEditPanel");
			}
		}

		[Fact]
		public void CreditsRollTheCreditsDataAndReturnToTheSettings()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				game.WaitFor("Enjoy!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Click("SettingsButton"));
				game.WaitFor("CreditsButton");
				Assert.True(game.Click("CreditsButton"));
				string roll = game.WaitFor("CreditsPanel");
				Assert.Contains("label \"Game Design\"", roll);
				Assert.Contains("label \"The design team\"", roll);
				Assert.Contains("SwooshTopLabel label \"A Card Game of War\"", roll);
				// when the roll ends the panel goes back to the settings, once
				game.WaitFor("SettingsPanel", 120);
				game.Send("wait 2");
				// The settings panel is still there after two more waits, so the return happened
				// once and went no further.
				Assert.Contains("SettingsPanel", game.Screen());
			}
		}

		[Fact]
		public void PromotionPanelAfterTheOldPowerUpRefundLeadsToTheShop()
		{
			// a player of an older version, holding two power-ups of the old kind
			string folder = ServerPlayer.Returning("old-player", "{\"data.purchases.initial_purse_awarded\":true,\"data.purchases.power_up_item\":0,\"data.purchases.old_power_ups\":2,\"data.purchases.gold_coins\":50}");
			using (GameProcess game = new GameProcess(ServerFixture.PORT, folder))
			{
				game.WaitFor("converted to 20 Gold Coins");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("ElviraAdPanel");
				// The flag is saved once the panel has been shown.
				Assert.Equal("1", game.Pref("OFFLINE.settings.elvira_ad_shown"));
				Assert.True(game.Click("m_buyButton"));
				// The buy button leads to the shop, where the awaited screen both lists ElviraDeck
				// and shows the balance of 70.
				Assert.Contains("ElviraDeck", game.WaitFor("m_balanceLabel label \"70\""));
			}
		}

		[Fact]
		public void AnalyticsEventsOfTheMenusReachTheLog()
		{
			using (GameProcess game = new GameProcess(ServerFixture.PORT))
			{
				game.WaitFor("Enjoy!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Click("SettingsButton"));
				game.WaitFor("MusicButton");
				Assert.True(game.Click("MusicButton"));
				// Restoring purchases adds the last awaited event. The log is read only after its
				// message appears.
				Assert.True(game.Click("m_restoreButton"));
				game.WaitFor("Your purchases have been restored.");
				string log = game.log;
				// Each line is an event raised by one step above: opening the settings, the panel
				// navigation, turning music off and the restore.
				Assert.Contains("GA: design MainMenu:Click:Options:Open", log);
				Assert.Contains("GA: design Navigate:SettingsPanel(Clone):Open", log);
				Assert.Contains("GA: design Settings:Click:Music:Off", log);
				Assert.Contains("GA: design Purchase:Restore", log);
			}
		}
	}

	internal static class SavedPrefs
	{
		// A value the game saved to its PlayerPrefs file, as text ("" when it has none).
		public static string Pref(this GameProcess game, string key)
		{
			JsonNode entry = null;
			// The running game writes this file, so a read or parse can fail. Attempts 0 to 4 are
			// caught and retried 100 ms apart; the sixth failure propagates, which includes a
			// missing file.
			for (int attempt = 0; ; attempt++)
			{
				try { entry = JsonNode.Parse(File.ReadAllText(Path.Combine(game.dataFolder, "PlayerPrefs.json")))[key]; break; }
				catch (Exception) when (attempt < 5) { System.Threading.Thread.Sleep(100); }
			}
			// A key the file does not hold gives "".
			if (entry == null) return "";
			// Each entry is an object with one type-named member, as Returning writes {"string":
			// ...}. The first member's value is returned as text, so an int 1 becomes "1", and an
			// empty object gives "".
			foreach (System.Collections.Generic.KeyValuePair<string, JsonNode> pair in entry.AsObject()) return pair.Value.ToString();
			return "";
		}
	}

	// The player's side on the game server stand-in, reached over its protocol as the SDK reaches it: accounts
	// made and values saved as an earlier run of the game would have left them.
	internal static class ServerPlayer
	{
		/// <summary>
		/// A single client is shared by every call from all tests.
		/// </summary>
		private static readonly HttpClient s_http = new HttpClient();

		/// <summary>
		/// The body is posted as JSON to /hydra/&lt;operation&gt; on the fixture's port, and the
		/// call blocks on Result. If the reply's ok is false, it throws with the whole reply, so
		/// callers never see a refused operation.
		/// </summary>
		public static JsonObject Call(string operation, JsonObject body)
		{
			HttpResponseMessage response = s_http.PostAsync("http://127.0.0.1:" + ServerFixture.PORT + "/hydra/" + operation,
				new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result;
			JsonObject reply = JsonNode.Parse(response.Content.ReadAsStringAsync().Result).AsObject();
			if (!(bool)reply["ok"]) throw new InvalidOperationException(operation + ": " + reply.ToJsonString());
			return reply;
		}

		/// <summary>
		/// Startup with an auth object, either a device or a username and password, returns the
		/// session id that later calls need.
		/// </summary>
		private static string Session(JsonObject auth)
		{
			return (string)Call("startup", new JsonObject { ["auth"] = auth })["session"];
		}

		public static void Save(string device, string values)
		{
			// Each helper opens its own session and closes it with shutdown, so no session
			// outlives the call.
			string session = Session(new JsonObject { ["device"] = device });
			Call("profile.save", new JsonObject { ["session"] = session, ["values"] = JsonNode.Parse(values) });
			Call("shutdown", new JsonObject { ["session"] = session });
		}

		// The device's account with these profile values; returns a data folder whose game logs in as that device.
		public static string Returning(string device, string values)
		{
			Save(device, values);
			// Each call makes a new temporary folder, so tests do not share prefs.
			string folder = Directory.CreateTempSubdirectory("game-").FullName;
			// The prefs file holds only the device id, in the typed form Pref reads, so the game
			// starts as that device with nothing else saved locally.
			File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), new JsonObject { ["AccountManager.DeviceId"] = new JsonObject { ["string"] = device } }.ToJsonString());
			return folder;
		}

		public static void Named(string device, string username, string password = null)
		{
			string session = Session(new JsonObject { ["device"] = device });
			Call("account.set_username", new JsonObject { ["session"] = session, ["username"] = username });
			// A password is set only when one is given. Without one, the account can only be
			// reached through its device.
			if (password != null) Call("account.set_password", new JsonObject { ["session"] = session, ["password"] = password });
			Call("shutdown", new JsonObject { ["session"] = session });
		}

		// The profile the server holds for the account of a game's data folder.
		public static JsonNode SavedProfile(string dataFolder)
		{
			JsonNode prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayerPrefs.json")));
			// The device id is read back from the folder's prefs and used to open a session for
			// the same account.
			string session = Session(new JsonObject { ["device"] = (string)prefs["AccountManager.DeviceId"]["string"] });
			// Only the root of the loaded profile is returned.
			JsonNode profile = Call("profile.load", new JsonObject { ["session"] = session })["profile"]["root"];
			Call("shutdown", new JsonObject { ["session"] = session });
			return profile;
		}

		public static void LogIn(string username, string password)
		{
			// A session is started with the username and password alone, then closed at once.
			// Success means the credentials are valid.
			string session = Session(new JsonObject { ["username"] = username, ["password"] = password });
			Call("shutdown", new JsonObject { ["session"] = session });
		}
	}
}
