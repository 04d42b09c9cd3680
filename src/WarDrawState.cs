/*
 * Deals the face-down war cards, one pair per update. Each update draws a card from each player,
 * slides it to an offset play position and advances the index. While more cards remain, it hands
 * over to WarShuffleState, which sends the next index back here. Index -1, then 0, then 1 gives
 * three cards per player. After the last pair, the state waits for those cards to stop animating
 * and resumes draw input unless CheckOutOfCards reports true.
 */
using UnityEngine;
using System.Collections;
using Pelsatia;
using BellesWar;

public class WarDrawState : StateBase<GameSceneState>
{
    /// <summary>
    /// The valid index range is -1 to 1 in steps of 1. Each index also selects an offset from the
    /// play position.
    /// </summary>
    public const int FIRST_INDEX = -1;
    public const int LAST_INDEX = 1;
    public const int INDEX_STEP = 1;
    public const int MAX_WAR_DRAW = 6;

    private GameSceneController m_sceneController   = null;
    private ArrayList           m_warCards         = null;
    private int                 m_localIndex       = FIRST_INDEX;

    //--------------------------------------------------------------------------

    public WarDrawState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetState(int index)
    {
        Parameters parameters = new Parameters();

        parameters.AddInt(  "index", index);

        scene.state.SetState(GetIdentifier(), parameters);
    }

    private void ParsePlayer(Parameters parameters, out int index, string who)
    {
        // A missing index defaults to LAST_INDEX, which deals one final pair and then finishes.
        bool indexParsed = parameters.GetInt(   "index", out index, LAST_INDEX);

        if (!indexParsed)
        {
            Debug.LogWarning("WarDraw " + who + " parameter error");
        }
    }

    public override bool SkipSync()
    {
        return true;
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        ParsePlayer(localParameters,  out m_localIndex, "player");

        // An out-of-range index is logged and clamped to LAST_INDEX.
        if (m_localIndex < FIRST_INDEX || m_localIndex > LAST_INDEX)
        {
            Debug.LogWarning("WarDraw invalid index: " + m_localIndex);
            m_localIndex = LAST_INDEX;
        }

        // Shutdown nulls the list, so each entry starts with an empty list holding only the pairs
        // dealt during that entry.
        if (m_warCards == null)
        {
            m_warCards = new ArrayList();
        }
    }

    public override void Shutdown()
    {
        m_warCards = null;
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate(float deltaTime)
    {
        // Deals only while the index is in range. After the deal, the index goes past LAST_INDEX
        // and the else branch waits instead.
        if (m_localIndex <= LAST_INDEX)
        {
            Player localPlayer = m_sceneController.player;
            Card playerCard = localPlayer.DrawWar();
            m_warCards.Add(playerCard);
            // The local card flips face up after it lands, using the slide callback. The remote
            // card gets no callback and keeps its current view.
            playerCard.cardUI.SlideCard(playerCard.cardUI.OffsetPlayPosition(m_localIndex, localPlayer.playPosition), localPlayer.PileCount(Player.Pile.PLAY), AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideEndAngle, AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideInAnimationDelay, AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideInAnimationTime, CardUI.CardSounds.NONE, () => playerCard.cardUI.FlipCard(CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP, null, false), true);

            Player remotePlayer = m_sceneController.opponent;
            Card remoteCard = remotePlayer.DrawWar();
            m_warCards.Add(remoteCard);
            remoteCard.cardUI.SlideCard(remoteCard.cardUI.OffsetPlayPosition(m_localIndex, remotePlayer.playPosition), remotePlayer.PileCount(Player.Pile.PLAY), AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideEndAngle, AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideInAnimationDelay, AppManagerBase<ConfigManager>.instance.m_cardData.m_cardSlideInAnimationTime, CardUI.CardSounds.NONE, null, true);
            m_localIndex += INDEX_STEP;

            // For example, after dealing at index 0 the index becomes 1, so WarShuffleState is
            // entered with 1. After dealing at index 1 it becomes 2, and the deal sound plays
            // instead.
            if(m_localIndex <= LAST_INDEX)
            {
                m_sceneController.warShuffleState.SetState(m_localIndex);
            }
            else
            {
                interfaces.audio.Play(AudioClipGroupName.SFX_WAR_CARD_DEAL);
            }
        }
        else if (!areCardsAnimating())
        {
            // This check runs on every update after the deal. The state moves on only when
            // CheckOutOfCards returns false.
            if (!m_sceneController.CheckOutOfCards())
            {
                if (interfaces.core.opponent.isAi)
                {
                    m_sceneController.drawInputState.SetAi();
                }

                m_sceneController.drawInputState.SetState();
            }
        }
    }

    public override void HideUI()
    {
    }

    private bool areCardsAnimating()
    {
        bool isStillAnimating = false;

        foreach (Card card in m_warCards)
        {
            if (card.cardUI.isAnimating)
            {
                isStillAnimating = true;
            }
        }

        return isStillAnimating;
    }
}
