/*
 * Tracks one side of a card game: three card piles (draw, play, take), weapon charges with
 * cooldowns, and per-game counters that feed a score and a rating. Cards leave the draw pile for
 * the play pile through DrawCard and DrawWar, and go from play piles to a take pile through
 * TakeCards and TakeOpponentCards. When the draw pile runs out, the take pile is fed back into it
 * in random order. AddScore changes the score and the stat counters; for the PLAYER side it also
 * bumps profile counters, and it saves the profile on each call. DecrementAttack and
 * DecrementDefense start a cooldown that ProcessReuseAndCooldowns counts down, and the weapon UI
 * delegates fire only for the PLAYER side.
 */
using UnityEngine;
using System;
using System.Collections;
using Pelsatia;

public class Player
{
#region public constants

	public enum Action
	{
		NONE,
		PASS,
		PRIMARY,
		SECONDARY
	}

	/// <summary>
	/// Selects which side this instance is; several methods update profile data or fire UI refresh
	/// delegates only for PLAYER, and InitData mirrors the screen positions for OPPONENT.
	/// </summary>
	public enum Who
	{
		PLAYER,
		OPPONENT
	}

#endregion

#region private constants

	// Play position values
	const float PLAY_X = -40.0f;
	/// <summary>
	/// Player-side play pile anchor; the opponent uses both values negated, so the two play piles
	/// sit mirrored around the origin.
	/// </summary>
	const float PLAY_Y = -115.0f;

	// Card values
	const int CARD_02_VALUE = 2;
	const int CARD_03_VALUE = 3;
	const int CARD_04_VALUE = 4;
	const int CARD_05_VALUE = 5;
	const int CARD_06_VALUE = 6;
	const int CARD_07_VALUE = 7;
	const int CARD_08_VALUE = 8;
	const int CARD_09_VALUE = 9;
	const int CARD_10_VALUE = 10;
	/// <summary>
	/// CARD_JA_VALUE, CARD_QU_VALUE and CARD_KI_VALUE also serve as array indices 11, 12 and 13 in
	/// IncrementCardArray, where those slots hold king, ace and joker counts.
	/// </summary>
	const int CARD_JA_VALUE = 11;
	const int CARD_QU_VALUE = 12;
	const int CARD_KI_VALUE = 13;
	const int CARD_AC_VALUE = 15;
	const int CARD_JK_VALUE = 20;

	// Game end multiplier values
	const float HAND_MULT = 2.5f;
	/// <summary>
	/// Together with HAND_MULT above, these weight the counters summed in GetMarshalRating;
	/// GAME_MULT is added once, and only on a WIN.
	/// </summary>
	const float GUN_MULT = 8.0f;
	const float KNIFE_MULT = 8.0f;
	const float WAR_MULT = 10.0f;
	const float GAME_MULT = 25.0f;
	/// <summary>
	/// isOutOfHands turns true once handsPlayed reaches this count.
	/// </summary>
	const int MAX_HANDS = 10;

	//Delegates
	public Func<GameObject> RequestScoreLabelObject = null;

	/// <summary>
	/// Invoked by AddScore with the clamped new total and may stay null; RequestScoreLabelObject
	/// above is called without a null check by pointsFinalPosition, so it must be set before that
	/// property is read.
	/// </summary>
	public Action<Player.Who, int> BroadcastAddScore;

	/// <summary>
	/// Called with side, remaining charges, current cooldown and maximum cooldown, so a display can
	/// show both charges left and cooldown progress; fired only for the PLAYER side.
	/// </summary>
	public Action<Player.Who, int, int, int> BroadcastRefreshGun;
	public Action<Player.Who, int, int, int> BroadcastRefreshKnife;

#endregion

#region private members

