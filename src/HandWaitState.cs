/*
 * Resolves one hand after both players have played a card. Startup compares the two play cards'
 * points to choose a winner, gathers the winner's and loser's cards into one list, and awards any
 * war bonus. RunUpdate then works through that list from its end, in a loop of stages. START pulls
 * the next group of cards (three for a war card, otherwise one) and flips them face up. FLIPPED
 * waits for the animations and scores each card, applying the dead-man rule. SLIDE waits for the
 * points to finish, then destroys the cards. When the list is empty, control passes to the
 * dead-man check state, and Shutdown destroys any card UI still held.
 */
using UnityEngine;
using System.Collections;
using System;
using Pelsatia;
using BellesWar;

public class HandWaitState : StateBase<GameSceneState>
{
    private const float CARD_PATH_ANIMATION_TIME = 1.5f;

    private GameSceneController m_sceneController       = null;

    private CardDeck.Result     m_result                = CardDeck.Result.PLAYER;
    /// <summary>
    /// Cards owned by each side this hand. SLIDE removes cards from these lists as they finish, so
    /// they shrink over the hand.
    /// </summary>
    private ArrayList           m_winnerCards           = null;
    private ArrayList           m_loserCards            = null;
    /// <summary>
    /// The winner's cards followed by the loser's cards. It is consumed from the end, so the
    /// loser's cards are shown first.
    /// </summary>
    private ArrayList           m_allCards              = null;
    private Player              m_winner                = null;
    private Player              m_loser                 = null;
    private ArrayList           m_currCards             = null;
    /// <summary>
    /// The index of the next card to pull from m_allCards. It counts down, and -1 means no cards
    /// are left.
    /// </summary>
    private int                 m_nextCardIndex         = 0;
    private CardAnimStages      m_currStage             = CardAnimStages.START;

    /// <summary>
    /// Called with the winner and the number of rounds fought: the war count plus one.
    /// </summary>
    private Action<Player.Who,int> m_winnerStartAction  = null;

    /// <summary>
    /// The stages cycle START, FLIPPED, SLIDE, back to START until no cards are left. END is set
    /// after the next state is requested.
    /// </summary>
    private enum CardAnimStages
    {
        START,
        FLIPPED,
        SLIDE,
        END,
    }

    //--------------------------------------------------------------------------

    public HandWaitState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetAi()
    {
        scene.state.SetStateAi(GetIdentifier(), new Parameters());
    }

    public void SetState()
    {
        scene.state.SetState(GetIdentifier(), new Parameters());
    }

