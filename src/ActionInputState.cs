/*
 * Collects the local player's weapon choice after the cards are compared, within a countdown taken
 * from the game config, and passes it to the action wait state. Startup checks the draw result
 * reported by both sides, records which weapons the player may use and tells the UI. Each frame
 * the countdown runs down, and on expiry or when the match time is up a PASS is sent. The "OnGun"
 * and "OnKnife" messages send PRIMARY or SECONDARY when that weapon is available. Against an AI
 * opponent, SetActionWait also chooses the AI's action from its weapon chances and queues it
 * before the local action.
 */
using UnityEngine;
using Pelsatia;

public class ActionInputState : StateBase<GameSceneState>
{
    #region Members
    /// <summary>
    /// Set on the first gun or knife use and never cleared here; together with GetPlays() &lt; 1
    /// they limit the AppFlowUsedWeapon analytics call to the first weapon use before any play is
    /// counted.
    /// </summary>
    private bool m_usedGunOnce;
    private bool m_usedKnifeOnce;
    private GameSceneController m_sceneController;

    /// <summary>
    /// The result of the draw.  This is initally set by the DrawCheckState logic, and used by the attack/defend states.
    /// </summary>
    private CardDeck.Result m_result;

    /// <summary>
    /// Seconds left for input; reloaded from m_actionTimer on every Startup and decremented in
    /// RunUpdate.
    /// </summary>
    private float m_actionInputTimer = 0.0f;

    /// <summary>
    /// Captured at Startup from the player's primaryAvailable and secondaryAvailable; OnGun and
    /// OnKnife do nothing while the matching flag is false.
    /// </summary>
    private bool m_bHasAttack;
    private bool m_bHasDefense;
    #endregion

    public ActionInputState( GameSceneController sceneController, GameSceneState identifier ) : base( sceneController.interfaces, sceneController, identifier )
    {
        m_sceneController = sceneController;
    }

    /// <summary>
    /// Queues the AI side's parameters; DrawWaitState calls this before SetState, passing a result
    /// mirrored to the AI's point of view.
    /// </summary>
    public void SetAi( CardDeck.Result result )
    {
        Parameters parameters = new Parameters();
        parameters.Add( "result", result );

        scene.state.SetStateAi( GetIdentifier(), parameters );
    }

    public void SetState( CardDeck.Result result )
    {
        Parameters parameters = new Parameters();
        parameters.Add( "result", result );

        scene.state.SetState( GetIdentifier(), parameters );
    }

    private void ParsePlayer( Parameters parameters, out CardDeck.Result result, string who )
    {
        // A missing "result" key yields WAR and a warning; who only labels the log line.
        bool bParsedData = parameters.GetEnum( "result", out result, CardDeck.Result.WAR );

        if( !bParsedData )
        {
            Debug.LogWarning( "ActionInput " + who + " parameter error" );
        }
    }