	/// <summary>
	/// Filled from the bet and ready state events through SetBetAmount and read back by
	/// GetBetAmount.
	/// </summary>
	int m_betAmount;
	Who m_who;
	SimpleRand m_random;
	/// <summary>
	/// Draw pile cards are taken from the end; the last play pile element is the face-up top card;
	/// the take pile holds won cards until it refills the draw pile.
	/// </summary>
	ArrayList m_drawPile;
	ArrayList m_playPile;
	ArrayList m_takePile;
	Vector3 m_drawPosition;
	Vector3 m_playPosition;
	Vector3 m_takePosition;
	GlobalManager m_globalManager;
	/// <summary>
	/// Horizontal offset from playPosition used by pointsInitialSWPosition.
	/// </summary>
	float m_pointsInitialPosOffset;
	String[] m_animPaths;
	GameObject m_globalManagerObject = null;
	/// <summary>
	/// While set, TakeCards and TakeOpponentCards leave the top play card in place and DrawWar
	/// keeps it on top; ProcessReuseAndCooldowns clears it.
	/// </summary>
	bool m_reuseCard;
	bool m_hasDrawn;
	WeaponLoadOut m_loadOut;
	WeaponLoadOut m_peerLoadOut;
	/// <summary>
	/// Remaining weapon charges, and turns left before the weapon can be used again; see
	/// primaryAvailable.
	/// </summary>
	int m_primaryCount;
	int m_primaryCooldown;
	int m_secondaryCount;
	int m_secondaryCooldown;
	int m_handsPlayed;
	/// <summary>
	/// War wins by size; warsWon weights them 1, 2 and 3.
	/// </summary>
	int m_singleWarsWon;
	int m_doubleWarsWon;
	int m_tripleWarsWon;
	int m_totalWars;
	int m_primaryUsed;
	int m_primaryBeatPrimary;
	int m_primaryBeatSecondary;
	int m_secondaryUsed;
	int m_secondaryBeatPrimary;
	int m_secondaryBeatSecondary;
	/// <summary>
	/// Number of cards recorded per weapon, used as the divisor when averaging card scores in
	/// GetMarshalRating.
	/// </summary>
	int m_primaryCards;
	int m_secondaryCards;
	int m_matchPoints;
	int m_deadMansHandPoints;
	int m_score;
	PlayerGameResult m_gameResult = PlayerGameResult.TIE;
	BellesWar.DeckManager.Deck m_deck;


	/// <summary>
	/// Per-rank tallies indexed 0 to 13, filled by IncrementCardArray and scored by
	/// MarshalCardArrayScore.
	/// </summary>
	private int[] m_primaryCardCounts = new int[14];
	private int[] m_secondaryCardCounts = new int[14];

#endregion

	/// <summary>
	/// All setup happens in InitData, which needs ConfigManager and, for the PLAYER side outside
	/// the stress-test scene, GameSceneController to exist already.
	/// </summary>
	public Player(int seed, Who who, CardDeck deckScript, WeaponLoadOut loadOut, WeaponLoadOut peerLoadOut)
	{
		InitData(seed,who,deckScript, loadOut, peerLoadOut);
	}

#region public properties

	public int handsPlayed
	{
		get { return m_handsPlayed; }
	}

	public int warsWon
	{
		// Example: 2 single, 1 double and 1 triple war wins give 2 + 2 + 3 = 7.
		get { return m_singleWarsWon + (2 * m_doubleWarsWon) + (3 * m_tripleWarsWon); }
	}

	public int warsTotal
	{
		get { return m_totalWars; }
	}

	public int primaryUsed
	{
		get { return m_primaryUsed; }
	}

	public int secondaryUsed
	{
		get { return m_secondaryUsed; }
	}

	public int cardsShot
	{
		get { return m_primaryCards; }
	}

	public int cardsStabbed
	{
		get { return m_secondaryCards; }
	}

	public int score
	{
		get { return m_score; }
	}

	public PlayerGameResult gameResult
	{
		get { return m_gameResult; }
	}

	private GlobalManager globalManager
	{
		get 
		{ 
			// The scene object is looked up by name only until the component is found; a failed
			// lookup returns null and is tried again on the next access.
			if (m_globalManager == null)
			{
				if (m_globalManagerObject == null)
				{
					m_globalManagerObject = GameObject.Find("GlobalManager");
				}
				if (m_globalManagerObject != null)
				{
					m_globalManager = m_globalManagerObject.GetComponent<GlobalManager>();
				}
			}
			return m_globalManager;
		}
	}

	public PrimaryWeapon primaryWeapon
	{
		get { return m_loadOut.currentPrimary; }
	}

	public SecondaryWeapon secondaryWeapon
	{
		get { return m_loadOut.currentSecondary; }
	}

	public bool hasDrawnCard
	{
		get { return m_hasDrawn; }
		set { m_hasDrawn = value; }
	}

	public bool isOutOfHands
	{
		get { return m_handsPlayed >= MAX_HANDS; }
	}

	public Who whoAmI
	{
		get { return m_who; }
	}

	public int IncrementHandsPlayed()
	{
		return ++m_handsPlayed;
	}

	public int IncrementTotalWars()
	{
		return ++m_totalWars;
	}

	/// <summary>
	/// Counts one card taken with the primary weapon and tallies it by rank; cardValue matters only
	/// for RED and BLACK cards, where -1 logs a warning and leaves the tally unchanged although the
	/// card still counts in m_primaryCards.
	/// </summary>
	public void AddPrimaryActionCard(Card.CardType cardType, int cardValue = -1)
	{
		m_primaryCards++;
		IncrementCardArray(ref m_primaryCardCounts, cardType, cardValue);
	}

	public void AddSecondaryActionCard(Card.CardType cardType, int cardValue = -1)
	{
		m_secondaryCards++;
		IncrementCardArray(ref m_secondaryCardCounts, cardType, cardValue);
	}

	/**
	 * Used by TrainingTutorial to base observables on a result to match score without having to copy 
	 * anymore variables over to the rating coroutine. 
	 */
	public void SetGameResult(PlayerGameResult result)
	{
		m_gameResult = result;
	}

