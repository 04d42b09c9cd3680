/*
 * Game-scene state that exchanges dead-man status between the two sides and then picks the next
 * state. SetState and SetAi send the local status as the "deadManStatus" parameter. On Startup the
 * remote value goes to the registered callback, which DeadManController.Initialize sets to
 * UpdateDeadManStatus. The local status is read afterwards, so the branch sees any change just
 * made: IN_PROGRESS leads to the dead-man intro, and every other status leads to draw input.
 */
using System;
using BellesWar;

public class DeadManCheckState : StateBase<GameSceneState>
{
    private System.Action<DeadManStatus> m_deadManCheckStateAction = null;
    private GameSceneController m_sceneController = null;

    public DeadManCheckState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetAi()
    {
        Parameters parameters = new Parameters();
        parameters.Add<DeadManStatus>("deadManStatus", DeadManController.instance.deadManStatus);
        // Enters this state on the AI side, carrying the same local status.
        scene.state.SetStateAi(GetIdentifier(), parameters);
    }

    public void SetState()
    {
        Parameters parameters = new Parameters();
        parameters.Add<DeadManStatus>("deadManStatus", DeadManController.instance.deadManStatus);
        scene.state.SetState(GetIdentifier(), parameters);
    }

    public void RegisterDeadManCheckStateAction(System.Action<DeadManStatus> action)
    {
        m_deadManCheckStateAction += action;
    }

    public void UregisterDeadManCheckStateAction()
    {
        // Drops every registered callback at once, not just one.
        m_deadManCheckStateAction = null;
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        DeadManStatus opponentStatus;
        // A missing remote value becomes NONE, which the controller logs as an error.
        remoteParameters.GetEnum<DeadManStatus>("deadManStatus", out opponentStatus, DeadManStatus.NONE);

        if (m_deadManCheckStateAction != null)
        {
            m_deadManCheckStateAction(opponentStatus);
        }

        // Read after the callback so it reflects any transition just made.
        DeadManStatus playerStatus = DeadManController.instance.deadManStatus;
        switch (playerStatus)
        {
            case DeadManStatus.IN_PROGRESS:
                // When the opponent is AI, its side is moved to the intro first, then the local
                // side.
                if (interfaces.core.opponent.isAi) m_sceneController.deadManIntroState.SetAi();
                m_sceneController.deadManIntroState.SetState();
                break;
            default:
                // Same ordering as above: the AI side enters draw input before the local side
                // does.
                if (interfaces.core.opponent.isAi) m_sceneController.drawInputState.SetAi();
                m_sceneController.drawInputState.SetState();
                break;
        }
    }

    public override void Shutdown()
    {
        // Passes null because this state hands no parameters to end listeners.
        if (m_stateEndEvent != null)
        {
            m_stateEndEvent(null);
        }
    }

    public override void RunUpdate(float deltaTime)
    {
    }

    public override void HideUI()
    {
    }

    public override void RunGui()
    {
    }
}
