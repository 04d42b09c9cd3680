/*
 * Shows the war animation. Startup raises the start event and pushes the WarAnimationPanel at
 * screen center. This state never leaves on its own, so another part of the scene must change the
 * state.
 */
using UnityEngine;
using Pelsatia;

public class WarResultState : StateBase<GameSceneState>
{
    public WarResultState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
    }

    public void SetAi()
    {
        scene.state.SetStateAi(GetIdentifier(), new Parameters());
    }

    public void SetState()
    {
        scene.state.SetState(GetIdentifier(), new Parameters());
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        if (m_stateStartEvent != null)
        {
            m_stateStartEvent(null);
        }

        // The final false argument is passed unchanged to PanelManager.Push.
        AppMonoManagerBase<PanelManager>.instance.Push("BellsWarScene/WarAnimationPanel", UIAnchor.Side.Center, false);
    }

    public override void Shutdown()
    {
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
    }

    public override void HideUI()
    {
    }

}
