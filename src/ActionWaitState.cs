/*
 * Resolves the actions both sides chose, plays the weapon animations, and once everything has
 * finished animating chooses the next state from the cards' points. Startup parses each side's
 * action and time, builds a WeaponActionLogic for each and links them to each other, updates
 * cooldowns and weapon records, then starts both animations. Animation end callbacks set one done
 * flag per side. RunUpdate waits for both flags, captures the play cards, waits for their card
 * animations, then goes to hand wait, war result or war start.
 */
using UnityEngine;
using Pelsatia;

public class ActionWaitState : StateBase<GameSceneState>
{
    #region Members
    private GameSceneController m_sceneController;

    private Player.Action m_localAction;
    private float m_localActionTime;
    private Player.Action m_remoteAction;
    private float m_remoteActionTime;

    private Player m_player;
    private Player m_opponent;

    /// <summary>
    /// Two-step gate in RunUpdate: false until the play cards are captured, true afterwards; reset
    /// on each Startup.
    /// </summary>
    private bool m_setActionEffect = false;

    private Card m_playerCard = null;
    private Card m_opponentCard = null;

    /// <summary>
    /// Set either when a side passes or from the animation end callback; cleared only in RunUpdate
    /// just before leaving, since Startup does not reset them.
    /// </summary>
    private bool m_playerWeaponAnimDone = false;
    private bool m_opponentWeaponAnimDone = false;
    #endregion

    public ActionWaitState( GameSceneController sceneController, GameSceneState identifier ) : base( sceneController.interfaces, sceneController, identifier )
    {
        m_sceneController = sceneController;
    }

    public void SetAi( Player.Action action, float time )
    {
        Parameters parameters = new Parameters();
        parameters.Add( "action", action );
        parameters.AddFloat( "time", time );

        // Queues the AI side's action and time; callers run this before SetState.
        scene.state.SetStateAi( GetIdentifier(), parameters );
    }

    public void SetState( Player.Action action, float time )
    {
        Parameters parameters = new Parameters();
        parameters.Add( "action", action );
        parameters.AddFloat( "time", time );

        scene.state.SetState( GetIdentifier(), parameters );
    }

    private void ParsePlayer( Parameters parameters, out Player.Action action, out float time, string who )
    {
        // A missing action becomes NONE, which PlayWeaponAnimation treats like PASS; a missing
        // time defaults to the full m_actionTimer.
        bool bParsedAction = parameters.GetEnum( "action", out action, Player.Action.NONE );
        bool bParsedTime = parameters.GetFloat( "time", out time, AppManagerBase<ConfigManager>.instance.gameConfig.m_actionTimer );

        if( !bParsedAction || !bParsedTime )
        {
            Debug.LogWarning( "ActionWait " + who + " parameter error" );
        }
    }

    public override void Startup( Parameters localParameters, Parameters remoteParameters )
    {
        ParsePlayer( localParameters, out m_localAction, out m_localActionTime, "player" );
        ParsePlayer( remoteParameters, out m_remoteAction, out m_remoteActionTime, "opponent" );

        m_player = m_sceneController.player;
        m_opponent = m_sceneController.opponent;

        WeaponActionLogic localLogic = WeaponActionLogic.CreatePlayerAction( m_localAction, m_localActionTime, m_player );
        WeaponActionLogic remoteLogic = WeaponActionLogic.CreatePlayerAction( m_remoteAction, m_remoteActionTime, m_opponent );

        // Each logic receives the other side's, so both are linked before actionResultIndex is
        // read for RecordWeaponUsed.
        localLogic.SetResult(remoteLogic);
        remoteLogic.SetResult(localLogic);

        // Cooldowns for both players are processed before this round's weapon use is recorded.
        m_player.ProcessReuseAndCooldowns();
        m_opponent.ProcessReuseAndCooldowns();
        m_player.RecordWeaponUsed(localLogic.actionResultIndex);
        m_opponent.RecordWeaponUsed(remoteLogic.actionResultIndex);

        // Both animations start in the same frame; each side's done flag is set independently.
        PlayWeaponAnimation(localLogic, m_player, m_opponent);
        PlayWeaponAnimation(remoteLogic, m_opponent, m_player);

        m_setActionEffect = false;
    }

    public override void RunGui()
    {
    }

    private void PlayWeaponAnimation(WeaponActionLogic actionLogic, Player owner, Player peer)
    {
        switch (actionLogic.action)
        {
            case Player.Action.PRIMARY:
                // The attack count is decremented before the animation starts.
                owner.DecrementAttack();
                //Check what the peer has placed against this and play the appropriate animation
                PlayAttackAnimation(owner.primaryWeapon, owner, peer, actionLogic);
                break;

            case Player.Action.SECONDARY:
                // The defense count is decremented before the animation starts.
                owner.DecrementDefense();
                //Check what the peer has placed against this and play the appropriate animation
                PlayDefendAnimation(owner.secondaryWeapon, owner, peer, actionLogic);
                break;

            case Player.Action.PASS:
            default:
                // Bypass playing the weapon animation.
                if (owner.whoAmI == Player.Who.PLAYER)
                {
                    // No animation runs for a pass or NONE, so no end callback will arrive and the
                    // flag is set here instead.
                    m_playerWeaponAnimDone = true;
                }
                else
                {
                    m_opponentWeaponAnimDone = true;
                }
                break;
        }
    }

