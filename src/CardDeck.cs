/*
 * Holds a master list of 54 cards: values 0 to 12 in each of four suits, plus two jokers. The two
 * DealCards overloads move cards onto players' draw piles, choosing each card with a SimpleRand
 * built from the given seed. The single-player overload deals fresh copies, while the two-player
 * overload deals the master Card objects themselves. GetDrawResult is static and decides a round
 * from two GetPoints ranks.
 */
using System;
using System.Collections;
using UnityEngine;
using Pelsatia;
using BellesWar;

public class CardDeck
{
	public enum Result
	{
		PLAYER,
		WAR,
		OPPONENT_AI
	}

	public const int JOKER_COUNT = 2;
	/// <summary>
	/// 4 suits × 13 values + 2 jokers = 54, which matches what the constructor builds.
	/// </summary>
	public const int CARD_COUNT = 54;


	private ArrayList m_cards;

	public CardDeck()
	{
		m_cards = new ArrayList();

		Array suits = Enum.GetValues(typeof(Card.Suit));
		foreach (Card.Suit suit in suits)
		{
			// Joker suits are skipped here and added once each after the loop.
			if (suit == Card.Suit.JOKER_LEFT || suit == Card.Suit.JOKER_RIGHT)
			{
				continue;
			}

			for (int i = 0; i < Card.STANDARD_COUNT; i++)
			{
				Card newCard = new Card(i, suit);
				m_cards.Add(newCard);
			}
		}

		Card jokerLeft = new Card(Card.JOKER_VALUE, Card.Suit.JOKER_LEFT);
		m_cards.Add(jokerLeft);

		Card jokerRight = new Card(Card.JOKER_VALUE, Card.Suit.JOKER_RIGHT);
		m_cards.Add(jokerRight);
	}

	/// <summary>
	/// Linear search over the master list; returns null when no card matches.
	/// </summary>
	public Card GetCard(int val, Card.Suit suit)
	{
		for (int i = 0; i < m_cards.Count; i++)
		{
			Card c = m_cards[i] as Card;
			if (c.IsMatch(suit, val))
			{
				return c;
			}
		}

		return null;
	}

	public void DealCards(int seed, Player user)
	{
		ArrayList deck = new ArrayList();

		foreach(Card c in m_cards)
		{
			// Copies keep the player's cards separate from the master list's objects and their
			// CardUI.
			deck.Add (new Card(c.cardValue, c.suit));
		}

		SimpleRand rand = new SimpleRand(seed);
		while(deck.Count > 0)
		{
			int randomIndex = rand.Range(0, deck.Count);
			Card nextCard = (Card)deck[randomIndex];
			user.AddCardToPile(Player.Pile.DRAW, nextCard);
			deck.RemoveAt(randomIndex);
		}
	}

	public void DealCards(int seed, Player dealer, Player opponent)
	{
		// Both hands are cleared first, so any earlier deal is replaced.
		dealer.ClearCards();
		opponent.ClearCards();

		ArrayList deck = new ArrayList();
		
		foreach(Card c in m_cards)
		{
			deck.Add (c);
		}
		
		SimpleRand rand = new SimpleRand(seed);
		while(deck.Count > 0)
		{
			// Each pass deals one card to the dealer and then one to the opponent; 54 is even, so
			// each player ends up with 27 cards.
			int randomIndex = rand.Range(0, deck.Count);
			Card nextCard = (Card)deck[randomIndex];
			dealer.AddCardToPile(Player.Pile.DRAW, nextCard);
			deck.RemoveAt(randomIndex);

			randomIndex = rand.Range(0, deck.Count);
			nextCard = (Card)deck[randomIndex];
			opponent.AddCardToPile(Player.Pile.DRAW, nextCard);
			deck.RemoveAt(randomIndex);
		}
	}

	//Resolve the battle for the top cards of each Player's stack
	public static Result GetDrawResult(int localPoints, int remotePoints)
	{
		// War results from any joker (rank 13), a tie, the forceWar cheat when no war is running,
		// or a dead-man round in progress with no war yet. Example: 7 vs 7 gives WAR, 13 vs 2
		// gives WAR, and 9 vs 4 gives PLAYER.
		if ( (localPoints == Card.JOKER_VALUE) || (remotePoints == Card.JOKER_VALUE) || (localPoints == remotePoints)
		    || (AppManager.instance.cheats.forceWar && !GameSceneController.gameSceneInstance.IsInWar())
		    || (DeadManController.instance.deadManStatus == DeadManStatus.IN_PROGRESS && GameSceneController.gameSceneInstance.GetWarCount() == 0))
		{
			return Result.WAR;
		}
		else if ( localPoints > remotePoints )
		{
			return Result.PLAYER;
		}
		else
		{
			return Result.OPPONENT_AI;
		}
	}
}