	/**
	 * Determines the total marshal services score for this player.
	 */
	public int GetMarshalRating()
	{
		//increment for # Hands Played 
		int h = (int)((float)handsPlayed * HAND_MULT);
		//increment based on points for primary weapon usage
		int p = (int)((float)primaryUsed * GUN_MULT);
		//increment based on points for secondary weapon usage
		int k = (int)((float)secondaryUsed * KNIFE_MULT);
		//increment points based on wars won
		int w = (int)((float)warsWon * WAR_MULT);
		//increment points for game result
		int g = (gameResult == PlayerGameResult.WIN) ? (int)GAME_MULT : 0;

		//temp variable to hold the primary weapon card score
		int highc = 0;
		//temp variable to hold the secondary weapon card score
		int lowc = 0;

		// Worked example before card scores: 10 hands, 3 primary uses, 2 secondary uses, warsWon 7
		// and a WIN give 25 + 24 + 16 + 70 + 25 = 160.
		for (int ic = 0; ic < 14; ic ++)
		{
			int cp = MarshalCardArrayScore(ic);

			//average card score per card taken with each weapon
			if (cardsShot > 0)
			{
				// Each rank adds its score times its share of all shot cards, truncated per rank.
				// Example: one card at index 4 (score 6) and two at index 12 (score 15) with
				// cardsShot 3 give 6*1/3 = 2 plus 15*2/3 = 10, so 12.
				highc += (int)((float)((float)(cp * m_primaryCardCounts[ic]) / (float)cardsShot));
			}
			// Same averaging for the secondary tallies; when nothing was stabbed the term stays 0
			// and no division happens.
			if (cardsStabbed > 0)
			{
				lowc += (int)((float)((float)(cp * m_secondaryCardCounts[ic]) / (float)cardsStabbed));
			}
		}

		int total = h + p + k + w + g + highc + lowc;
		return total;
	}

	public int GetGameResult(GameResultIndex pointType)
	{
		// Maps each stat index to its counter; TOTAL_POINTS reports the clamped score.
		switch (pointType)
		{
			case GameResultIndex.PRIMARY_USED:
				return primaryUsed;
			case GameResultIndex.PRIMARY_BEAT_PRIMARY:
				return m_primaryBeatPrimary;
			case GameResultIndex.PRIMARY_BEAT_SECONDARY:
				return m_primaryBeatSecondary;
			case GameResultIndex.SECONDARY_USED:
				return secondaryUsed;
			case GameResultIndex.SECONDARY_BEAT_PRIMARY:
				return m_secondaryBeatPrimary;
			case GameResultIndex.SECONDARY_BEAT_SECONDARY:
				return m_secondaryBeatSecondary;
			case GameResultIndex.SINGLE_WAR_WINS:
				return m_singleWarsWon;
			case GameResultIndex.DOUBLE_WAR_WINS:
				return m_doubleWarsWon;
			case GameResultIndex.TRIPLE_WAR_WINS:
				return m_tripleWarsWon;
			case GameResultIndex.MATCH_POINTS:
				return m_matchPoints;
			case GameResultIndex.DEAD_MANS_HAND:
				return m_deadMansHandPoints;
			case GameResultIndex.TOTAL_POINTS:
				return m_score;
		}

		// Any other index, NONE included, logs an error and yields 0.
		Debug.LogError("Unknown game result index: " + pointType);
		return 0;
	}

	private void IncrementCardArray(ref int[] cardArray, Card.CardType cardType, int cardValue)
	{
		// Ranks go by index: RED or BLACK cards with values 1 to 9 go to indices 0 to 8, JACK to
		// 9, QUEEN to 10, KING to 11, ACE to 12 and JOKER to 13.
		switch (cardType)
		{
			case Card.CardType.JOKER:
				cardArray[CARD_KI_VALUE]++;
				break;
			case Card.CardType.ACE:
				cardArray[CARD_QU_VALUE]++;
				break;
			case Card.CardType.KING:
				cardArray[CARD_JA_VALUE]++;
				break;
			case Card.CardType.QUEEN:
				cardArray[10]++;
				break;
			case Card.CardType.JACK:
				cardArray[9]++;
				break;
			case Card.CardType.RED:
			case Card.CardType.BLACK:
				// A value outside 1 to 9 logs a warning and records nothing.
				switch (cardValue)
				{
					case 1:
						cardArray[0]++;
						break;
					case 2:
						cardArray[1]++;
						break;
					case 3:
						cardArray[2]++;
						break;
					case 4:
						cardArray[3]++;
						break;
					case 5:
						cardArray[4]++;
						break;
					case 6:
						cardArray[5]++;
						break;
					case 7:
						cardArray[6]++;
						break;
					case 8:
						cardArray[7]++;
						break;
					case 9:
						cardArray[8]++;
						break;
					default:
						Debug.LogWarning("Unknown card array value: " + cardValue);
						break; 
				}
				break;
			default:
				Debug.LogWarning("Unknown card array type: " + cardType);
				break;
		}
	}

