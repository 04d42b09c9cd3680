/*
 * Keeps invitation and rematch state as static data shared across scenes: the last opponent, as
 * either a player or a bot record, and where an incoming invitation stands. A pop-down panel must
 * be registered with SetPopDownPanel before the Show methods do anything. Tapping an invite banner
 * runs HandleInvitationBanner, which checks the player's lives and then either opens the rematch
 * flow for the current scene or leads to the out-of-badges panel. ClearInvitationData drops both
 * opponent records and resets the state, and isAi tells a bot opponent apart by which record is
 * present.
 */
using UnityEngine;
using System;
using Pelsatia;

/// <summary>
/// Trackers for saving opponent invitation details.
/// </summary>
public class PlayerInvitationInfo
{
    private string m_accountId;
    private string m_avatarId;

    public PlayerInvitationInfo() { }

    public string  accountId     { get { return m_accountId; } }
    public string  avatarId      { get { return m_avatarId; } }

    /// <summary>
    /// Overwrites both values together.
    /// </summary>
    public  void    SetInfo(string acctId, string avId)
    {
        m_accountId = acctId;
        m_avatarId  = avId;
    }

    public  void    ClearInfo()
    {
        m_accountId = null;
        m_avatarId  = null;
    }
}

public class BotInvitationInfo
{
    private string  m_botName;
    private string  m_avatarId;
    private AI      m_aiType;

    public BotInvitationInfo() { }

    public string   botName         { get { return m_botName;} }
    public string   avatarId        { get { return m_avatarId;} }
    public AI       aiType          { get { return m_aiType;} }

    public  void    SetInfo(string name, string avId, AI aType)
    {
        m_botName   = name;
        m_avatarId  = avId;
        m_aiType    = aType;
    }

    public  void    ClearInfo()
    {
        m_botName   = null;
        m_avatarId  = null;
        m_aiType    = null;
    }
}

public class RematchManager : MonoBehaviour
{
    /// <summary>
    /// Player Opponent Data class.
    /// </summary>
    public static PlayerInvitationInfo  playerOpponentInfo  = null;

    /// <summary>
    /// Null until saved and again after ClearInvitationData; a bot opponent is recognised only when
    /// this is set and playerOpponentInfo is null.
    /// </summary>
    public static BotInvitationInfo     botOpponentInfo     = null;

    /// <summary>
    /// Becomes RESPOND when an invite banner is tapped, and returns to NONE only through
    /// ClearInvitationData.
    /// </summary>
    public static InvitationState       invitationState     = InvitationState.NONE;

    public static string                inviteSenderUsername = null;

    private static PopDownPanel         m_popDownPanel      = null;

#region Popdown UI Strings
    private const string    INVITE_PENDING      = "{0} invites you to a game!";
    private const string    INVITE_CANCELED     = "{0} has canceled the invitation.";
    private const string    POPDOWN_PATH        = "Common/PopDownPanel";
#endregion


    /// <summary>
    /// Raised with true when an invite banner is shown and with false when a cancellation banner is
    /// shown, in both cases only if a panel is registered.
    /// </summary>
    public static                   event System.Action<bool>    invitationPopDownEvent;

    public static void SetPopDownPanel(PopDownPanel popDownPanel)
    {
        m_popDownPanel = popDownPanel;
    }

    /// <summary>
    /// Reuses the existing record when there is one, so holders of that reference see the new
    /// values.
    /// </summary>
    public static void SavePlayerOpponentInvitationData(string acctId, string avatarId)
    {
        if (playerOpponentInfo == null)
            playerOpponentInfo = new PlayerInvitationInfo();

        playerOpponentInfo.SetInfo(acctId, avatarId);
    }

    public static void SaveBotOpponentInvitationData(string name, string avatarId, AI aiType)
    {
        if (botOpponentInfo == null)
            botOpponentInfo = new BotInvitationInfo();

        botOpponentInfo.SetInfo(name, avatarId, aiType);
    }