    public override void Startup( Parameters localParameters, Parameters remoteParameters )
    {
        m_actionInputTimer = AppManagerBase<ConfigManager>.instance.gameConfig.m_actionTimer;

        CardDeck.Result localResult;
        ParsePlayer( localParameters, out localResult, "player" );

        CardDeck.Result peerResult;
        ParsePlayer( remoteParameters, out peerResult,"opponent" );

        // Accepts the local result when the two differ and the local one is not WAR, or when both
        // are WAR. Local PLAYER with peer OPPONENT_AI is kept; both PLAYER, or local WAR with peer
        // PLAYER, falls back to WAR.
        if( ( localResult != peerResult && localResult != CardDeck.Result.WAR ) || ( localResult == peerResult && localResult == CardDeck.Result.WAR ) )
        {
            m_result = localResult;
        }
        else
        {
            Debug.LogWarning( "ActionInput result mismatch: " + localResult + "/" + peerResult );

            m_result = CardDeck.Result.WAR;
        }

        Player player = m_sceneController.player;

        m_bHasDefense = player.secondaryAvailable;
        m_bHasAttack = player.primaryAvailable;

        if( m_stateStartEvent != null )
        {
            Parameters uiParameters = new Parameters();
            uiParameters.AddBool( "hasAttack", m_bHasAttack );
            uiParameters.AddBool( "hasDefense", m_bHasDefense );

            m_stateStartEvent( uiParameters );
        }
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate( float deltaTime )
    {
        m_actionInputTimer -= deltaTime;

        // A timeout passes 0 as time remaining, so the recorded action time is the full configured
        // timer.
        if( m_actionInputTimer <= 0.0f || m_sceneController.isTimeUp() == true )
        {
            SetActionWait( Player.Action.PASS , 0.0f);
            return;
        }
    }

    private void SetActionWait( Player.Action action, float timeRemaining)
    {
        // Time taken rather than time left: with a 5 second timer and 3.2 seconds remaining,
        // actionTime is 1.8.
        float actionTime = AppManagerBase<ConfigManager>.instance.gameConfig.m_actionTimer - timeRemaining;

        if( interfaces.core.opponent.isAi == true )
        {
            // This selects the AI action based on the random action time and weapon-specific AI probability weights.

            Player.Action aiAction = Player.Action.PASS;
            float aiTime = 0.0f;

            // Once the match time is up the AI keeps PASS with a time of 0.
            if( m_sceneController.isTimeUp() == false )
            {
                Player player = m_sceneController.player;
                Player opponent = m_sceneController.opponent;

                int playerPoints = player.GetPlayCard().GetPoints();
                int opponentPoints = opponent.GetPlayCard().GetPoints();

                AI ai = interfaces.core.opponent.ai;

                PrimaryWeaponAI primaryWeaponAI = ai.GetPrimaryAi( opponent.primaryWeapon );
                SecondaryWeaponAI secondaryWeaponAI = ai.GetSecondaryAi( opponent.secondaryWeapon );

                playerPoints = ai.AdjustedPointValue( playerPoints );
                opponentPoints = ai.AdjustedPointValue( opponentPoints );

                // A weapon the opponent cannot use gets a chance of 0, which can never reach the
                // 100 threshold below.
                int primaryChance = opponent.primaryAvailable ? primaryWeaponAI.GetChance( m_result, opponentPoints, playerPoints ) : 0;
                int secondaryChance = opponent.secondaryAvailable ? secondaryWeaponAI.GetChance( m_result, opponentPoints, playerPoints ) : 0;

                // Adds 20 to the weapon the AI holds more than twice as many of; primary is tested
                // first, so at most one gets the bonus. With primaryCount 5 and secondaryCount 2,
                // 5 > 4 and primary gains 20.
                if( primaryChance > 0 && opponent.primaryCount > opponent.secondaryCount * 2 )
                {
                    primaryChance += 20;
                }
                else if( secondaryChance > 0 && opponent.secondaryCount > opponent.primaryCount * 2 )
                {
                    secondaryChance += 20;
                }

                // A weapon is chosen only at 100 or more, and primary wins ties: primary 90+20=110
                // against secondary 100 gives PRIMARY, both at 100 gives PRIMARY, both below 100
                // leaves PASS.
                if( primaryChance >= secondaryChance && primaryChance >= 100)
                {
                    aiAction = Player.Action.PRIMARY;
                }
                else if( secondaryChance > primaryChance && secondaryChance >= 100)
                {
                    aiAction = Player.Action.SECONDARY;
                }

                if(aiAction != Player.Action.PASS )
                {
                    // Only a real action gets a random delay between the AI's minimum and maximum
                    // action times.
                    aiTime = Random.Range( ai.m_minActionTime, ai.m_maxActionTime );
                }
            }

                // The AI's parameters are queued before the local SetState below, for every action
                // including PASS.
                m_sceneController.actionWaitState.SetAi( aiAction, aiTime );
            }

            m_sceneController.actionWaitState.SetState( action, actionTime );
        }

    protected override bool Message( string message, Parameters parameters )
    {
        // After time is up no message is consumed, so weapon input is ignored.
        if( m_sceneController.isTimeUp() == false )
        {
            if( message == "OnKnife" )
            {
                AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint( "OnKnife" );

                // The analytics call needs no plays yet and no earlier gun or knife use in this
                // state object.
                if( interfaces.core.GetPlays() < 1 && !m_usedGunOnce && !m_usedKnifeOnce )
                {
                    AppManagerBase<AnalyticsManager>.instance.AppFlowUsedWeapon();
                }
                m_usedKnifeOnce = true;

                OnKnife();
            }
            else if( message == "OnGun" )
            {
                AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint( "OnGun" );

                if( interfaces.core.GetPlays() < 1 && !m_usedGunOnce && !m_usedKnifeOnce )
                {
                    AppManagerBase<AnalyticsManager>.instance.AppFlowUsedWeapon();
                }
                m_usedGunOnce = true;

                OnGun();
            }
            else
            {
                return false;
            }

            return true;
        }

        return false;
    }

    private void OnKnife()
    {
        // Without an available defense weapon the press is ignored and the countdown keeps
        // running.
        if( m_bHasDefense == true )
        {
            SetActionWait( Player.Action.SECONDARY, m_actionInputTimer );
        }
    }

    private void OnGun()
    {
        // Without an available attack weapon the press is ignored and the countdown keeps running.
        if( m_bHasAttack == true )
        {
            SetActionWait( Player.Action.PRIMARY, m_actionInputTimer );
        }
    }

    public override void HideUI()
    {
    }

    public override void Shutdown()
    {
        // The end event carries no parameters.
        if( m_stateEndEvent != null )
        {
            m_stateEndEvent( null );
        }
    }
}