	/*
	 * Turns a card array value into the associated score for that card.
	 */ 
	private int MarshalCardArrayScore(int card)
	{
		int s = 0;
		// Index 0 scores 2 and each next index up to 8 scores one more; 9 to 11 score 11 to 13, 12
		// scores 15 and 13 scores 20; any other index logs a warning and scores 0.
		switch (card)
		{
			case 0:
				return CARD_02_VALUE;
			case 1:
				return CARD_03_VALUE;
			case 2:
				return CARD_04_VALUE;
			case 3:
				return CARD_05_VALUE;
			case 4:
				return CARD_06_VALUE;
			case 5:
				return CARD_07_VALUE;
			case 6:
				return CARD_08_VALUE;
			case 7:
				return CARD_09_VALUE;
			case 8:
				return CARD_10_VALUE;
			case 9:   //jack
				return CARD_JA_VALUE;
			case 10:  //queen
				return CARD_QU_VALUE;
			case 11:  //king
				return CARD_KI_VALUE;
			case 12:  //ace
				return CARD_AC_VALUE;
			case 13:
				return CARD_JK_VALUE;
		}
		Debug.LogWarning("Unknown shot card: " + card);
		return s;
	}

	public bool hasAttackPowerUp
	{
		// All three power-up checks compare the load-out's single current power-up, read fresh on
		// each access.
		get { return m_loadOut.currentPowerup == WeaponPowerup.DOUBLE_ATTACK; }
	}

	public bool hasDefensePowerUp
	{
		get { return m_loadOut.currentPowerup == WeaponPowerup.DOUBLE_DEFEND; }
	}

	public bool hasLawMansHandPowerUp
	{
		get { return m_loadOut.currentPowerup == WeaponPowerup.LAW_MANS_HAND; }
	}

	public BellesWar.DeckManager.Deck deck
	{
		get { return m_deck; }
	}

#endregion

#region public methods

	public void RecordWeaponUsed(GameResultIndex gri)
	{
		// Records a weapon stat through AddScore with zero points, which still broadcasts the
		// score and saves the profile; NONE is ignored.
		if (gri != GameResultIndex.NONE)
		{
			AddScore(0, gri);
		}
	}

