// The AI's choices, on the project's classes directly: when it fires a weapon and how it reads the cards.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AiChanceTests
	{
		// The AI acts when GetChance reaches 100; the outcome of the draw picks which chance counts.
		[Fact]
		public void TheOutcomeOfTheDrawPicksTheChance()
		{
			PrimaryWeaponAI gun = new PrimaryWeaponAI { m_weapon = PrimaryWeapon.GUN, m_chanceLosing = 100 };
			for (int i = 0; i < 50; i++)
			{
				Assert.True(gun.GetChance(CardDeck.Result.PLAYER, 3, 9) >= 100);
				Assert.Equal(0, gun.GetChance(CardDeck.Result.OPPONENT_AI, 9, 3));
				Assert.Equal(0, gun.GetChance(CardDeck.Result.WAR, 5, 5));
			}
		}

		// The card bonus counts only for a player's card within the range, and never lifts a chance of zero.
		[Fact]
		public void TheCardBonusCountsOnlyWithinItsRange()
		{
			PrimaryWeaponAI higher = new PrimaryWeaponAI { m_chanceWinning = 1, m_cardValue = 10, m_cardRange = CardRangeAI.AND_HIGHER, m_cardChance = 200 };
			PrimaryWeaponAI lower = new PrimaryWeaponAI { m_chanceWinning = 1, m_cardValue = 4, m_cardRange = CardRangeAI.AND_LOWER, m_cardChance = 200 };
			for (int i = 0; i < 50; i++)
			{
				Assert.True(higher.GetChance(CardDeck.Result.OPPONENT_AI, 12, 10) > 200);
				Assert.True(higher.GetChance(CardDeck.Result.OPPONENT_AI, 12, 9) <= 100);
				Assert.True(lower.GetChance(CardDeck.Result.OPPONENT_AI, 12, 4) > 200);
				Assert.True(lower.GetChance(CardDeck.Result.OPPONENT_AI, 12, 5) <= 100);
				Assert.Equal(0, higher.GetChance(CardDeck.Result.PLAYER, 2, 12));
			}
		}

		// A weapon the AI has no entry for is never used; the AI's reading of a card stays within the card points.
		[Fact]
		public void AMissingWeaponIsNeverUsedAndCardsAreReadWithinTheirPoints()
		{
			AI ai = (AI)ScriptableObject.CreateInstance(typeof(AI));
			ai.m_primaryWeaponAi.Add(new PrimaryWeaponAI { m_weapon = PrimaryWeapon.GUN, m_chanceWar = 100 });
			Assert.True(ai.GetPrimaryAi(PrimaryWeapon.GUN).GetChance(CardDeck.Result.WAR, 4, 4) >= 100);
			Assert.Equal(0, ai.GetPrimaryAi(PrimaryWeapon.LASSO).GetChance(CardDeck.Result.WAR, 4, 4));
			Assert.Equal(0, ai.GetSecondaryAi(SecondaryWeapon.KNIFE).GetChance(CardDeck.Result.OPPONENT_AI, 4, 4));

			Assert.Equal(7, ai.AdjustedPointValue(7));
			ai.m_pointError = 3;
			for (int i = 0; i < 100; i++)
			{
				int low = ai.AdjustedPointValue(1);
				int high = ai.AdjustedPointValue(12);
				Assert.InRange(low, 0, 4);
				Assert.InRange(high, 9, 13);
			}
		}

		// Equal cards, or a joker on either side, go to war.
		[Fact]
		public void EqualCardsOrAJokerGoToWar()
		{
			Assert.Equal(CardDeck.Result.WAR, CardDeck.GetDrawResult(6, 6));
			Assert.Equal(CardDeck.Result.WAR, CardDeck.GetDrawResult(Card.JOKER_VALUE, 2));
			Assert.Equal(CardDeck.Result.WAR, CardDeck.GetDrawResult(12, Card.JOKER_VALUE));
		}
	}
}