    public static void ShowInvitePopDown(string hostUsername)
    {
        // The sender is recorded even when no panel is registered, though then nothing is shown
        // and no event is raised.
        inviteSenderUsername = hostUsername;
		if (m_popDownPanel != null)
        {
            m_popDownPanel.SetAttributes(null, string.Format(INVITE_PENDING, hostUsername), null, HandleInvitationBanner);
            m_popDownPanel.StartAnimation();

            if ( invitationPopDownEvent != null )
                invitationPopDownEvent(true);
        }
    }

    public static void ShowRecentPopDown()
    {
		if (m_popDownPanel != null)
        {
            m_popDownPanel.StartAnimation();
        }
    }

    public static void ShowHostCancelPopDown(string canceledUsername)
    {
        if (m_popDownPanel != null)
        {
            // Tapping the cancellation banner only retracts it.
            m_popDownPanel.SetAttributes(null, string.Format(INVITE_CANCELED, canceledUsername), null, 
                () =>
                    {
                        m_popDownPanel.BringBannerBackUp(0.0f);
                    });
            m_popDownPanel.StartAnimation();

            if (invitationPopDownEvent != null)
                invitationPopDownEvent(false);
        }
    }

    public static void RetractPopDown()
    {
        // Retracts only a banner that is currently down.
        if (m_popDownPanel != null && m_popDownPanel.isDown)
        {
            m_popDownPanel.BringBannerBackUp(0.0f);
        }
    }

    private static void HandleInvitationBanner()
    {
        int currentLives = ProfileManager.instance.GetInt(ProfileEnum.LIVES);

        // The state becomes RESPOND before the lives check, so it is set on the out-of-badges path
        // as well.
        invitationState = InvitationState.RESPOND;

        // With no lives left, the banner is retracted and the out-of-badges panel is pushed
        // instead of starting the rematch.
        if (currentLives > 0)
        {
            StartRematchUI();
        }
        else
        {
            m_popDownPanel.BringBannerBackUp(0.0f);

            AnalyticsManager.instance.PurchaseFunnelBadgesInvite();

            PanelManager.instance.Push("TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true);
        }
    }

    //Will go straight to the multiplayer lobby for now.
    private static void StartRematchUI()
    {
        // Acts only in the results or title scene; in any other scene, tapping the invite does
        // nothing beyond the state change already made.
        string sceneName = Application.loadedLevelName;

        //If we are currently in the results scene, proceed with the rematch normally.
		if (sceneName == "ResultsScene")
        {
			ResultsSceneController controller = GameObject.Find("SceneController").GetComponent<ResultsSceneController>();

			// In the results scene the replay flag is cleared before the fade starts.
			GlobalManager.instance.isReplay = false;
			controller.StartFade();
			controller.StopMusic();
        }
        //We are in the title scene and we have pressed on the invitation (Aka we are not already in a battle).
		else if (sceneName == "TitleScene")
        {
            //Hide popdown after we're done
            m_popDownPanel.BringBannerBackUp(0.0f);

            //First, move panels around to increase chances for a rematch.
            PanelManager.instance.BackTo("TitleScene/MainMenuPanel", UIAnchor.Side.Center);

			TitleSceneController controller = GameObject.Find("SceneController").GetComponent<TitleSceneController>();
			controller.interfaces.core.ClearPlayers();
			controller.UnityNetworking();

            PanelManager.instance.Push("TitleScene/SPLobbyPanel", UIAnchor.Side.Center, true);
            PanelManager.instance.Push("TitleScene/MPLobbyPanel", UIAnchor.Side.Center, true);

			AnalyticsManager.instance.MultiplayerConnectionInvite();
        }
    }
    
    /// <summary>
    /// When nothing is saved, this only resets the state.
    /// </summary>
    public static void ClearInvitationData()
    {
        if (playerOpponentInfo != null)
        {
            playerOpponentInfo.ClearInfo();
            playerOpponentInfo = null;
        }

        if (botOpponentInfo != null)
        {
            botOpponentInfo.ClearInfo();
            botOpponentInfo = null;
        }

        invitationState = InvitationState.NONE;
    }

    public static bool isAi()
    {
        // Having both records set, or neither, counts as not AI.
        return (botOpponentInfo != null && playerOpponentInfo == null);
    }
}
