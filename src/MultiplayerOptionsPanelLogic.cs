/*
 * Builds the multiplayer options menu, which has two buttons. The automatch button sends the
 * player down one of several paths. Which path depends on whether the account is authorized,
 * whether any badges remain, and whether a match invite is waiting for a response. The
 * leaderboards button opens the leaderboards only when an account is available; otherwise it shows
 * a popup. Initialize wires both click handlers and attaches the back button panel. Uninitialize
 * detaches that panel again with the same path and side.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

/// This panel logic controls the user interface located at:
/// Resources/Scene/TitleScene/MultiplayerOptionsPanel
public class MultiplayerOptionsPanelLogic : PanelLogicBase {
	[SerializeField] private UIButton m_automatchButton;
	[SerializeField] private UIButton m_leaderboardsButton;
	
	private GameObject m_backBtnPanel;


	private const string INVITE_PENDING_TITLE = "Match Invite Pending";
	private const string INVITE_PENDING_MESSAGE = "Would you like to accept a match invitation from {0}?";

	public override void Initialize()
    {
        this.LoadAssetBundleTextures();
		
		// Handlers are assigned rather than added, so any onClick already set on these listeners
		// is replaced.
		UIEventListener.Get(this.m_automatchButton.gameObject).onClick = this.OnAutomatchClicked;
		UIEventListener.Get(this.m_leaderboardsButton.gameObject).onClick = this.OnLeaderboardsClicked;

		this.m_backBtnPanel = this.Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}
	 
	private void OnAutomatchClicked(GameObject sender)
    {        
        // Runs before any of the account checks, so it happens on every automatch click, including
        // clicks that end at the sign-in popup.
        GameObject.Find("SceneController").GetComponent<TitleSceneController>().UnityNetworking();
        
		if (AccountManager.instance.state == AccountStateEnum.AUTHORIZED)
		{
			// Check for Badges greater than zero before going to connect panel
			if (ProfileManager.instance.GetBadgeCount() > 0)
			{
				// RESPOND marks an invite still waiting for an answer. Both popup buttons end at
				// the connect panel; they differ only in whether the invite is kept or dropped.
				if (RematchManager.invitationState == InvitationState.RESPOND)
				{
					PanelManager.instance.ShowNormalPopup(INVITE_PENDING_TITLE,
                        string.Format(INVITE_PENDING_MESSAGE, RematchManager.inviteSenderUsername),
                        PopupButtonType.DECLINE,
                        delegate(PopupActionButton button)
                        {
                            // Declining cancels on the network side first, then resets the local
                            // state to NONE and clears the stored invite data, so later clicks
                            // take the plain connect path.
                            GlobalManager.instance.networkBase.CancelInvitation();
                            RematchManager.invitationState = InvitationState.NONE;
                            RematchManager.ClearInvitationData();
                            RematchManager.RetractPopDown();
                            PanelManager.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);
                        },
                        PopupButtonType.ACCEPT,
                        delegate(PopupActionButton button)
                        {
                            // Accepting leaves the state at RESPOND and keeps the invite data that
                            // declining would clear.
                            RematchManager.invitationState = InvitationState.RESPOND;
                            RematchManager.RetractPopDown();
                            PanelManager.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);
                        });
				}
				else
				{
					PanelManager.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);
				}
			}
			else
			{
				// No badges left: only the analytics event differs with the invite state. Either
				// way the out-of-badges panel is pushed.
				if (RematchManager.invitationState == InvitationState.RESPOND)
				{
					// Track the component of the purchase funnel specifically
					RematchManager.RetractPopDown();
					// With an invite pending, the rematch pop-down is retracted first so it is not
					// left showing over the out-of-badges panel.
					AnalyticsManager.instance.PurchaseFunnelBadgesInvite();
				}
				else
				{
					// Track the component of the purchase funnel specifically
					AnalyticsManager.instance.PurchaseFunnelBadgesOnline();
				}
				
				PanelManager.instance.Push("TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true);
			}
		} else {
			// Not authorized: the sign-in popup text comes from config strings rather than
			// constants.
			string title = ConfigManager.instance.m_stringData.m_hydraSignInTitleText;
			string message = ConfigManager.instance.m_stringData.m_hydraSignInDialogueText;

			PanelManager.instance.ShowNormalPopup(
				title,
				message,
				PopupButtonType.BACK, 
				delegate(PopupActionButton a) {
					PanelManager.instance.BackTo("TitleScene/MainMenuPanel", UIAnchor.Side.Center);
				}, 
				PopupButtonType.SIGN_IN, 
				delegate(PopupActionButton a) {
					// The return target is set before the accounts panel opens, so the name-edit
					// flow has its destination ready.
					UniqueNameEditLogic.finishTarget = UniqueNameReturnTarget.MP_LOBBY_PANEL;
					
					// Returning to the main menu before pushing makes the accounts panel sit on
					// the main menu instead of on this panel.
					PanelManager.instance.BackTo("TitleScene/MainMenuPanel", UIAnchor.Side.Center);
					PanelManager.instance.Push("TitleScene/AccountsPanel", UIAnchor.Side.Center, true);
				});
		}
	}
	
	private void OnLeaderboardsClicked(GameObject sender)
    {
        AnalyticsManager.instance.AppFlowMainMenuClickLeaderboard();
        
        // This checks isAccountAvailable, which is a different test from the AUTHORIZED state used
        // for automatch.
        if (AccountManager.isAccountAvailable)
        {
            PanelManager.instance.Push("TitleScene/CenterLeaderboardsPanel", UIAnchor.Side.Center, true);
        }
        else
        {
            string title = ConfigManager.instance.m_stringData.m_hydraSignInTitleText;
            string message = "Please restart the game while connected to a wireless network!";
        
            PopupNormal popup = PanelManager.instance.ShowNormalPopup(
                title,
                message,
                PopupButtonType.BACK);   
        }
	}
		
    public override void Uninitialize()
    {
		// Uses the same path and side that Initialize passed to Attach.
		this.Detach(ref this.m_backBtnPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}
}
