/*
 * Initialize only logs an error and sets nothing up. The remaining handlers start a game, return
 * to the main menu, or fade out of the results scene.
 */
using BellesWar;
using Pelsatia;
using UnityEngine;

/// <summary>
/// The purpose of this panel is to give the player instructions upon launching the title scene.
/// </summary>
public class DemoInstructionPanelLogic : PanelLogicBase
{
    [SerializeField] private UITexture m_belleSplash;

    [SerializeField] private UIButton m_goButton;

    [SerializeField] private UITexture m_fireControllerTexture;
    [SerializeField] private UITexture m_xboxControllerTexture;

    public override void Initialize()
    {
        Debug.LogError("Shouldn't be here, this panel is for demo purposes only!");
    }

    private void InitializePlatformSpecificGamepadPanel()
    {
    }
    
//////////// OLD TUTORIAL DATA
    
    private void GoClicked(GameObject sender)
    {
        // Game-setup analytics fire only before the first play.
        if (coreInterface.GetPlays() < 1)
        {
            AppManagerBase<AnalyticsManager>.instance.AppFlowGameSetup();
        }

        TitleSceneController titleSceneController = 
            GameObject.Find("SceneController").GetComponent<TitleSceneController>();

        audioManager.Stop(AudioFeature.MUSIC);

        // With networking disabled, the title scene's loading state starts an AI match directly;
        // otherwise a gallop sound plays and the connect panel is pushed.
        if (networkConnectInterface.disabled)
        {
			titleSceneController.loadingState.SetState(GameOpponent.Style.AI);
        }
        else
        {
            audioManager.Play(AudioClipGroupName.VO_SFX_HORSE_GALLOP);
            PanelManager.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);
        }
    }
    
    private void BackClicked(GameObject sender)
    {
        // Each handler unsubscribes itself from ClickReceived before acting, so one subscription
        // fires at most once.
        UICamera.genericEventHandler.GetComponent<GenericEventListener>().
            ClickReceived -= BackClicked;
        // The background panel is pushed before the main menu panel.
        PanelManager.instance.Push("TitleScene/TitleSceneBGPanel", UIAnchor.Side.Center, true);
        PanelManager.instance.Push("TitleScene/MainMenuPanel", UIAnchor.Side.Center, true);
    }
    
    private void BackToTitle(GameObject sender)
    {
        UICamera.genericEventHandler.GetComponent<GenericEventListener>().
            ClickReceived -= BackToTitle;

        ResultsSceneController resultsSceneController = 
            GameObject.Find("SceneController").GetComponent<ResultsSceneController>();

        // Requires a ResultsSceneController on the scene's "SceneController" object.
        resultsSceneController.StartFade();
    }
    
    // END OLD TUTORIAL DATA
}