	public void AddScore(int points, GameResultIndex pointType)
	{
		// Score never drops below zero; a score of 5 with -8 points becomes 0, and the missing 3
		// points are not carried over.
		m_score = Mathf.Max(0, m_score + points);
		if (BroadcastAddScore != null)
		{
			BroadcastAddScore(m_who, m_score);
		}
		// Each weapon case also bumps the matching used counter; for the PLAYER side it increments
		// profile stats, crediting the beat stat from the peer load-out for the weapon that was
		// beaten. Profile ids of NONE are skipped.
		switch (pointType)
		{
			case GameResultIndex.PRIMARY_USED:
				m_primaryUsed++;
				if (m_who == Who.PLAYER)
				{
					if (m_loadOut.primaryUsedProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_loadOut.primaryUsedProfileId);
					}
				}
				break;
			case GameResultIndex.PRIMARY_BEAT_PRIMARY:
				m_primaryUsed++;
				m_primaryBeatPrimary++;
				if (m_who == Who.PLAYER)
				{
					if (m_loadOut.primaryUsedProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_loadOut.primaryUsedProfileId);
					}
					if (m_peerLoadOut.primaryBeatProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_peerLoadOut.primaryBeatProfileId);
					}
				}
				break;
			case GameResultIndex.PRIMARY_BEAT_SECONDARY:
				m_primaryUsed++;
				m_primaryBeatSecondary++;
				if (m_who == Who.PLAYER)
				{
					if (m_loadOut.primaryUsedProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_loadOut.primaryUsedProfileId);
					}
					if (m_peerLoadOut.secondaryBeatProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_peerLoadOut.secondaryBeatProfileId);
					}
				}
				break;
			case GameResultIndex.SECONDARY_USED:
				m_secondaryUsed++;
				if (m_who == Who.PLAYER)
				{
					if (m_loadOut.secondaryUsedProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_loadOut.secondaryUsedProfileId);
					}
				}
				break;
			case GameResultIndex.SECONDARY_BEAT_PRIMARY:
				m_secondaryUsed++;
				m_secondaryBeatPrimary++;
				if (m_who == Who.PLAYER)
				{
					if (m_loadOut.secondaryUsedProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_loadOut.secondaryUsedProfileId);
					}
					if (m_peerLoadOut.primaryBeatProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_peerLoadOut.primaryBeatProfileId);
					}
				}
				break;
			case GameResultIndex.SECONDARY_BEAT_SECONDARY:
				m_secondaryUsed++;
				m_secondaryBeatSecondary++;
				if (m_who == Who.PLAYER)
				{
					if (m_loadOut.secondaryUsedProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_loadOut.secondaryUsedProfileId);
					}
					if (m_peerLoadOut.secondaryBeatProfileId != ProfileEnum.NONE)
					{
						ProfileManager.instance.IncrementInt(m_peerLoadOut.secondaryBeatProfileId);
					}
				}
				break;
			// War wins add 1, 2 or 3 to the WAR_WINS profile total, matching the weights in
			// warsWon.
			case GameResultIndex.SINGLE_WAR_WINS:
				m_singleWarsWon++;
				if (m_who == Who.PLAYER)
				{
					ProfileManager.instance.AddInt(ProfileEnum.WAR_WINS, 1);
				}
				break;
			case GameResultIndex.DOUBLE_WAR_WINS:
				m_doubleWarsWon++;
				if (m_who == Who.PLAYER)
				{
					ProfileManager.instance.AddInt(ProfileEnum.WAR_WINS, 2);
				}
				break;
			case GameResultIndex.TRIPLE_WAR_WINS:
				m_tripleWarsWon++;
				if (m_who == Who.PLAYER)
				{
					ProfileManager.instance.AddInt(ProfileEnum.WAR_WINS, 3);
				}
				break;
			// These accumulate the raw points and are not clamped the way m_score is.
			case GameResultIndex.MATCH_POINTS:
				m_matchPoints += points;
				break;
			case GameResultIndex.DEAD_MANS_HAND:
				m_deadMansHandPoints += points;
				break;
			case GameResultIndex.TOTAL_POINTS:
				break;
			default:
				Debug.LogWarning("Unexpected Game Result Index for Add Score!");
				break;
		}
		// Runs on every call for both sides, even when no profile value changed.
		ProfileManager.instance.Save();
	}

	public int CardCount()
	{
		return m_drawPile.Count + m_playPile.Count + m_takePile.Count;
	}

	public int PileCount(Pile pile)
	{
		ArrayList pileById = GetPile(pile);
		return pileById.Count;
	}

	public bool HasNoDrawCard()
	{
		// True only when both the draw pile and the take pile that refills it are empty; play pile
		// cards don't count.
		return m_drawPile.Count == 0 && m_takePile.Count == 0;
	}

	private bool NeedShuffle()
	{
		return m_drawPile.Count <= 0;
	}

	public bool primaryAvailable
	{
		// Example: with a cooldown maximum of 2, after DecrementAttack two
		// ProcessReuseAndCooldowns calls are needed before this is true again, provided charges
		// remain.
		get{ return (primaryCount > 0) && (primaryCooldown <= 0); }
	}

	public int primaryCount
	{
		get { return m_primaryCount; }
	}

	public int primaryCooldown
	{
		get { return m_primaryCooldown; }
	}

	public int primaryCooldownMax
	{
		get { return m_loadOut.primaryCooldown; }
	}

	public bool secondaryAvailable
	{
		get{ return (secondaryCount > 0) && (secondaryCooldown <= 0); }
	}

	public int secondaryCount
	{
		get { return m_secondaryCount; }
	}

	public int secondaryCooldown
	{
		get { return m_secondaryCooldown; }
	}

	public int secondaryCooldownMax
	{
		get { return m_loadOut.secondaryCooldown; }
	}

	public bool reuseCard
	{
		get { return m_reuseCard; }
	}

	public void ClearCards()
	{
		// Restores weapon charges from the load-out and clears every pile and the score; counters
		// such as handsPlayed and war wins are kept.
		m_primaryCount = m_loadOut.initialPrimaryCount;
		m_primaryCooldown = 0;
		m_secondaryCount = m_loadOut.initialSecondaryCount;
		m_secondaryCooldown = 0;
		m_drawPile.Clear();
		m_playPile.Clear();
		m_takePile.Clear();
		m_reuseCard = false;
		m_score = 0;
	}

	public Vector3 playPosition
	{
		get { return m_playPosition; }
	}

	public Vector3 pointsInitialSWPosition
	{
		get 
		{ 
			// Both sides use the same offset from config; it stays 0 in the stress-test scene.
			Vector3 v = playPosition;
			v.x += m_pointsInitialPosOffset;
			return v;
		}
	}

	public Vector3 pointsFinalPosition
	{
		get 
		{ 
			// Calls the RequestScoreLabelObject delegate on each access; it must be assigned and
			// return an object.
			GameObject go = RequestScoreLabelObject();
			return go.transform.position;
		}
	}

	public Vector3 drawPosition
	{
		get { return m_drawPosition; }
	}

	public Vector3 takePosition
	{
		get { return m_takePosition; }
	}

	public void AddCardToPile(Pile pile, Card card, int offset = 0)
	{
		ArrayList list = GetPile(pile);
		// Appends to the end, so on the play pile the card becomes the top card returned by
		// GetPlayCard.
		list.Add(card);
	}

	private void ShuffleCards()
	{
		// Moves every take pile card to the draw pile in random order by repeatedly removing a
		// random element; the take pile ends empty.
		while(m_takePile.Count > 0)
		{
			int n = m_random.Range(0, m_takePile.Count);
			Card card = (Card)m_takePile[n];
			m_takePile.RemoveAt(n);
			m_drawPile.Add(card);
		}
	}
	
	public Card DrawCard()
	{
		// Refills from the take pile only once the draw pile is empty, so won cards return to play
		// only after the current draw pile is used up.
		if (NeedShuffle())
		{
			ShuffleCards();
		}
		if (m_drawPile.Count > 0)
		{
			// The last element is the top of the draw pile; it moves onto the play pile and gets
			// its UI built at the draw position with its stack index.
			Card card = (Card)m_drawPile[m_drawPile.Count - 1];
			m_drawPile.RemoveAt(m_drawPile.Count - 1);
			if (card != null)
			{
				m_playPile.Add(card);
				card.CreateCardUI(m_drawPosition, m_playPile.Count, m_deck, this);
				hasDrawnCard = true;
				return card;
			}
			Debug.LogWarning("Failed to draw card!");
		}
		else
		{
			// With both draw and take piles empty the result is null.
			Debug.LogWarning("No Cards in Draw Pile");
		}
		return null;
	}

	/**
	 * Helper function to reorder play pile cards 
	 */
	private void ReorderPlayPileCards()
	{
		//loop the list of play cards to make sure they are set properly
		for (int m = 0; m < m_playPile.Count; m ++)
		{
			Card c = m_playPile[m] as Card;
			if (c != null && c.cardUI != null)
			{
				Vector3 tp = c.cardUI.transform.position;
				//have to position cards in proper order on the Z axis
				tp.z = playPosition.z + ((m + 1) * (-1.0f / 16.0f));
				c.cardUI.transform.position = tp;
			}
		}
	}

	public Card DrawWar()
	{
		Card lastCard = null;
		//if re-using the play card then take it before the draw call
		if (m_reuseCard && m_playPile.Count > 0)
		{
			lastCard = (Card)m_playPile[m_playPile.Count - 1];
			m_playPile.RemoveAt(m_playPile.Count - 1);
		}

		Card card = DrawCard();
		// A war draw does not count as the hand's draw, so the flag DrawCard just set is cleared.
		hasDrawnCard = false;

		if (lastCard != null)
		{
			m_playPile.Add(lastCard);
			// Places the reused card back at the play position with its new stack index.
			lastCard.cardUI.SetOrientation(m_playPosition, lastCard.cardUI.cardView, m_playPile.Count);
		}

		ReorderPlayPileCards();

		return card;
	}

	public Card GetPlayCard()
	{
		Card card = null;
		if (m_playPile.Count > 0)
		{
			card = (Card)m_playPile[m_playPile.Count - 1];
		}
		else
		{
			Debug.LogError("GetPlayCard called with no cards played");
		}
		return card;
	}

	public void DecrementAttack()
	{
		// Uses one primary charge and starts its cooldown at the load-out maximum; a call with the
		// cooldown still running logs an error but still proceeds, and a call with no charges logs
		// and changes nothing.
		if (m_primaryCount > 0)
		{
			if (m_primaryCooldown > 0)
			{
				Debug.LogError("Using primary when cooldown is not zero");
			}
			m_primaryCount--;
			m_primaryCooldown = m_loadOut.primaryCooldown;

			if (m_who == Who.PLAYER)
			{
				//update the UI here only if its the player 
				if (BroadcastRefreshGun != null)
				{
					BroadcastRefreshGun(m_who, m_primaryCount, m_primaryCooldown, m_loadOut.primaryCooldown);
				}
			}

		}
		else
		{
			Debug.LogError("Using primary when count is already zero");
		}
	}

	public void DecrementDefense()
	{
		// Same rule as DecrementAttack for the secondary charge and cooldown.
		if (m_secondaryCount > 0)
		{
			if (m_secondaryCooldown > 0)
			{
				Debug.LogError("Using secondary when cooldown is not zero");
			}
			m_secondaryCount--;
			m_secondaryCooldown = m_loadOut.secondaryCooldown;

			if (m_who == Who.PLAYER)
			{
				if (BroadcastRefreshKnife != null)
				{
					BroadcastRefreshKnife(m_who, m_secondaryCount, m_secondaryCooldown, m_loadOut.secondaryCooldown);
				}
			}

		}
		else
		{
			Debug.LogError("Using secondary when count is already zero");
		}
	}

	public void ResetWeapons()
	{
		if (m_who == Who.PLAYER)
		{
			// Clears both cooldowns without restoring charges, and only for the PLAYER side when
			// both refresh delegates are assigned; otherwise nothing changes.
			if (BroadcastRefreshGun != null && BroadcastRefreshKnife != null)
			{
				m_primaryCooldown = 0;
				m_secondaryCooldown = 0;
				BroadcastRefreshGun(m_who, m_primaryCount, m_primaryCooldown, m_loadOut.primaryCooldown);
				BroadcastRefreshKnife(m_who, m_secondaryCount, m_secondaryCooldown, m_loadOut.secondaryCooldown);
			}
		}
	}

	public void SetCardReuse()
	{
		m_reuseCard = true;
	}

	public void ProcessReuseAndCooldowns()
	{
		// Per-turn step: clears the reuse flag and counts each running cooldown down by one,
		// refreshing the PLAYER's weapon UI for each one that changed.
		m_reuseCard = false;
		if (m_primaryCooldown > 0)
		{
			m_primaryCooldown--;
			if (m_who == Who.PLAYER)
			{
				if (BroadcastRefreshGun != null)
				{
					BroadcastRefreshGun(m_who, m_primaryCount, m_primaryCooldown, m_loadOut.primaryCooldown);
				}
			}
		}

		if (m_secondaryCooldown > 0)
		{
			m_secondaryCooldown--;
			if (m_who == Who.PLAYER)
			{
				if (BroadcastRefreshKnife != null)
				{
					BroadcastRefreshKnife(m_who, m_secondaryCount, m_secondaryCooldown, m_loadOut.secondaryCooldown);
				}
			}
		}
	}

	public Card TakeTopCard()
	{
		// Moves the top play card to this player's take pile without touching its UI; with an
		// empty play pile it only reorders and returns null.
		if (m_playPile.Count > 0)
		{
			int n = m_playPile.Count - 1;
			Card card = (Card)m_playPile[n];
			m_playPile.RemoveAt(n);
			m_takePile.Add(card);
			return card;
		}
		ReorderPlayPileCards();
		return null;
	}
	
	public ArrayList TakeCards()
	{
		ArrayList results = new ArrayList();
		// Takes cards from the bottom of the play pile; with reuse set the top card stays.
		// Example: 3 cards with reuse take 2, without reuse take all 3.
		while (m_playPile.Count > 1 || (m_playPile.Count > 0 && !m_reuseCard))
		{
			Card card = (Card)m_playPile[0];
			m_playPile.RemoveAt(0);
			m_takePile.Add(card);
			results.Add(card);
		}
		ReorderPlayPileCards();
		
		return results;
	}

	public ArrayList TakeOpponentCards(Player opponent)
	{
		ArrayList results = new ArrayList();
		// Same rule as TakeCards, but reads the opponent's reuse flag and puts the opponent's
		// cards into this player's take pile.
		while (opponent.m_playPile.Count > 1 || (opponent.m_playPile.Count > 0 && !opponent.m_reuseCard))
		{
			Card card = (Card)opponent.m_playPile[0];
			opponent.m_playPile.RemoveAt(0);
			m_takePile.Add(card);
			results.Add(card);
		}
		opponent.ReorderPlayPileCards();

		return results;
	}

	public Card StealOpponentCard(Player opponent)
	{
		// Moves the opponent's top play card onto this play pile and repositions its UI here;
		// returns null when the opponent has no play card.
		if (opponent.m_playPile.Count > 0)
		{
			int n = opponent.m_playPile.Count - 1;
			Card card = (Card)opponent.m_playPile[n];
			opponent.m_playPile.RemoveAt(n);
			
			m_playPile.Add(card);

			//set where the card is
			card.cardUI.SetOrientation(m_playPosition, card.cardUI.cardView, m_playPile.Count);

			//reorder in case in same location
			opponent.ReorderPlayPileCards();
			ReorderPlayPileCards();

			return card;
		}
		return null;
	}

	public Card SwapOpponentCard(Player opponent)
	{
		// Needs a card on both play piles; each top card moves to the other side and is
		// repositioned there. Returns the card this player received, or null with nothing moved.
		if (m_playPile.Count > 0 && opponent.m_playPile.Count > 0)
		{
			//remove play pile cards
			int n = m_playPile.Count - 1;
			Card card = (Card)m_playPile[n];
			m_playPile.RemoveAt(n);

			//remove play pile cards
			int m = opponent.m_playPile.Count - 1;
			Card oppcard = (Card)opponent.m_playPile[m];
			opponent.m_playPile.RemoveAt(m);

			//swap cards
			m_playPile.Add(oppcard);
			oppcard.cardUI.SetOrientation(m_playPosition, oppcard.cardUI.cardView, m_playPile.Count);

			opponent.m_playPile.Add(card);
			card.cardUI.SetOrientation(opponent.m_playPosition, card.cardUI.cardView, opponent.m_playPile.Count);

			//reorder in case in same location
			ReorderPlayPileCards();
			opponent.ReorderPlayPileCards();

			return oppcard;
		}

		return null;
	}

