// The rules the single-player match rests on, run in this process on the project's classes: how cards compare
// and score, the deal, taking cards, weapon cooldowns, scoring and the marshal rating, how two weapon actions
// resolve, a loadout sent as parameters, and the lives a match uses up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pelsatia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameRuleTests : IDisposable
	{
		private readonly GameObject m_sceneController;

		// The players are made as the stress-test scene makes them: without a game scene its bet hooks are
		// skipped, and a drawn card finds an empty "SceneController" (no card sounds) and the panels' updater.
		public GameRuleTests()
		{
			InProcess.WeaponItems();
			if (PanelManager.instance.GetComponent<PanelUpdater>() == null)
				PanelManager.instance.gameObject.AddComponent<PanelUpdater>();
			WeaponAnimation.m_stressTestScene = true;
			m_sceneController = new GameObject("SceneController");
		}

		public void Dispose()
		{
			WeaponAnimation.m_stressTestScene = false;
			UnityEngine.Object.Destroy(m_sceneController);
		}

		private static Player[] Deal(int seed)
		{
			WeaponLoadOut ai = new WeaponLoadOut(WeaponLoadOut.InitMethod.AI);
			CardDeck deck = new CardDeck();
			Player player = new Player(seed, Player.Who.PLAYER, deck, ai, ai);
			Player opponent = new Player(seed, Player.Who.OPPONENT, deck, ai, ai);
			deck.DealCards(seed, player, opponent);
			return new[] { player, opponent };
		}

		private static List<string> DrawAll(Player player)
		{
			List<string> cards = new List<string>();
			for (Card card = player.DrawCard(); card != null; card = player.DrawCard())
				cards.Add(card.suit + " " + card.cardValue);
			return cards;
		}

		// Aces are high and a joker higher still; faces and the ace score more than their rank.
		[Fact]
		public void TheHigherCardWinsTheHandAndFacesScoreMore()
		{
			Card two = new Card(1, Card.Suit.CLUBS), ten = new Card(9, Card.Suit.HEARTS), jack = new Card(10, Card.Suit.SPADES);
			Card king = new Card(12, Card.Suit.DIAMONDS), ace = new Card(0, Card.Suit.CLUBS), joker = new Card(Card.JOKER_VALUE, Card.Suit.JOKER_LEFT);
			Assert.Equal(new[] { 0, 8, 9, 11, 12, 13 }, new[] { two, ten, jack, king, ace, joker }.Select(c => c.GetPoints()));
			Assert.Equal(new[] { 2, 10, 15, 25, 30, 50 }, new[] { two, ten, jack, king, ace, joker }.Select(c => c.GetScore()));

			Assert.Equal(CardDeck.Result.PLAYER, CardDeck.GetDrawResult(ace.GetPoints(), king.GetPoints()));
			Assert.Equal(CardDeck.Result.OPPONENT_AI, CardDeck.GetDrawResult(two.GetPoints(), ten.GetPoints()));
		}

		// Both sides deal with the shared seed, so the same seed must give the same deal on both devices.
		[Fact]
		public void ADealSplitsTheWholeDeckAndTheSameSeedDealsAlike()
		{
			Player[] first = Deal(1234);
			List<string> mine = DrawAll(first[0]), theirs = DrawAll(first[1]);
			Assert.Equal(CardDeck.CARD_COUNT / 2, mine.Count);
			Assert.Equal(CardDeck.CARD_COUNT / 2, theirs.Count);
			Assert.Equal(CardDeck.CARD_COUNT, mine.Concat(theirs).Distinct().Count());

			Player[] again = Deal(1234);
			Assert.Equal(mine, DrawAll(again[0]));
			Assert.Equal(theirs, DrawAll(again[1]));
			Assert.NotEqual(mine, DrawAll(Deal(4321)[0]));
		}

		// The winner takes both played cards, but a card set for reuse stays in play; taken cards come back
		// shuffled into the draw pile once it runs out.
		[Fact]
		public void TheWinnerTakesThePlayedCardsButNotOneKeptForReuse()
		{
			Player[] players = Deal(7);
			Player winner = players[0], loser = players[1];
			winner.DrawCard();
			Card kept = loser.DrawCard();
			loser.SetCardReuse();
			Assert.Single(winner.TakeCards().Cast<Card>());
			Assert.Empty(winner.TakeOpponentCards(loser));
			Assert.Same(kept, loser.GetPlayCard());

			loser.ProcessReuseAndCooldowns();
			Assert.False(loser.reuseCard);
			Assert.Same(kept, winner.TakeOpponentCards(loser)[0]);
			Assert.Equal(0, loser.PileCount(Player.Pile.PLAY));

			Assert.Equal(28, winner.CardCount());
			while (winner.PileCount(Player.Pile.DRAW) > 0)
			{
				winner.DrawCard();
				winner.TakeCards();
			}
			Assert.NotNull(winner.DrawCard());
			Assert.Equal(27, winner.PileCount(Player.Pile.DRAW));
			Assert.Equal(0, winner.PileCount(Player.Pile.TAKE));
		}

		// A fired weapon uses up a shot and is out for its loadout's cooldown, counted down once a hand; Dead Man's
		// Hand resets the local player's cooldowns and tells the weapon buttons.
		[Fact]
		public void AFiredWeaponWaitsOutItsCooldown()
		{
			Player player = Deal(3)[0];
			List<int> gunCooldowns = new List<int>();
			player.BroadcastRefreshGun += (who, count, cooldown, max) => gunCooldowns.Add(cooldown);
			player.BroadcastRefreshKnife += (who, count, cooldown, max) => { };
			Assert.Equal(1, player.primaryCooldownMax);
			Assert.True(player.primaryAvailable);
			int shots = player.primaryCount;

			player.DecrementAttack();
			Assert.Equal(shots - 1, player.primaryCount);
			Assert.False(player.primaryAvailable);
			Assert.True(player.secondaryAvailable);
			player.ProcessReuseAndCooldowns();
			Assert.True(player.primaryAvailable);

			player.DecrementAttack();
			player.DecrementDefense();
			player.ResetWeapons();
			Assert.True(player.primaryAvailable);
			Assert.True(player.secondaryAvailable);
			Assert.Equal(new[] { 1, 0, 1, 0 }, gunCooldowns);
		}

		// A score never drops below zero; a weapon's win counts in the local player's profile only; wars won
		// count by their depth in the marshal rating.
		[Fact]
		public void ScoresAndWeaponWinsAddUpToTheMarshalRating()
		{
			Player[] players = Deal(5);
			Player player = players[0], opponent = players[1];
			player.AddScore(30, GameResultIndex.TOTAL_POINTS);
			player.AddScore(-50, GameResultIndex.TOTAL_POINTS);
			Assert.Equal(0, player.score);

			int usedGun = ProfileManager.instance.GetInt(ProfileEnum.USED_GUN);
			int beatKnife = ProfileManager.instance.GetInt(ProfileEnum.BEAT_KNIFE);
			int warWins = ProfileManager.instance.GetInt(ProfileEnum.WAR_WINS);
			player.RecordWeaponUsed(GameResultIndex.PRIMARY_BEAT_SECONDARY);
			opponent.RecordWeaponUsed(GameResultIndex.PRIMARY_BEAT_SECONDARY);
			player.AddScore(40, GameResultIndex.DOUBLE_WAR_WINS);
			Assert.Equal(usedGun + 1, ProfileManager.instance.GetInt(ProfileEnum.USED_GUN));
			Assert.Equal(beatKnife + 1, ProfileManager.instance.GetInt(ProfileEnum.BEAT_KNIFE));
			Assert.Equal(warWins + 2, ProfileManager.instance.GetInt(ProfileEnum.WAR_WINS));
			Assert.Equal(1, player.GetGameResult(GameResultIndex.PRIMARY_BEAT_SECONDARY));
			Assert.Equal(40, player.score);

			// two hands 2 x 2.5, one gun 8, a double war 2 x 10, the win 25, and the cards shot: an ace (15)
			// and a two (2), averaged per card
			player.IncrementHandsPlayed();
			player.IncrementHandsPlayed();
			player.AddPrimaryActionCard(Card.CardType.ACE);
			player.AddPrimaryActionCard(Card.CardType.BLACK, 1);
			player.SetGameResult(PlayerGameResult.WIN);
			Assert.Equal(5 + 8 + 20 + 25 + 15 / 2 + 2 / 2, player.GetMarshalRating());

			// the rating reads with a period whatever the device's number format
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try { Assert.Equal("2.000", ((ProfileManager)ProfileManager.instance).ConvertRatingToDecimalString(540, true)); }
			finally { CultureInfo.CurrentCulture = culture; }
		}

		// Against a pass any weapon succeeds; otherwise the faster succeeds; a tie offline goes to the local
		// player.
		[Fact]
		public void TheFasterWeaponWinsAndATieOfflineGoesToTheLocalPlayer()
		{
			Player[] players = Deal(9);
			Player player = players[0], opponent = players[1];
			WeaponActionLogic gun = WeaponActionLogic.CreatePlayerAction(Player.Action.PRIMARY, 2f, player);
			WeaponActionLogic knife = WeaponActionLogic.CreatePlayerAction(Player.Action.SECONDARY, 1f, opponent);
			WeaponActionLogic pass = WeaponActionLogic.CreatePlayerAction(Player.Action.PASS, 0f, opponent);

			gun.SetResult(pass);
			Assert.Equal(WeaponResult.SUCCESS, gun.actionResult);
			Assert.Equal(GameResultIndex.PRIMARY_USED, gun.actionResultIndex);
			gun.SetResult(knife);
			knife.SetResult(gun);
			Assert.Equal(WeaponResult.FAILURE, gun.actionResult);
			Assert.Equal(GameResultIndex.NONE, gun.actionResultIndex);
			Assert.Equal(WeaponResult.SUCCESS, knife.actionResult);
			Assert.Equal(GameResultIndex.SECONDARY_BEAT_PRIMARY, knife.actionResultIndex);

			GameObject network = new GameObject("NetworkManager");
			network.AddComponent<NetworkView>();
			try
			{
				AppMonoManagerBase<GlobalManager>.instance.NoNetworking();
				WeaponActionLogic theirGun = WeaponActionLogic.CreatePlayerAction(Player.Action.PRIMARY, 1f, opponent);
				knife = WeaponActionLogic.CreatePlayerAction(Player.Action.SECONDARY, 1f, player);
				knife.SetResult(theirGun);
				theirGun.SetResult(knife);
				Assert.Equal(WeaponResult.SUCCESS, knife.actionResult);
				Assert.Equal(WeaponResult.FAILURE, theirGun.actionResult);
			}
			finally
			{
				UnityEngine.Object.Destroy(AppMonoManagerBase<GlobalManager>.instance.gameObject);
				UnityEngine.Object.Destroy(network);
			}
		}

		// The peer's loadout arrives as parameter text; a power-up doubles only its own weapon's count, and an
		// unknown power-up name leaves none. (The deck is left out: it needs the deck bundles loaded.)
		[Fact]
		public void ALoadOutSentAsParametersComesBackWithItsPowerup()
		{
			Parameters sent = new Parameters();
			sent.AddString("loadAttack", PrimaryWeapon.LASSO.ToString());
			sent.AddString("loadDefend", SecondaryWeapon.KNIFE.ToString());
			sent.AddString("loadPowerUp", WeaponPowerup.DOUBLE_DEFEND.ToString());
			WeaponLoadOut loadOut = new WeaponLoadOut(new Parameters(sent.ToData()));
			Assert.Equal(PrimaryWeapon.LASSO, loadOut.currentPrimary);
			Assert.Equal(WeaponPowerup.DOUBLE_DEFEND, loadOut.currentPowerup);
			Assert.Equal(3, loadOut.initialPrimaryCount);
			Assert.Equal(10, loadOut.initialSecondaryCount);
			Assert.Equal(2, loadOut.primaryCooldown);

			WeaponLoadOut unknown = new WeaponLoadOut(new Parameters("loadAttack=GUN|loadDefend=KNIFE|loadPowerUp=TRIPLE"));
			Assert.Equal(WeaponPowerup.NONE, unknown.currentPowerup);
			Assert.Equal(5, unknown.initialSecondaryCount);
		}

		// A match uses a life and starts the refill clock when the lives drop below the maximum; one life
		// comes back each refill interval, and none is used when none is left.
		[Fact]
		public void AMatchUsesALifeAndLivesComeBackEachInterval()
		{
			InProcess.Initialize((tracker, callback) => ConfigManager.instance.Initialize(tracker, null, callback));
			TimeSpan interval = TimeSpan.FromSeconds(ConfigManager.instance.gameConfig.m_livesRefillTime);
			int maximum = ConfigManager.instance.gameConfig.m_livesMaximum;
			ProfileManager.instance.SetInt(ProfileEnum.LIVES, maximum);
			Assert.Equal(TimeSpan.Zero, ConfigManager.instance.nextLivesRefill);

			ConfigManager.instance.DecrementLives();
			Assert.Equal(maximum - 1, ProfileManager.instance.GetInt(ProfileEnum.LIVES));
			Assert.InRange(ConfigManager.instance.nextLivesRefill, interval - TimeSpan.FromMinutes(1), interval);

			ProfileManager.instance.SetInt(ProfileEnum.LIVES, 1);
			ProfileManager.instance.SetUtcTime(ProfileEnum.LIVES_REFILL_TIME, DateTime.UtcNow - interval * 2.5);
			ConfigManager.instance.DecrementLives();
			Assert.Equal(2, ProfileManager.instance.GetInt(ProfileEnum.LIVES));
			Assert.InRange(ConfigManager.instance.nextLivesRefill, interval * 0.4, interval * 0.6);

			ProfileManager.instance.SetInt(ProfileEnum.LIVES, 0);
			ProfileManager.instance.SetUtcTime(ProfileEnum.LIVES_REFILL_TIME, DateTime.UtcNow);
			ConfigManager.instance.DecrementLives();
			Assert.Equal(0, ProfileManager.instance.GetInt(ProfileEnum.LIVES));
			ProfileManager.instance.SetInt(ProfileEnum.LIVES, maximum);
		}
	}
}
