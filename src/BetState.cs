/*
 * Runs the betting phase: each side submits a purse amount, Startup sets opponentCanBet from the
 * remote purse, and an "OnBetLocked" message stores the chosen bet and moves both sides to the
 * ready state. Shutdown passes the stored bet to the UI as "betAmount".
 */
using UnityEngine;
using Pelsatia;

public class BetState : StateBase<GameSceneState>
{
    #region Members
    private GameSceneController m_sceneController;

    private bool m_opponentCanBet;
    private int m_betAmount;
    #endregion

    public BetState( GameSceneController sceneController, GameSceneState identifier ) : base( sceneController.interfaces, sceneController, identifier )
    {
        m_sceneController = sceneController;
    }

    public bool opponentCanBet
    {
        get
        {
            return m_opponentCanBet;
        }
    }

    public void SetAi()
    {
        // The AI side's purse is the MAXIMUM bet amount, while the local side sends its gold coin
        // balance.
        int purseAmount = AppManagerBase<BellesWar.CurrencyManager>.instance.GetBetAmount( BetType.MAXIMUM );

        Parameters parameters = new Parameters();
        parameters.AddInt( "purseAmount", purseAmount );

        scene.state.SetStateAi( GetIdentifier(), parameters );
    }

    public void SetState()
    {
        int purseAmount = AppManagerBase<BellesWar.CurrencyManager>.instance.goldCoinBalance;

        Parameters parameters = new Parameters();
        parameters.AddInt( "purseAmount", purseAmount );

        scene.state.SetState( GetIdentifier(), parameters );
    }

    public override void Startup( Parameters localParameters, Parameters remoteParameters )
    {
        int purseAmount = 0;
        // A missing purse counts as 0, so the opponent is treated as unable to bet.
        remoteParameters.GetInt( "purseAmount", out purseAmount, 0 );

        m_opponentCanBet = purseAmount > 0;

        if( m_stateStartEvent != null )
        {
            m_stateStartEvent( null );
        }
    }

    protected override bool Message( string message, Parameters parameters )
    {
        if( message == "OnBetLocked" )
        {
            m_betAmount = 0;
            // The bet is read from the "BetType" key, defaulting to 0, and kept for Shutdown.
            parameters.GetInt( "BetType", out m_betAmount, 0 );

            // The AI's ready parameters are queued before the local SetState.
            if( interfaces.core.opponent.isAi == true )
            {
                m_sceneController.readyState.SetAi();
            }

            m_sceneController.readyState.SetState( m_betAmount );
        }
        else
        {
            // Any other message is left unhandled.
            return false;
        }

        return true;
    }

    public override void Shutdown()
    {
        if( m_stateEndEvent != null )
        {
            Parameters parameters = new Parameters();
            parameters.AddInt( "betAmount", m_betAmount );

            m_stateEndEvent( parameters );
        }
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate( float deltaTime )
    {
    }

    public override void HideUI()
    {
    }
}
