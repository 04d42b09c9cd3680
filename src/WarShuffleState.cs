/*
 * Sits between war card deals. It reads the index sent by WarDrawState, and on its first update
 * runs the out-of-cards check and returns to WarDrawState with that same index.
 */
using UnityEngine;

public class WarShuffleState : StateBase<GameSceneState>
{
    private GameSceneController m_sceneController = null;
    private int                 m_localIndex      = WarDrawState.FIRST_INDEX;

    //--------------------------------------------------------------------------

    public WarShuffleState(GameSceneController sceneController, GameSceneState identifier)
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

    public override bool SkipSync()
    {
        return true;
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        ParsePlayer(localParameters,  out m_localIndex, "player");
    }

    public override void RunUpdate(float deltaTime)
    {
        // The result of CheckOutOfCards is ignored, and the return to WarDrawState happens on
        // every update.
        m_sceneController.CheckOutOfCards();
        m_sceneController.warDrawState.SetState(m_localIndex);
    }

    private void ParsePlayer(Parameters parameters, out int index, string who)
    {
        // A missing index defaults to LAST_INDEX, which makes WarDrawState deal one final pair.
        bool indexParsed = parameters.GetInt(   "index", out index, WarDrawState.LAST_INDEX);

        if (!indexParsed)
        {
            Debug.LogWarning("WarShuffle " + who + " parameter error");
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
