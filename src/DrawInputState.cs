/*
 * Waits for each side to play a card, then moves to the draw wait state. Startup loads the game
 * times (from both sides' parameters in multiplayer, from local elapsed time against the AI),
 * resets the draw flags, picks the AI's random draw delay and tells the UI whether the draw button
 * is enabled. RunUpdate checks once for time up or no cards, then advances the input timer, fires
 * the AI draw and leaves when both sides have drawn or a timeout passes. Draws arrive as
 * "playerDraw" and "opponentDraw" messages; a local draw also sends "opponentDraw" to a human
 * peer.
 */
using UnityEngine;
using Pelsatia;

public class DrawInputState : StateBase<GameSceneState>
{
    #region Members
    private GameSceneController m_sceneController;
    /// <summary>
    /// Makes the time-up and out-of-cards check run once per Startup, on the first update.
    /// </summary>
    private bool m_timeChecked;

    private float m_remoteGameTime;
    private float m_localGameTime;

    private bool m_playerDraw;
    private bool m_opponentDraw;
    private bool m_aiDraw;
    /// <summary>
    /// A player who reuses a card cannot draw (the button is disabled) and counts as having drawn
    /// for the exit test.
    /// </summary>
    private bool m_reuseCard;

    private float m_inputTimer;
    /// <summary>
    /// Defaults to m_maxDrawTime and becomes the elapsed input time once the player draws; it is
    /// passed on to the draw wait state.
    /// </summary>
    private float m_playerInputTime;

    // This is a random number computed do we know when the AI should try to play a card.
    private float m_aiTimer;
    #endregion

    public DrawInputState( GameSceneController sceneController,GameSceneState identifier ) : base( sceneController.interfaces, sceneController, identifier )
    {
        m_sceneController = sceneController;
    }

    public void SetAi()
    {
        scene.state.SetStateAi( GetIdentifier(), new Parameters() );
    }

    public void SetState()
    {
        Parameters parameters = new Parameters();
        parameters.AddFloat("gameTime", m_sceneController.elapsedTime);

        scene.state.SetState( GetIdentifier(), parameters );
    }

