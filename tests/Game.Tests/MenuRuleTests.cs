// The rules the menu jobs rest on, run in this process with the engine's player loop and no server (the
// account stays offline, as when the game plays offline): coin spending and refusals, what billing's answer
// grants, the profile's saving and loading, and the avatar lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BellesWar;
using Pelsatia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Helpers for the in-process test classes below, which advance the engine only through
	/// EngineHost.Step and all reach the same ProfileManager singleton, so they share one profile
	/// and one PlayerPrefs folder for the run.
	/// </summary>
	internal static class InProcess
	{
		/// <summary>
		/// A new folder with a "rules-" prefix under the system temp folder for each run; reading
		/// it in UseOwnDataFolder is what creates it, since a static field is set on the class's
		/// first use.
		/// </summary>
		public static readonly string dataFolder = Directory.CreateTempSubdirectory("rules-").FullName;

		// Before any test: the in-process tests keep their PlayerPrefs in a folder of this run, not one left by another.
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void UseOwnDataFolder()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", dataFolder);
		}

		// Steps the player loop until done holds (for at most 20 s; the server's answers take real time).
		public static void RunUntil(Func<bool> done)
		{
			// The deadline is wall-clock time, not frames: each pass steps one frame of 1/30 s and
			// then sleeps 1 ms, so replies arriving on other threads have time to land between
			// frames.
			DateTime end = DateTime.UtcNow.AddSeconds(20);
			while (!done() && DateTime.UtcNow < end)
			{
				EngineHost.Step(1f / 30f);
				System.Threading.Thread.Sleep(1);
			}
			// done is checked once more after the loop, so a condition met on the last step still
			// passes; a timeout fails the test through an assertion rather than an exception.
			Assert.True(done(), "the loop never got there");
		}

		// Runs a manager's Initialize(tracker, parameter, callback) to its end.
		public static void Initialize(Action<CoroutineTracker, CoroutineManager.Callback> initialize)
		{
			bool done = false;
			// The callback sets done whatever routine it receives, so this only waits for the
			// initialization to end and does not check how it ended.
			initialize(CoroutineManager.instance.CreateTracker(CoroutineManager.LogLevel.NONE), routine => done = true);
			RunUntil(() => done);
		}

		// The weapon items of the scene (the loadouts and the shop look them up).
		public static void WeaponItems()
		{
			// The check keeps repeated calls from several test classes from adding a second
			// manager object while one is registered as the instance.
			if (WeaponItemManager.instance == null)
				new GameObject("WeaponItemManager").AddComponent<WeaponItemManager>();
		}

		/// <summary>
		/// Reads and writes the gold coins in the profile directly, with none of the spending
		/// rules, so a test can set its starting purse.
		/// </summary>
		public static int coins
		{
			get { return ProfileManager.instance.GetInt(ProfileEnum.GOLD_COINS); }
			set { ProfileManager.instance.SetInt(ProfileEnum.GOLD_COINS, value); }
		}
	}

	public class CurrencyRuleTests
	{
		/// <summary>
		/// Turns SpendCoins' four callbacks into one word and steps the loop until any of them
		/// fires; if none fires within 20 s RunUntil fails the test.
		/// </summary>
		private static string Spend(int amount, CurrencyManager.CurrencyTypeEnum type = CurrencyManager.CurrencyTypeEnum.GOLD)
		{
			string result = null;
			CurrencyManager.CurrencyPurchaseArgs args = new CurrencyManager.CurrencyPurchaseArgs();
			args.currencyType = type;
			args.amount = amount;
			args.onAccountAccessError = () => result = "account";
			args.onInsufficientFunds = () => result = "insufficient";
			args.onPurchaseFailure = () => result = "failure";
			args.onPurchaseSuccess = () => result = "success";
			CurrencyManager.instance.SpendCoins(args);
			InProcess.RunUntil(() => result != null);
			return result;
		}

		[Fact]
		public void SpendingTakesCoinsOnlyWhenThePurseHoldsEnoughGold()
		{
			InProcess.coins = 100;
			// 101 against a purse of 100 is refused and leaves 100; a currency type of NONE is
			// refused as insufficient even for 10 coins the purse holds; 100 then spends the whole
			// purse, leaving 0.
			Assert.Equal("insufficient", Spend(101));
			Assert.Equal(100, InProcess.coins);
			Assert.Equal("insufficient", Spend(10, CurrencyManager.CurrencyTypeEnum.NONE));
			Assert.Equal(100, InProcess.coins);
			Assert.Equal("success", Spend(100));
			Assert.Equal(0, InProcess.coins);
		}

		[Fact]
		public void RefundsAddToThePurseWhichNeverGoesBelowZero()
		{
			InProcess.coins = 30;
			CurrencyManager.instance.RefundCoins(20);
			// The refund may land on a later frame, so the test waits for 30 + 20 = 50 rather than
			// reading the purse at once.
			InProcess.RunUntil(() => InProcess.coins == 50);
			// A refund of -80 from 50 would give -30; the wait is for any change from 50, and the
			// assertion then finds the purse held at 0.
			CurrencyManager.instance.RefundCoins(-80);
			InProcess.RunUntil(() => InProcess.coins != 50);
			Assert.Equal(0, InProcess.coins);
		}
	}

	public class PurchaseRuleTests
	{
		private static void BillingReady()
		{
			// the shop's items come through the weapon items of the scene (power-ups by store id)
			InProcess.WeaponItems();
			// Initialize is skipped once the flag is set, since both billing tests use the same
			// singleton manager.
			if (!PurchaseManager.instance.m_initializeDone)
				InProcess.Initialize((tracker, callback) => PurchaseManager.instance.Initialize(tracker, null, callback));
			// billing reports ready a frame later
			InProcess.RunUntil(() => PurchaseManager.instance.m_initializeDone);
		}

		private static CoinPurchasableItem ElviraDeck()
		{
			// A new item for each call, so one attempt leaves no state on the item the next uses;
			// with a price of 500, a purse of 499 is one short and 500 is exactly enough.
			return new CoinPurchasableItem { m_name = "Elvira Deck", m_id = "com.pelsatia.belleswar.deck.elvira", m_price = 500, m_maxAmount = 1, m_mode = PurchaseMode.UNLOCK, m_profileEntry = ProfileEnum.ELVIRA_DECK };
		}

		[Fact]
		public void ItemsForCoinsAreGrantedOnlyWhenPaidAndRefusedWithoutEnough()
		{
			// The deck is set locked first, so the test starts from the same state whatever the
			// shared profile holds.
			ProfileManager.instance.SetBool(ProfileEnum.ELVIRA_DECK, false);
			InProcess.coins = 499;
			CoinPurchasableItem bought = null;
			CoinPurchaseFailReason? refused = null;
			// The wait ends on whichever callback fires; a refusal for lack of funds must leave
			// both the deck flag and the purse of 499 as they were.
			PurchaseManager.instance.BeginCoinPurchase(ElviraDeck(), item => bought = item, (item, reason) => refused = reason);
			InProcess.RunUntil(() => bought != null || refused != null);
			Assert.Equal(CoinPurchaseFailReason.NOT_ENOUGH_FUNDS, refused);
			Assert.False(ProfileManager.instance.GetBool(ProfileEnum.ELVIRA_DECK));
			Assert.Equal(499, InProcess.coins);

			InProcess.coins = 500;
			refused = null;
			PurchaseManager.instance.BeginCoinPurchase(ElviraDeck(), item => bought = item, (item, reason) => refused = reason);
			InProcess.RunUntil(() => bought != null || refused != null);
			Assert.Null(refused);
			Assert.True(ProfileManager.instance.GetBool(ProfileEnum.ELVIRA_DECK));
			// The full price of 500 comes out of a purse of 500, leaving 0, and the deck flag is
			// now set in the profile.
			Assert.Equal(0, InProcess.coins);
		}

		[Fact]
		public void AnUnpaidBillingPurchaseGrantsNothingAndLetsTheNextOneStart()
		{
			BillingReady();
			InProcess.coins = 10;
			// FIRST_PURCHASE is cleared here so the end of the test can show that failed billing
			// attempts never set it.
			ProfileManager.instance.SetBool(ProfileEnum.FIRST_PURCHASE, false);
			PurchasableItem pack = PurchaseManager.instance.GetItemById("com.pelsatia.belleswar.currency.opt1");
			Assert.NotNull(pack);

			// Two attempts in a row show a failure frees the manager: purchaseAlreadyInProgress is
			// true right after BeginPurchase and false once the failure callback has run, with the
			// state back at BASE.
			for (int attempt = 0; attempt < 2; attempt++)
			{
				PurchasableItem failed = null;
				PurchaseManager.instance.BeginPurchase(pack, item => Assert.Fail("paid without a store"), item => failed = item);
				Assert.True(PurchaseManager.instance.purchaseAlreadyInProgress);
				InProcess.RunUntil(() => failed != null);
				Assert.False(PurchaseManager.instance.purchaseAlreadyInProgress);
				Assert.Equal(PurchaseManagerState.BASE, PurchaseManager.instance.GetCurrentState());
			}
			Assert.Equal(10, InProcess.coins);
			Assert.False(ProfileManager.instance.GetBool(ProfileEnum.FIRST_PURCHASE));
			Assert.Equal(0, PurchaseManager.instance.GetItemCount(pack));
		}

		[Fact]
		public void APaidBillingPurchaseIsRecordedAsTheFirstPurchase()
		{
			BillingReady();
			ProfileManager.instance.SetBool(ProfileEnum.FIRST_PURCHASE, false);
			PurchasableItem slot = PurchaseManager.instance.GetItemById("com.pelsatia.belleswar.powerup.slot");
			// testStore stands in for the store, and answering true for every item makes billing
			// report payment; the finally clears it so the other billing test, which needs the
			// purchase to fail, is not affected.
			Unibiller.testStore = item => true;
			try
			{
				PurchasableItem paid = null;
				PurchaseManager.instance.BeginPurchase(slot, item => paid = item, item => Assert.Fail("refused by a paying store"));
				InProcess.RunUntil(() => paid != null);
			}
			finally
			{
				Unibiller.testStore = null;
			}
			Assert.True(ProfileManager.instance.GetBool(ProfileEnum.FIRST_PURCHASE));
			Assert.Equal(PurchaseManagerState.PURCHASE_SUCCESS, PurchaseManager.instance.GetCurrentState());
			Assert.Equal(1, PurchaseManager.instance.GetItemCount(slot));
			// The state is put back to BASE so later tests on the shared manager do not start at
			// PURCHASE_SUCCESS.
			PurchaseManager.instance.SetCurrentState(PurchaseManagerState.BASE);
		}
	}

	public class ProfileRuleTests
	{
		/// <summary>
		/// Builds a one-stat section keyed "rules", so the entry's cache key is
		/// "&lt;prefix&gt;.rules.&lt;key&gt;", which the PlayerPrefs reads below check; Initialize
		/// must accept the pair before the entry can be set up.
		/// </summary>
		private static ProfileEntry Entry(ProfileStat.Type type, string key, string fallback)
		{
			ProfileStat stat = new ProfileStat { m_enum = ProfileEnum.WINS, m_type = type, m_key = key, m_strDefault = fallback };
			ProfileSection section = new ProfileSection { m_enum = ProfileSection.Enum.STATISTIC, m_key = "rules", m_stats = new[] { stat } };
			ProfileEntry entry = new ProfileEntry();
			Assert.True(entry.Initialize(section, stat));
			return entry;
		}

		[Fact]
		public void AnEntryTakesTheServerValueElseItsCacheElseItsDefault()
		{
			bool modified, defaulted;
			ProfileEntry entry = Entry(ProfileStat.Type.INTEGER, "count", "4");

			// With no server value and nothing cached under TEST.rules.count yet, the default text
			// "4" is parsed and defaulted is true.
			entry.Setup("TEST", null, out modified, out defaulted);
			Assert.Equal(4, entry.integerValue);
			Assert.True(defaulted);

			// A server value given as an Int64 is taken, defaulted is false, and the value is also
			// written to the cache key.
			entry.Setup("TEST", (Int64)7, out modified, out defaulted);
			Assert.Equal(7, entry.integerValue);
			Assert.False(defaulted);
			Assert.Equal(7, PlayerPrefs.GetInt("TEST.rules.count"));

			// offline, a missing server value is read from the cache
			ProfileEntry again = Entry(ProfileStat.Type.INTEGER, "count", "4");
			again.Setup("TEST", null, out modified, out defaulted);
			Assert.Equal(7, again.integerValue);
			Assert.False(defaulted);

			// a server value of the wrong type is not taken: the cache, else the default
			again.Setup("TEST", "seven", out modified, out defaulted);
			Assert.Equal(7, again.integerValue);
			// For a boolean the text "no" is also the wrong type, and with nothing cached under
			// TEST.rules.flag yet the default "true" is parsed.
			ProfileEntry flag = Entry(ProfileStat.Type.BOOLEAN, "flag", "true");
			flag.Setup("TEST", "no", out modified, out defaulted);
			Assert.True(flag.booleanValue);
			Assert.True(defaulted);

			// A real false is taken and cached as the integer 0.
			flag.Setup("TEST", false, out modified, out defaulted);
			Assert.False(flag.booleanValue);
			Assert.Equal(0, PlayerPrefs.GetInt("TEST.rules.flag"));
		}

		[Fact]
		public void SavedValuesGoUnderTheirOfflineKeysAndLoadBack()
		{
			// offline, the profile is set up from the local cache
			ProfileManager.instance.Initialize();
			ProfileManager.instance.SetInt(ProfileEnum.GOLD_COINS, 4321);
			ProfileManager.instance.SetBool(ProfileEnum.MUSIC_ON, false);
			ProfileManager.instance.SetString(ProfileEnum.AVATAR_ID, "eva");
			ProfileManager.instance.Save();

			// Offline keys are "OFFLINE.<section>.<stat>": coins sit in the purchases section,
			// music and avatar in settings; music_on is read with a default of 1, so a missing key
			// could not pass as false.
			Assert.Equal(4321, PlayerPrefs.GetInt("OFFLINE.purchases.gold_coins"));
			Assert.Equal(0, PlayerPrefs.GetInt("OFFLINE.settings.music_on", 1));
			Assert.Equal("eva", PlayerPrefs.GetString("OFFLINE.settings.avatar_id"));

			// Changing the cache directly and calling Initialize again shows the profile is read
			// back from PlayerPrefs: the coins come back as 77, not 4321.
			PlayerPrefs.SetInt("OFFLINE.purchases.gold_coins", 77);
			ProfileManager.instance.Initialize();
			Assert.Equal(77, ProfileManager.instance.GetInt(ProfileEnum.GOLD_COINS));
			Assert.False(ProfileManager.instance.GetBool(ProfileEnum.MUSIC_ON));
			Assert.Equal("eva", ProfileManager.instance.GetString(ProfileEnum.AVATAR_ID));
			// Music is switched back on because the profile singleton is shared by the other tests
			// of the run.
			ProfileManager.instance.SetBool(ProfileEnum.MUSIC_ON, true);
		}
	}

	public class AvatarRuleTests
	{
		[Fact]
		public void AvatarListsSplitByLockingAndLeaveHiddenOnesOut()
		{
			// The avatar lists come from the manager's own data after this Initialize; the test
			// only checks ids it expects there.
			InProcess.Initialize((tracker, callback) => AvatarManager.instance.Initialize(tracker, null, callback));
			List<string> unlocked = AvatarManager.instance.GetAllUnlockedAvatars().Select(a => a.id).ToList();
			List<string> locked = AvatarManager.instance.GetLockedAvatars().Select(a => a.id).ToList();

			Assert.Contains("cowboy", unlocked);
			Assert.Contains("gambler", unlocked);
			Assert.DoesNotContain("york", unlocked);
			Assert.Contains("york", locked);
			Assert.DoesNotContain("cowboy", locked);
			// hidden until earned: not offered among the locked ones
			Assert.DoesNotContain("elvira", locked);
			Assert.DoesNotContain("elvira", unlocked);
			Assert.Empty(AvatarManager.instance.GetPurchaseAvatars().Where(a => unlocked.Contains(a.id)));

			Assert.Contains(AvatarManager.instance.GetRandomAvatarId(), unlocked);
			Assert.Equal("elvira", AvatarManager.instance.GetAvatarByAchievement("elvira-deck").id);
			// An unknown id gives the very same image as cowboy, so a missing avatar falls back to
			// that one.
			Assert.Same(AvatarManager.instance.GetAvatarImageById("cowboy"), AvatarManager.instance.GetAvatarImageById("nobody"));
		}
	}
	// The pop-down of an achievement reached in a match, through the path the code takes: the match's profile
	// save reloads the account's progress from the server, which announces what became complete on the panel
	// that the game and results scenes give AchievementManager.Init.
	public class AchievementPopdownTests : IClassFixture<ServerFixture>
	{
		[Fact]
		public void AnAchievementCompletedBySavedProgressPopsDown()
		{
			InProcess.Initialize((tracker, callback) => AchievementManager.instance.Initialize(tracker, null, callback));
			InProcess.Initialize((tracker, callback) => AccountManager.instance.Initialize(tracker, null, callback));
			try
			{
				// Achievements need the registered user that the account's sign-in to the
				// fixture's server provides, so the loop is stepped until that answer has arrived.
				InProcess.RunUntil(() => AchievementManager.instance.registeredUser != null);
				GameObject popdown = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UIPanels/Common/AchievementPopdownPanel"));
				AchievementPanel panel = popdown.GetComponent<AchievementPanel>();
				panel.Initialize();
				AchievementManager.instance.Init(panel);

				bool saved = false;
				// 999 hands puts the progress at 999/1000 = 0.999, just under complete; the test
				// waits for that save and for the progress to come back above 0.99, so a pop-down
				// seen later belongs to the thousandth hand alone.
				ProfileManager.instance.SetInt(ProfileEnum.HANDS_PLAYED, 999);
				ProfileManager.instance.Save(ok => saved = ok);
				InProcess.RunUntil(() => saved);
				InProcess.RunUntil(() => AchievementManager.instance.registeredUser.GetItemId("dedicated-flipper").progress > 0.99f);
				// At 999 the achievement is not complete and the panel's message is still empty; a
				// null text counts as empty.
				Assert.Equal("", panel.m_panelMessage.text ?? "");

				// the thousandth hand drawn, as DrawInputState counts it
				ProfileManager.instance.IncrementInt(ProfileEnum.HANDS_PLAYED);
				ProfileManager.instance.Save();
				InProcess.RunUntil(() => (panel.m_panelMessage.text ?? "").Contains("Dedicated Flipper"));
				Assert.True(AchievementManager.instance.IsAchievementComplete("dedicated-flipper"));
				// An achievement the hand count does not touch stays incomplete.
				Assert.False(AchievementManager.instance.IsAchievementComplete("novice-strategist"));
			}
			finally
			{
				// ShutdownHydra runs in finally so the server connection made for this test does
				// not outlive it, even when an assertion fails.
				AccountManager.instance.ShutdownHydra();
			}
		}

		[Fact]
		public void QueuedAchievementsPopDownOneAfterAnother()
		{
			AchievementPanel panel = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UIPanels/Common/AchievementPopdownPanel"))).GetComponent<AchievementPanel>();
			panel.Initialize();
			// Both messages are queued at once; after 60 steps of 1/30 s, two seconds of frames,
			// the first is still showing, so the second waits for it to leave rather than
			// replacing it.
			panel.DisplayAchievement(null, "Feat Earned: Target Practice");
			panel.DisplayAchievement(null, "Feat Earned: Veteran Shooter");
			InProcess.RunUntil(() => panel.m_panelMessage.text == "Feat Earned: Target Practice");
			for (int frame = 0; frame < 60; frame++) EngineHost.Step(1f / 30f);
			Assert.Equal("Feat Earned: Target Practice", panel.m_panelMessage.text);
			InProcess.RunUntil(() => panel.m_panelMessage.text == "Feat Earned: Veteran Shooter");
		}
	}
	// The recovery code (no panel of the game asks for one; AccountManager offers it): issued by an account,
	// redeemed once on a device to bring that account there.
	public class AccountRecoveryTests : IClassFixture<ServerFixture>
	{
		/// <summary>
		/// Folds the five callbacks of an account edit into "ok:" plus the returned text, "blank"
		/// or "fail"; the three kinds of failure are not told apart.
		/// </summary>
		private static string Edit(Action<AccountValueEditArgs> call, string value = null)
		{
			string result = null;
			AccountValueEditArgs args = new AccountValueEditArgs();
			args.value = value;
			args.onResultSuccess = text => result = "ok:" + text;
			args.onResultFailure = text => result = "fail";
			args.onHydraError = text => result = "fail";
			args.onHydraLoggedOut = text => result = "fail";
			args.onValueBlank = text => result = "blank";
			call(args);
			InProcess.RunUntil(() => result != null);
			return result;
		}

		[Fact]
		public void ARecoveryCodeBringsItsAccountBackOnce()
		{
			InProcess.Initialize((tracker, callback) => AccountManager.instance.Initialize(tracker, null, callback));
			try
			{
				// After Initialize signs in on the fixture's server, authenticationId is this
				// device's account; it must not be empty before a code is requested.
				string mine = AccountManager.instance.authenticationId;
				Assert.False(string.IsNullOrEmpty(mine));
				string issued = Edit(args => AccountManager.instance.RequestRecoveryCode(args));
				Assert.StartsWith("ok:", issued);
				// Substring(3) drops the "ok:" prefix, leaving the code as the server issued it.
				string code = issued.Substring(3);

				// A second account is made on the fixture's server, and switching to it changes
				// authenticationId, so bringing the first account back by code can be seen.
				ServerPlayer.Named("recovery-other", "Elsewhere", "pw3");
				Assert.StartsWith("ok:", Edit(args => AccountManager.instance.SwitchAccount("Elsewhere", "pw3", args)));
				Assert.NotEqual(mine, AccountManager.instance.authenticationId);

				// A value of one space gets the blank answer, not a failure.
				Assert.Equal("blank", Edit(args => AccountManager.instance.SubmitRecoveryCode(args), " "));
				Assert.StartsWith("ok:", Edit(args => AccountManager.instance.SubmitRecoveryCode(args), code));
				Assert.Equal(mine, AccountManager.instance.authenticationId);

				Assert.StartsWith("ok:", Edit(args => AccountManager.instance.SwitchAccount("Elsewhere", "pw3", args)));
				// After switching to the other account again, the same code is refused and the id
				// stays that account's: a used code does not work twice.
				Assert.Equal("fail", Edit(args => AccountManager.instance.SubmitRecoveryCode(args), code));
				Assert.NotEqual(mine, AccountManager.instance.authenticationId);
			}
			finally
			{
				AccountManager.instance.ShutdownHydra();
			}
		}
	}
}