    public void RegisterWinnerStartAction(Action<Player.Who, int> action)
    {
        // Uses +=, so each call adds another subscriber. Nothing in this class removes them.
        m_winnerStartAction += action;
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        Player localPlayer  = m_sceneController.player;
        Player remotePlayer = m_sceneController.opponent;

        int localPoints     = localPlayer.GetPlayCard().GetPoints();
        int remotePoints    = remotePlayer.GetPlayCard().GetPoints();

        m_result = CardDeck.GetDrawResult(localPoints, remotePoints);
        // Any result other than PLAYER, including WAR, makes the remote player the winner.
        if (m_result == CardDeck.Result.PLAYER)
        {
            m_winner = localPlayer;
            m_loser  = remotePlayer;
            // Random.Range with int arguments returns 0 to 5, so the voice line plays on about 1
            // hand in 6.
            if (UnityEngine.Random.Range(0, 6) == 1)
            {
                AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.VO_GUN_SUCCESS);
            }
        }
        else
        {
            m_winner = remotePlayer;
            m_loser  = localPlayer;
            if (UnityEngine.Random.Range(0, 6) == 1)
            {
                AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.VO_WEAPON_FAIL);
            }
        }

        m_winnerCards = m_winner.TakeCards();
        // The loser's cards are collected through the winner's TakeOpponentCards, using the loser
        // as the argument.
        m_loserCards  = m_winner.TakeOpponentCards(m_loser);

        m_allCards = new ArrayList(m_winnerCards);
        foreach (Card card in m_loserCards)
        {
            m_allCards.Add(card);
        }

        interfaces.audio.Play(AudioClipGroupName.SFX_CARD_TAKE);

        m_currCards     = new ArrayList();
        // Starts at the last card. For example, two winner cards and two loser cards give index 3.
        m_nextCardIndex = m_allCards.Count - 1;

        int warCount = m_sceneController.GetWarCount();

        // A bonus applies only when this hand ends the war. A war count of 1 gives SINGLE, 2 gives
        // DOUBLE, and 3 or more gives TRIPLE.
        if (m_result != CardDeck.Result.WAR && warCount > 0)
        {
            GameResultIndex warResultIndex = GameResultIndex.SINGLE_WAR_WINS;

            if (warCount == 2)
            {
                warResultIndex = GameResultIndex.DOUBLE_WAR_WINS;
            }
            else if (warCount >= 3)
            {
                warResultIndex = GameResultIndex.TRIPLE_WAR_WINS;
            }

            int warBonus = m_sceneController.pointsManager.GetEventPoints(warResultIndex);

            if (warBonus > 0)
            {
                createPointsObject(warBonus, m_sceneController.pointsManager.warBonusPos, m_winner.pointsFinalPosition, 0.0f, m_winner.AddScore, 0.0f, warResultIndex);
                // The war count is cleared only when a positive bonus was actually awarded.
                m_sceneController.SetWarCount(0);
            }
        }

        m_currStage = CardAnimStages.START;

        localPlayer.IncrementHandsPlayed();
        remotePlayer.IncrementHandsPlayed();

        if (m_winnerStartAction != null)
        {
            // Called after the hand counts are incremented. For example, after two wars the action
            // receives 3.
            m_winnerStartAction(m_winner.whoAmI, warCount + 1);
        }
    }

    public override void Shutdown()
    {
        // Destroys card UI still left in any of the three lists if the state ends mid-animation,
        // then nulls the lists so the next Startup starts fresh.
        if (m_winnerCards != null)
        {
            foreach (Card card in m_winnerCards)
            {
                card.DestroyCardUI();
            }
        }
        m_winnerCards = null;

        if (m_loserCards != null)
        {
            foreach (Card card in m_loserCards)
            {
                card.DestroyCardUI();
            }
        }
        m_loserCards = null;

        if (m_currCards != null)
        {
            foreach (Card card in m_currCards)
            {
                card.DestroyCardUI();
            }
        }
        m_currCards = null;

        if (m_stateEndEvent != null)
        {
            m_stateEndEvent(null);
        }
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate(float deltaTime)
    {
        // No stage advances while any card in the current group is still moving.
        if (!areCardsAnimating())
        {
            if (m_currStage == CardAnimStages.START)
            {
                if (m_nextCardIndex >= 0)
                {
                    Card card = m_allCards[m_nextCardIndex] as Card;

                    // A war card pulls itself and the two cards before it in the list. The loop
                    // also stops early if the list runs out.
                    for (int cardsToFlip = card.cardUI.isWarCard ? 3 : 1; cardsToFlip > 0 && m_nextCardIndex >= 0; cardsToFlip--)
                    {
                        m_allCards.RemoveAt(m_nextCardIndex);

                        m_currCards.Add(card);

                        if (card.cardUI.cardView != CardUI.View.FACE)
                        {
                            card.cardUI.FlipCard(CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP, null, true);
                        }

                        // The next card is looked up only while the index is still valid, so the
                        // last pull does not read index -1.
                        if (--m_nextCardIndex >= 0)
                        {
                            card = m_allCards[m_nextCardIndex] as Card;
                        }
                    }
                }

                // Moves to FLIPPED even when nothing was pulled, so an empty group still passes
                // through SLIDE and reaches the next state.
                m_currStage = CardAnimStages.FLIPPED;
            }
            else if (!winnerCardsAnimating() && m_currStage == CardAnimStages.FLIPPED)
            {
                int currIndex = 0;
                int currTotal = m_currCards.Count;

                bool isDeadManActivated = false;

                // The dead-man rule applies only while the status is IN_PROGRESS and the loser was
                // the player who activated it.
                if (DeadManController.instance.deadManStatus == DeadManStatus.IN_PROGRESS)
                {
                    isDeadManActivated = (DeadManController.instance.whoActivate == m_loser.whoAmI);
                }

                if (isDeadManActivated)
                {
                    foreach (Card card in m_currCards)
                    {
                        if(m_loserCards.Contains(card))
                        {
                            // For each card the loser played, the loser is charged double and the
                            // winner still gets the card's normal score.
                            ScoreCard(m_loser,  card, currIndex, currTotal, true);
                            ScoreCard(m_winner, card, currIndex, currTotal, false);
                        }
                        else if (m_winnerCards.Contains(card))
                        {
                            ScoreCard(m_winner,  card, currIndex, currTotal, false);
                        }
                        else
                        {
                            // A card that is in neither list is logged and not scored, but
                            // currIndex still advances, so pitches and delays stay aligned.
                            int value = card.cardValue;
                            Debug.LogError(value + " is not in play");
                        }

                        currIndex++;
                    }
                }
                else
                {
                    foreach (Card card in m_currCards)
                    {
                        ScoreCard(m_winner, card, currIndex, currTotal, false);
                        currIndex++;
                    }
                }

                m_currStage = CardAnimStages.SLIDE;
            }
            else if (!m_sceneController.pointsManager.isPlaying && m_currStage == CardAnimStages.SLIDE)
            {
                foreach (Card card in m_currCards)
                {
                    // Each card is destroyed and removed from every list it is in, so Shutdown
                    // does not destroy it a second time.
                    card.DestroyCardUI();

                    if(m_winnerCards.Contains(card))
                    {
                        m_winnerCards.Remove(card);
                    }

                    if (m_loserCards.Contains(card))
                    {
                        m_loserCards.Remove(card);
                    }

                    if (m_allCards.Contains(card))
                    {
                        m_allCards.Remove(card);
                    }
                }

                m_currCards.Clear();

                // When no index remains the hand is finished. Otherwise the next group starts at
                // START.
                if (m_nextCardIndex < 0)
                {
                    SetNextState();
                    m_currStage = CardAnimStages.END;
                }
                else
                {
                    m_currStage = CardAnimStages.START;
                }
            }
        }
    }

    private void ScoreCard(Player currPlayer, Card currCard, int cardIndex, int totalCurrCards, bool isActivatedLoser)
    {
        Vector3 startPos = currCard.cardUI.transform.position;
        // Shifts the points sideways by the winner's side offset, +50 or -50 on x.
        startPos.x += GetPointsOffset();

        Vector3 endPos = currPlayer.pointsFinalPosition;

        // For example, a card whose score is 4 gives 4 normally, or -8 to an activated loser.
        int points = isActivatedLoser ? -(2 * currCard.GetScore()) : currCard.GetScore();

        // Staggers the points within a group. The card at index 2 appears after two intervals.
        float enableTime = cardIndex * AppManagerBase<ConfigManager>.instance.m_cardData.m_pointsWarEnableInterval;

        // cardIndex also indexes m_pointsPitchs, so a group can hold at most as many cards as that
        // array has entries.
        createPointsObject(points, startPos, endPos, enableTime, currPlayer.AddScore, AppManagerBase<ConfigManager>.instance.m_cardData.m_pointsPitchs[cardIndex], GameResultIndex.MATCH_POINTS);

        // Uses the war slide delay when the group has more than one card, then adds one enable
        // interval per card, so cards slide only after all their points have appeared.
        float slideAnimDelay = totalCurrCards > 1 ? AppManagerBase<ConfigManager>.instance.m_cardData.m_cardWarSlideOutAnimDelay : AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideOutAnimationDelay;
        slideAnimDelay += totalCurrCards * AppManagerBase<ConfigManager>.instance.m_cardData.m_pointsWarEnableInterval;

        currCard.cardUI.SlideCard(currPlayer.takePosition, 0, 0.0f, slideAnimDelay, AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideOutAnimationTime, CardUI.CardSounds.TAKE, null, false);
    }

    public override void HideUI()
    {
    }

    private bool areCardsAnimating()
    {
        bool isStillAnimating = false;

        // Checks every card without stopping at the first match. The result is true if any card is
        // animating.
        foreach(Card card in m_currCards)
        {
            if (card.isAnimating)
            {
                isStillAnimating = true;
            }
        }

        return isStillAnimating;
    }

    private bool winnerCardsAnimating()
    {
        bool isStillAnimating = false;

        foreach (Card card in m_winnerCards)
        {
            if (card.isAnimating)
            {
                isStillAnimating = true;
            }
        }

        return isStillAnimating;
    }

    private void createPointsObject(int pointsValue, Vector3 initialPos, Vector3 finalPos, float enableTime, AnimCompleteCallBack pointsCompleteCallBack, float soundPitch, GameResultIndex resultIndex)
    {
        // The points object is created with the player's AddScore as its completion callback, so
        // the score is credited when the animation finishes.
        GameObject go = m_sceneController.pointsManager.CreatePoints(pointsValue, initialPos, pointsCompleteCallBack, resultIndex);
        Points points = go.GetComponent<Points>();

        points.EnableUI(enableTime);
        points.soundPitch = soundPitch;
        points.AnimatePoints(initialPos, finalPos, AppManagerBase<ConfigManager>.instance.m_cardData.m_pointsHandAnimDelay);
    }

    private void SetNextState()
    {
        // In AI matches the AI side is submitted first through SetAi, then the local side through
        // SetState.
        if (interfaces.core.opponent.isAi)
        {
            m_sceneController.deadManCheckState.SetAi();
        }

        m_sceneController.deadManCheckState.SetState();
    }

    private float GetPointsOffset()
    {
        float offset = 0.0f;

        // The offset puts the points on the winner's side. Any other result is logged and uses
        // +50.
        if (m_result == CardDeck.Result.PLAYER)
        {
            offset = 50.0f;
        }
        else if (m_result == CardDeck.Result.OPPONENT_AI)
        {
            offset = -50.0f;
        }
        else
        {
            Debug.LogError("The result should not be anything other that LOCAL or REMOTE.");
            offset = 50.0f;
        }

        return offset;
    }
}
