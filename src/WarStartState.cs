/*
 * Runs the start of a war round in the game scene. On entry it counts a war and a hand for both
 * players, bumps the war counter and plays the matching war animation. Each update then waits for
 * that clip to end before moving to the war shuffle state.
 */
using UnityEngine;
using Pelsatia;

public class WarStartState : StateBase<GameSceneState>
{
    GameSceneController m_sceneController = null;

    /// <summary>
    /// GameSwfAnims.MAX marks that no war animation is in play.
    /// </summary>
    GameSwfAnims m_warStartSwf;

    public WarStartState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;

        m_warStartSwf = GameSwfAnims.MAX;
    }

    public void SetState()
    {
        scene.state.SetState(GetIdentifier(), new Parameters());
    }

    public override bool SkipSync()
    {
        // Always true, so this state is entered without waiting on a remote command.
        return true;
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        if (m_stateStartEvent != null)
            m_stateStartEvent(null);

        m_sceneController.player.IncrementTotalWars();
        m_sceneController.player.IncrementHandsPlayed();
        m_sceneController.opponent.IncrementTotalWars();
        m_sceneController.opponent.IncrementHandsPlayed();

        int warCount = m_sceneController.GetWarCount() + 1;

        m_sceneController.SetWarCount(warCount);

        // The first and second wars get their own animation and checkpoint; a third or any later
        // war reuses the level-three ones.
        if (warCount == 1)
        {
            AnalyticsManager.instance.RegisterCheckpoint( "WAR_LEVEL_ONE" );
            m_warStartSwf = GameSwfAnims.WAR_LEVEL_ONE;
        }
        else if (warCount == 2)
        {
            AnalyticsManager.instance.RegisterCheckpoint( "WAR_LEVEL_TWO" );
            m_warStartSwf = GameSwfAnims.WAR_LEVEL_TWO;
        }
        else
        {
            AnalyticsManager.instance.RegisterCheckpoint( "WAR_LEVEL_THREE" );
            m_warStartSwf = GameSwfAnims.WAR_LEVEL_THREE;
        }

        interfaces.swf.SetSwfObjectActive(m_warStartSwf, true);
        interfaces.swf.PlayMovieClip(m_warStartSwf, interfaces.audio.enableAudio);
    }

    public override void RunUpdate(float deltaTime)
    {
        // Polled each frame, so the transition happens on the first update after the clip stops.
        if (!interfaces.swf.IsMovieClipPlaying(m_warStartSwf))
        {
            interfaces.swf.SetSwfObjectActive(m_warStartSwf, false);
            interfaces.swf.StopMovieClip(m_warStartSwf);
            m_warStartSwf = GameSwfAnims.MAX;
            m_sceneController.warShuffleState.SetState(-1);
        }
    }

    public override void Shutdown()
    {
    }

    public override void RunGui()
    {
    }

    public override void HideUI()
    {
    }
}
