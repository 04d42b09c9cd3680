/*
 * Game-scene state that waits for the dead man intro: Startup and Shutdown fire the inherited
 * start and end events, and the "AnimationEnd" message from the intro panel moves the scene to the
 * war start state.
 */
using BellesWar;

public class DeadManIntroState : StateBase<GameSceneState>
{
    private GameSceneController m_sceneController;

    public DeadManIntroState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetState()
    {
        // Sends empty parameters, since this state exchanges no data.
        scene.state.SetState(GetIdentifier(), new Parameters());
    }

    public void SetAi()
    {
        scene.state.SetStateAi(GetIdentifier(), new Parameters());
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        if (m_stateStartEvent != null)
        {
            m_stateStartEvent(null);
        }
    }

    protected override bool Message(string message, Parameters parameters)
    {
        switch (message)
        {
            // Returns true to mark the message handled; every other message returns false.
            case "AnimationEnd":
                m_sceneController.warStartState.SetState();
                return true;
        }
        return false;
    }

    public override void Shutdown()
    {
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