#endregion

#region private methods

	private void InitData(int seed, Who who, CardDeck deckScript, 
	                      WeaponLoadOut loadOut, WeaponLoadOut peerLoadOut)
	{
		// Read first because the points offset comes from it; ConfigManager must already be
		// initialised.
		CardConfig config = Pelsatia.ConfigManager.instance.m_cardData;

		m_who = who;
		m_loadOut = loadOut;
		m_peerLoadOut = peerLoadOut;
		float landscapeOffsetY = 0.0f;
		// Landscape moves each play pile 20 units further from the centre: the player to y -135
		// and the opponent to 135.
		if (PanelManager.GetAspectRatio().GetOrientation() == Pelsatia.AspectRatio.LANDSCAPE)
		{
			landscapeOffsetY = 20.0f;
		}
		if(m_who == Who.PLAYER)
		{

			// Draw and take piles share one point at y -750, below the play pile; the opponent
			// mirrors these at 750.
			m_drawPosition = new Vector3(PLAY_X, -750, -1.0f / 16.0f);
			m_playPosition = new Vector3(PLAY_X, PLAY_Y - landscapeOffsetY, -1.0f / 16.0f);
			m_takePosition = new Vector3(PLAY_X, -750, -1.0f / 16.0f);
			if(!WeaponAnimation.m_stressTestScene)
			{
				m_pointsInitialPosOffset = config.m_pointsPlayerInitialPosOffset;
				// The bet amount is read both when the bet state ends and when the ready state
				// starts; neither the opponent nor the stress-test scene registers these, so their
				// bet amount stays 0.
				GameSceneController.gameSceneInstance.betState.RegisterStateEvent(SetBetAmount, StateEventType.END);
				GameSceneController.gameSceneInstance.readyState.RegisterStateEvent(SetBetAmount, StateEventType.START);
			}
		}
		else
		{
			m_drawPosition = new Vector3(-1.0f * PLAY_X, 750, -1.0f / 16.0f);
			m_playPosition = new Vector3(-1.0f * PLAY_X, -1.0f * PLAY_Y + landscapeOffsetY, -1.0f / 16.0f);
			m_takePosition = new Vector3(-1.0f * PLAY_X, 750, -1.0f / 16.0f);
			if(!WeaponAnimation.m_stressTestScene)
			{
				m_pointsInitialPosOffset = config.m_pointsPlayerInitialPosOffset;
			}
		}
		// The seed drives this side's random picks in ShuffleCards.
		m_random = new SimpleRand(seed);
		m_drawPile = new ArrayList();
		m_playPile = new ArrayList();
		m_takePile = new ArrayList();
		InitAnimPaths();
		// ClearCards must follow the pile creation above because it clears those piles, and it
		// sets the starting weapon charges from the load-out.
		ClearCards();
		m_deck = m_loadOut.currentDeck;
	}

	private void SetBetAmount(Parameters parameters)
	{
		parameters.GetInt("betAmount", out m_betAmount,m_betAmount);
	}

	private void InitAnimPaths()
	{
		// One slot per AnimPathTypes value below MAX; only WAR_KNIFE_CARD gets a name, so the
		// other slots stay null.
		int nPlayers = (int)AnimPathTypes.MAX;
		m_animPaths = new string[nPlayers];
		if(m_who==Who.PLAYER)
		{
			m_animPaths[(int)AnimPathTypes.WAR_KNIFE_CARD] = "playerknifecard";
		}
		else
		{
			m_animPaths[(int)AnimPathTypes.WAR_KNIFE_CARD] = "opponentknifecard";
		}
	}

	public string GetAnimPathString(AnimPathTypes pathType)
	{
		int nPathType = (int)pathType;
		// Indices outside 0 to MAX-1 log an error and return an empty string; in-range types
		// without a name return null.
		if(nPathType>-1 && nPathType<(int)AnimPathTypes.MAX)
		{
			return m_animPaths[nPathType];
		}
		Debug.LogError("Unknown PathType found");
		return string.Empty;
	}

	public int GetBetAmount()
	{
		return m_betAmount;
	}

#endregion

#region helper methods

	private ArrayList GetPile(Pile pile)
	{
		ArrayList list = null;
		// Any value other than DRAW or PLAY falls back to the take pile.
		switch (pile)
		{
			case Pile.DRAW:
				list = m_drawPile;
				break;
			case Pile.PLAY:
				list = m_playPile;
				break;
			case Pile.TAKE:
			default:
				list = m_takePile;
				break;
		}
		return list;
	}

	private Vector3 GetPilePosition(Pile pile)
	{
		Vector3 position;
		switch (pile)
		{
			case Pile.DRAW:
				position = m_drawPosition;
				break;
			case Pile.PLAY:
				position = m_playPosition;
				break;
			case Pile.TAKE:
			default:
				position = m_takePosition;
				break;
		}
		return position;
	}

#endregion


	/// <summary>
	/// Names the three piles chosen by GetPile, PileCount and AddCardToPile.
	/// </summary>
	public enum Pile
	{
		DRAW,
		PLAY,
		TAKE
	}

}