    public override void Startup( Parameters localParameters, Parameters remoteParameters )
    {
        if( interfaces.core.opponent.isAi == false )
        {
            float defaultMaxTime = AppManagerBase<ConfigManager>.instance.gameConfig.m_maxTime;
            // A missing game time defaults to the configured maximum match time.
            localParameters.GetFloat( "gameTime", out m_localGameTime, defaultMaxTime );
            remoteParameters.GetFloat( "gameTime", out m_remoteGameTime, defaultMaxTime );

            Debug.Log("DrawCheckState|StartUp localGameTime: " + m_localGameTime
                + " remoteGameTime: " + m_remoteGameTime);
        }
        else
        {
            // Against the AI both times come from the local elapsed time.
            m_localGameTime = m_remoteGameTime = m_sceneController.elapsedTime;
        }

        m_timeChecked = false;

        Player player = m_sceneController.player;
        Player opponent = m_sceneController.opponent;

        m_playerDraw = false;
        m_opponentDraw = false;
        m_aiDraw = false;
        m_reuseCard = player.reuseCard;
        m_inputTimer = 0.0f;
        m_playerInputTime = AppManagerBase<ConfigManager>.instance.gameConfig.m_maxDrawTime;

        if( interfaces.core.opponent.isAi == true )
        {
            if( !opponent.reuseCard )
            {
                AI ai = interfaces.core.opponent.ai;
                m_aiTimer = Random.Range( ai.m_minDrawTime, AppManagerBase<ConfigManager>.instance.gameConfig.m_maxDrawTime );
            }
            else
            {
                // An AI that reuses its card never draws, because the timer can never reach
                // MaxValue.
                m_aiTimer = System.Single.MaxValue;
            }
        }

        if( m_stateStartEvent != null )
        {
            Parameters uiParameters = new Parameters();
            uiParameters.AddBool("enableButton", !m_reuseCard);

            m_stateStartEvent( uiParameters );
        }
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate( float deltaTime )
    {
        if( m_timeChecked == false )
        {
            m_timeChecked = true;

            // If either check is true this frame returns early; later frames continue because
            // m_timeChecked is already set.
            if( m_sceneController.CheckTimeUp( m_localGameTime, m_remoteGameTime ) || m_sceneController.CheckOutOfCards() )
            {
                return;
            }
        }

        CheckUpdate( deltaTime );
        CheckForEndOfGame();
    }

    protected override bool Message(string message, Parameters parameters)
    {
        bool bResult = false;
        switch (message)
        {
            case "opponentDraw":
                {
                    float inputTime;
                    Player opponent = m_sceneController.opponent;
                    parameters.GetFloat( "inputTime", out inputTime, 0.0f );

                    // An empty draw still marks the opponent as having drawn.
                    Card card = opponent.DrawCard();

                    if( card != null )
                    {
                        CardConfig cardData = AppManagerBase<ConfigManager>.instance.m_cardData;
                        card.cardUI.SlideCard( opponent.playPosition, opponent.PileCount( Player.Pile.PLAY ), cardData.m_cardSlideEndAngle, cardData.m_cardSlideInAnimationDelay,
                            cardData.m_cardSlideInAnimationTime, CardUI.CardSounds.DEAL );
                    }

                    m_opponentDraw = true;
                    bResult = true;
                    break;
                }
            case "playerDraw":
                {
                    // A repeated "playerDraw" is ignored and reported as not handled.
                    if( m_playerDraw == false )
                    {
                        OnPlayACard();
                        ProfileManager.instance.IncrementInt( ProfileEnum.HANDS_PLAYED );
                        bResult = true;
                    }
                    break;
                }
            default:
                {
                    Debug.LogWarning("Unknown message recieved in DrawInputState, Msg : " + message);

                    bResult = false;
                    break;
                }
        }

        return bResult;
    }

    public override void HideUI()
    {
    }

    protected void CheckUpdate( float deltaTime )
    {
        m_inputTimer += deltaTime;

        // The AI draws once, as soon as the timer passes its random delay, and reports that delay
        // as its input time.
        if( interfaces.core.opponent.isAi == true && m_inputTimer >= m_aiTimer && m_aiDraw == false )
        {
            Parameters parameters = new Parameters();
            parameters.AddFloat( "inputTime", m_aiTimer );

            scene.state.SendPeerMessage("opponentDraw", parameters);

            m_aiDraw = true;
        }

        // Leaves on a timeout (m_maxDrawTime in multiplayer, m_maxDrawTimeSP against the AI) or
        // when both sides count as drawn, where reusing a card counts as drawn. A reusing player
        // with an AI that has drawn moves on at once.
        if( ( interfaces.core.opponent.isMultiplayer && m_inputTimer >= AppManagerBase<ConfigManager>.instance.gameConfig.m_maxDrawTime ) ||
            ( interfaces.core.opponent.isAi && m_inputTimer >= AppManagerBase<ConfigManager>.instance.gameConfig.m_maxDrawTimeSP ) ||
            ( m_playerDraw && m_opponentDraw ) ||
            ( m_playerDraw && m_sceneController.opponent.reuseCard ) ||
            ( m_reuseCard && m_opponentDraw ) ||
            ( m_reuseCard && m_sceneController.opponent.reuseCard ) )
        {
            m_inputTimer = 0.0f;
            MoveToNextState( m_playerInputTime );
        }
    }

    private void CheckForEndOfGame()
    {
        if( m_sceneController.isTimeUp() == true )
        {
            // When the match time is up the player's card is played automatically, unless it was
            // already played or is being reused.
            if( m_playerDraw == false  && m_reuseCard == false)
            {
                OnPlayACard();
            }
        }
    }

    private void MoveToNextState( float inputTime )
    {
        // Guard against a negative input time.
        inputTime = inputTime < 0 ? 0 : inputTime;

        if( interfaces.core.opponent.isAi == true )
        {
            // The AI's scheduled draw time is passed on, even when it is MaxValue because the AI
            // reuses its card.
            m_sceneController.drawWaitState.SetAi( m_aiTimer );
        }

        m_sceneController.drawWaitState.SetState( inputTime );
    }

    public void OnPlayACard()
    {
        Player player = m_sceneController.player;

        Card card = player.DrawCard();

        if( card != null )
        {
            CardConfig cardData = AppManagerBase<ConfigManager>.instance.m_cardData;
            card.cardUI.SlideCard( player.playPosition, player.PileCount( Player.Pile.PLAY ), cardData.m_cardSlideEndAngle, cardData.m_cardSlideInAnimationDelay,
                cardData.m_cardSlideInAnimationTime, CardUI.CardSounds.DEAL );
        }

        m_playerDraw = true;
        // Records how long the player took; MoveToNextState passes this on.
        m_playerInputTime = m_inputTimer;

        // Only a human peer is told of the draw; the AI's draw comes from CheckUpdate.
        if( interfaces.core.opponent.isAi == false )
        {
            Parameters parameters = new Parameters();
            parameters.AddFloat( "inputTime", m_playerInputTime );

            scene.state.SendPeerMessage( "opponentDraw", parameters );
        }
    }

    public override void Shutdown()
    {
        if( m_stateEndEvent != null )
        {
            Parameters uiParameters = new Parameters();
            // The draw button is disabled on leaving.
            uiParameters.AddBool( "enableButton", false );

            m_stateEndEvent( uiParameters );
        }
    }
}
