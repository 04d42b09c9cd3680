/*
 * Controls the deck button the player taps to draw a card. On Initialize it shows the current
 * deck's icon, tints a glow with player 0's colour, and starts with the button disabled and the
 * glow hidden. The draw-input state's START and END events both go to one handler, which enables
 * or disables the button from the event's enableButton parameter. While the button is enabled,
 * Update pulses the glow alpha, and a click sends playerDraw to the scene state machine only
 * during DRAW_INPUT.
 */
using UnityEngine;
using Pelsatia;

public class DeckInputPanelLogic : Pelsatia.PanelLogicBase
{
    [SerializeField]
    private GameObject m_deckContainer;
    [SerializeField]
    private GameObject m_deckButton;
    [SerializeField]
    private GameObject m_deckGlowSprite;

    private UITexture m_deckGlowSpriteTexture;

    private UIButton m_deckButtonComponent;

    private GameSceneController m_sceneController;

    public override void Initialize()
    {
        LoadAssetBundleTextures();

        m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();

        // Get ui components
        UITexture deckButtonImage = m_deckButton.GetComponentInChildren<UITexture>();

        BellesWar.DeckManager.Deck currentPlayerDeck = AppManagerBase<BellesWar.DeckManager>.instance.currentDeck;

        deckButtonImage.mainTexture = currentPlayerDeck.data.m_deckIcon;
        deckButtonImage.MarkAsChanged();

        m_deckGlowSpriteTexture = m_deckGlowSprite.GetComponent<UITexture>();

        m_deckGlowSpriteTexture.color = m_sceneController.GetPlayerColor(0);

        // Hook up the state controls
        m_sceneController.drawInputState.RegisterStateEvent(OnEnableDrawInputStateButtons, StateEventType.START);
        // The same handler serves both ends of the state; the event parameters, not the event
        // type, decide whether the button is enabled.
        m_sceneController.drawInputState.RegisterStateEvent(OnEnableDrawInputStateButtons, StateEventType.END);
    
        // Button hookups
        UIEventListener.Get(m_deckButton).onClick = OnPlayACard;

        m_deckButtonComponent = m_deckButton.GetComponent<UIButton>();
        if(m_deckButtonComponent == null)
        {
            UnityEngine.Debug.LogError("Deck Button is missing the UIButton component!");
            // Returns before the button is disabled and the glow is hidden.
            return;
        }

        m_deckButtonComponent.isEnabled = false;

        m_sceneController.SetTransparency(m_deckGlowSpriteTexture, 0.0f);
    }

    private void OnPlayACard(GameObject sender)
    {
        StateManager<GameSceneState> stateManager = m_sceneController.state;
        
        AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("OnPlayACard");

        // Clicks in any other state are still recorded by the analytics checkpoint above but
        // otherwise ignored.
        if(stateManager.CurrentState() == GameSceneState.DRAW_INPUT)
        {
            stateManager.SendMessage("playerDraw");
        }
    }

    private void Update()
    {
        if(m_deckButtonComponent.isEnabled)
        {
            // PingPong moves from 0 to 1 and back every 2 seconds, so the alpha swings between 1.0
            // and 0.2; at 0.5 seconds the weight is 0.5 and the alpha 0.6.
            float pulseWeight = Mathf.PingPong(Time.time, 1.0f);
            float pulseResult = Mathf.Lerp(1.0f, 0.2f, pulseWeight);

            m_sceneController.SetTransparency(m_deckGlowSpriteTexture, pulseResult);
        }
    }

    private void OnEnableDrawInputStateButtons(Parameters parameters)
    {
        bool enableButton = false;
        // A missing enableButton entry falls back to false, which disables the button and hides
        // the glow.
        parameters.GetBool("enableButton", out enableButton, false);

        m_deckButtonComponent.isEnabled = enableButton;

        float alpha = enableButton == true ? 1.0f : 0.0f;
        m_sceneController.SetTransparency(m_deckGlowSpriteTexture, alpha);
    }

    public override void Uninitialize()
    {   
        m_sceneController.drawInputState.UnregisterStateEvent(OnEnableDrawInputStateButtons, StateEventType.START);
        m_sceneController.drawInputState.UnregisterStateEvent(OnEnableDrawInputStateButtons, StateEventType.END);
    }
}
