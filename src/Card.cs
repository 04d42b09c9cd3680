/*
 * Models one card as a value index and a suit. The code reads 0 as ace, 10 to 12 as jack, queen
 * and king, and 13 as joker. The card type is fixed once in the constructor. GetPoints gives a
 * comparison rank and GetScore gives a scoring amount. The card's CardUI is created on request
 * from a Resources prefab and destroyed through a matching call, and either call logs an error
 * when used twice.
 */
using System;
using UnityEngine;
using BellesWar;

public class Card
{
	private const int NUMERIC_COUNT = 10;
	private const int FACE_CARD_COUNT = 3;
	public const int STANDARD_COUNT = 13;
	public const int JOKER_VALUE = 13;
	public const int WITH_JOKER_COUNT = 14;
	private const string CARD_PREFAB_PATH = "Prefabs/Cardv2";

	public enum CardType
	{
		JACK,
		QUEEN,
		KING,
		ACE,
		JOKER,
		RED,
		BLACK,
		MAX
	}

	public enum Suit
	{
		CLUBS = 0,
		HEARTS,
		SPADES,
		DIAMONDS,
		JOKER_LEFT,
		JOKER_RIGHT
	}

	public enum Values
	{
		TWO,
		THREE,
		FOUR,
		FIVE,
		SIX,
		SEVEN,
		EIGHT,
		NINE,
		TEN,
		JACK,
		QUEEN,
		KING,
		ACE,
		JOKER
	}

	private CardType m_cardType;
	private Suit m_suit;
	/// <summary>
	/// The constructor always overwrites this default.
	/// </summary>
	private int m_value = JOKER_VALUE;
	private CardUI m_cardUI;

	public Card(int val, Card.Suit suit)
	{
		m_value = val;
		m_suit = suit;
		SetType();
	}

	public CardUI cardUI { get { return m_cardUI; } }

	public bool isAnimating {
		get { return m_cardUI != null ? m_cardUI.isAnimating : false; }
	}

	public int cardValue { get { return m_value; } }
	public Suit suit { get { return m_suit; } }
	public CardType cardType { get { return m_cardType; } }

	public bool IsMatch(Suit suit, int val)
	{
		return ((suit == m_suit) && (val == m_value));
	}

	/// <summary>
	/// Rank used when cards are compared: value 1 gives 0, king (12) gives 11, ace (0) gives 12 and
	/// joker gives 13, so the ace ranks above the king and only the joker ranks above the ace.
	/// </summary>
	public int GetPoints()
	{
		int points = 0;
		switch (m_value)
		{
			case 0:
				points = 12;
				break;
			case JOKER_VALUE:
				points = 13;
				break;
			default:
				points = m_value - 1;
				break;
		}
		
		return points;
	}

	/// <summary>
	/// Example: value 5 scores 6, the face cards score 15, 20 and 25, the ace 30 and the joker 50.
	/// </summary>
	public int GetScore()
	{
		int score = 0;
		
		switch (m_value)
		{
			case 10:
				score = 15;
				break;
			case 11:
				score = 20;
				break;
			case 12:
				score = 25;
				break;
			case 0:
				score = 30;
				break;
			case JOKER_VALUE:
				score = 50;
				break;
			default:
				score = m_value + 1;
				break;
		}

		return score;
	}

	/// <summary>
	/// Suit matters only for number cards; ace, face and joker types are the same in every suit.
	/// </summary>
	private void SetType()
	{
		switch (m_value)
		{
			case 10:
				m_cardType = CardType.JACK;
				break;
			case 11:
				m_cardType = CardType.QUEEN;
				break;
			case 12:
				m_cardType = CardType.KING;
				break;
			case 0:
				m_cardType = CardType.ACE;
				break;
			case JOKER_VALUE:
				m_cardType = CardType.JOKER;
				break;
			default:
				if (m_suit == Suit.DIAMONDS || m_suit == Suit.HEARTS)
				{
					m_cardType = CardType.RED;
				}
				else
				{
					m_cardType = CardType.BLACK;
				}
				break;
		}
	}

	/// <summary>
	/// Only the first call builds the UI, which starts in the REVERSE view; any later call only
	/// logs an error and keeps the existing object.
	/// </summary>
	public void CreateCardUI(Vector3 position, int depth, DeckManager.Deck deck, Player player)
	{
		if (m_cardUI == null)
		{
			GameObject cardUIGameObject = GameObject.Instantiate(Resources.Load(CARD_PREFAB_PATH)) as GameObject;
			m_cardUI = cardUIGameObject.GetComponent<CardUI>();
			m_cardUI.Init(this, position, CardUI.View.REVERSE, depth, deck , player);
		}
		else
		{
			Debug.LogError("Card UI Object already created!");
		}
	}

	public void DestroyCardUI()
	{
		if (m_cardUI != null)
		{
			// Assets are unloaded before the GameObject is destroyed, and the reference is cleared
			// so CreateCardUI can build a new one.
			m_cardUI.UnloadAssets();
			GameObject.Destroy(m_cardUI.gameObject);
			m_cardUI = null;
		}
		else
		{
			Debug.LogError("Card UI Object already destroyed!");
		}
	}
}