    private void PlayAttackAnimation(PrimaryWeapon attackWeapon, Player owner, Player peer, WeaponActionLogic actionLogic)
    {
        switch (attackWeapon)
        {
            case PrimaryWeapon.GUN:
                // Each animation is anchored on the scene object named "CenterAnchor" and reports
                // back through OnEndWeaponAnimation.
                GunAnimation.Play(GameObject.Find("CenterAnchor"), owner, peer, actionLogic, null, OnEndWeaponAnimation);
                break;
            case PrimaryWeapon.TEQUILA:
                TequilaAnimation.Play(GameObject.Find("CenterAnchor"), owner, peer, actionLogic, null, OnEndWeaponAnimation);
                break;
            case PrimaryWeapon.LASSO:
                LassoAnimation.Play(GameObject.Find("CenterAnchor"), owner, peer, actionLogic, null, OnEndWeaponAnimation);
                break;
        }
    }

    private void PlayDefendAnimation(SecondaryWeapon defendWeapon, Player owner, Player peer, WeaponActionLogic actionLogic)
    {
        switch (defendWeapon)
        {
            case SecondaryWeapon.KNIFE:
                KnifeAnimation.Play(GameObject.Find("CenterAnchor"), owner, peer, actionLogic, null, OnEndWeaponAnimation);
                break;
            case SecondaryWeapon.DYNAMITE:
                DynamiteAnimation.Play(GameObject.Find("CenterAnchor"), owner, peer, actionLogic, null, OnEndWeaponAnimation);
                break;
            case SecondaryWeapon.SMOKE_BOMB:
                SmokebombAnimation.Play(GameObject.Find("CenterAnchor"), owner, peer, actionLogic, null, OnEndWeaponAnimation);
                break;
        }
    }

    private void OnEndWeaponAnimation(object sender, System.EventArgs e)
    {
        // The sender is cast to WeaponAnimation, and its weaponOwner chooses which side's flag to
        // set.
        WeaponAnimation anim = (WeaponAnimation)sender;

        if (anim.weaponOwner == Player.Who.PLAYER)
        {
            m_playerWeaponAnimDone = true;
        }
        else
        {
            m_opponentWeaponAnimDone = true;
        }
    }

    public override void RunUpdate(float deltaTime)
    {
        // Nothing advances until both sides have finished or skipped their weapon animation.
        if( !m_playerWeaponAnimDone || !m_opponentWeaponAnimDone )
        {
            return;
        }

        if( m_setActionEffect == false )
        {
            // The first frame after both flags are set only captures the play cards and returns,
            // so the card animation checks start one frame later at the earliest.
            m_playerCard = m_player.GetPlayCard();
            m_opponentCard = m_opponent.GetPlayCard();

            m_setActionEffect = true;
            return;
        }
        else if( m_playerCard != null && m_playerCard.cardUI.isAnimating == true )
        {
            return;
        }
        else if( m_opponentCard != null && m_opponentCard.cardUI.isAnimating == true )
        {
            return;
        }

        if( m_setActionEffect == true )
        {
            // Both flags are cleared before leaving because Startup does not reset them.
            m_playerWeaponAnimDone = false;
            m_opponentWeaponAnimDone = false;

            MoveToNextState();
        }
    }

    public override void Shutdown()
    {
        // Clearing hasDrawnCard lets DrawWaitState draw a fresh card for each side next time.
        Player player = m_sceneController.player;
        Player opponent = m_sceneController.opponent;

        player.hasDrawnCard = false;
        opponent.hasDrawnCard = false;
    }

    public override void HideUI()
    {
    }

    private void MoveToNextState()
    {
        // Check the winner and set the WarResults state, which results in a the game moving forward
        // into the next war.
        int playerCount = m_player.GetPlayCard().GetPoints();
        // Points are read again from the current play cards at this point, not from the values
        // used in DrawWaitState.
        int opponentCount = m_opponent.GetPlayCard().GetPoints();
        CardDeck.Result result = CardDeck.GetDrawResult( playerCount, opponentCount );

        int warCount = m_sceneController.GetWarCount();
        bool bInfiniteWar = AppManager.instance.cheats.infiniteWar;
        // The forceWar cheat applies only to the first war (warCount 0) unless infiniteWar is also
        // set.
        bool bForceWar = AppManager.instance.cheats.forceWar && ( warCount == 0 || bInfiniteWar );

        // A winner during a war (warCount > 0) goes to war result with the captured cards, and a
        // winner outside a war goes to hand wait. A tie, or any forced war, starts a war: with
        // forceWar on and warCount 1 but infiniteWar off, a PLAYER result still goes to war
        // result.
        if( bForceWar == false && result == CardDeck.Result.PLAYER )
        {
            if( warCount > 0 )
            {
                SetWarResult( m_playerCard, m_opponentCard );
            }
            else
            {
                SetHandWait();
            }
        }
        else if( bForceWar == false && result == CardDeck.Result.OPPONENT_AI )
        {
            if( warCount > 0 )
            {
                SetWarResult( m_playerCard, m_opponentCard );
            }
            else
            {
                SetHandWait();
            }
        }
        else
        {
            SetWarStart();
        }
    }

    private void SetHandWait()
    {
        // The AI's parameters are queued before the local SetState.
        if( interfaces.core.opponent.isAi == true )
        {
            m_sceneController.handWaitState.SetAi();
        }

        m_sceneController.handWaitState.SetState();
    }

    private void SetWarStart()
    {
        m_sceneController.warStartState.SetState();
    }

    private void SetWarResult( Card playerCard, Card opponentCard )
    {
        // The cards are stored on the scene controller for the war result state to read.
        m_sceneController.localCard = playerCard;
        m_sceneController.remoteCard = opponentCard;

        if( interfaces.core.opponent.isAi == true )
        {
            m_sceneController.warResultState.SetAi();
        }

        m_sceneController.warResultState.SetState();
    }
}
