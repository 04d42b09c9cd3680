/*
 * Makes sure each side has a card in play, waits for the slide animations, flips both cards face
 * up, and once the flips finish compares points and passes the result to the action input state.
 * Against the AI it first queues a mirrored result for the AI side.
 */
using UnityEngine;
using Pelsatia;

public class DrawWaitState : StateBase<GameSceneState>
{
    #region Members
    private const float KNIFE_OVER_WAR_TIME = 0.5f;

    private GameSceneController m_sceneController;

    private bool m_cardsFlipped;

    private Card m_playerCard;
    private Card m_opponentCard;
    #endregion

    public DrawWaitState( GameSceneController sceneController, GameSceneState identifier ) : base( sceneController.interfaces, sceneController, identifier )
    {
        m_sceneController = sceneController;
    }

    public void SetAi( float time )
    {
        Parameters parameters = new Parameters();
        parameters.AddFloat( "time", time );

        scene.state.SetStateAi( GetIdentifier(), parameters );
    }

    public void SetState( float time )
    {
        Parameters parameters = new Parameters();
        parameters.AddFloat( "time", time );

        scene.state.SetState( GetIdentifier(), parameters );
    }

    public override void Startup( Parameters localParameters, Parameters remoteParameters )
    {
        CardConfig cardData = AppManagerBase<ConfigManager>.instance.m_cardData;

        Player player = m_sceneController.player;
        Player opponent = m_sceneController.opponent;

        // A card is drawn only when the side is neither reusing nor already holding a drawn card;
        // otherwise its current play card is used.
        if( player.reuseCard == false && player.hasDrawnCard == false )
        {
            m_playerCard = player.DrawCard();

            if( m_playerCard != null )
            {
                m_playerCard.cardUI.SlideCard( player.playPosition, player.PileCount( Player.Pile.PLAY ), cardData.m_cardSlideEndAngle, cardData.m_cardSlideInAnimationDelay,
                    cardData.m_cardSlideInAnimationTime, CardUI.CardSounds.DEAL );
            }
        }
        else
        {
            m_playerCard = player.GetPlayCard();
        }

        if( opponent.reuseCard == false && opponent.hasDrawnCard == false )
        {
            m_opponentCard = opponent.DrawCard();

            if( m_opponentCard != null )
            {
                m_opponentCard.cardUI.SlideCard( opponent.playPosition, opponent.PileCount( Player.Pile.PLAY ), cardData.m_cardSlideEndAngle, cardData.m_cardSlideInAnimationDelay,
                    cardData.m_cardSlideInAnimationTime, CardUI.CardSounds.DEAL );
            }
        }
        else
        {
            m_opponentCard = opponent.GetPlayCard();
        }

        // Reset so RunUpdate flips the cards once before moving on.
        m_cardsFlipped = false;
    }

    public override void Shutdown()
    {
        Player player = m_sceneController.player;
        Player opponent = m_sceneController.opponent;

        // Cleared so the next round's draw is not skipped.
        player.hasDrawnCard = false;
        opponent.hasDrawnCard = false;
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate( float deltaTime )
    {
        // Runs in two passes: once the slide animations end both cards are flipped, and once the
        // flips end the state moves on.
        if( m_playerCard.isAnimating == false && m_opponentCard.isAnimating == false )
        {
            if( m_cardsFlipped == false )
            {
                m_playerCard.cardUI.FlipCard( CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP );
                m_opponentCard.cardUI.FlipCard( CardUI.View.FACE, 0.0f, CardUI.CardSounds.FLIP );

                m_cardsFlipped = true;
            }
            else
            {
                MoveToNextState();
            }
        }
    }

    private void MoveToNextState()
    {
        int playerCount = m_playerCard.GetPoints();
        int opponentCount = m_opponentCard.GetPoints();
        CardDeck.Result result = CardDeck.GetDrawResult( playerCount, opponentCount );

        if( interfaces.core.opponent.isAi == true )
        {
            CardDeck.Result aiForceWar;

            // The AI receives the result from its own side: PLAYER becomes OPPONENT_AI and the
            // reverse, while WAR stays WAR. ActionInputState.Startup checks the two results
            // against each other.
            if( result == CardDeck.Result.PLAYER )
            {
                aiForceWar = CardDeck.Result.OPPONENT_AI;
            }
            else if( result == CardDeck.Result.OPPONENT_AI )
            {
                aiForceWar = CardDeck.Result.PLAYER;
            }
            else
            {
                aiForceWar = CardDeck.Result.WAR;
            }

            m_sceneController.actionInputState.SetAi( aiForceWar );
        }

        m_sceneController.actionInputState.SetState( result );
    }

    public override void HideUI()
    {
    }
}
