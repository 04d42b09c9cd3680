/*
 * Popup of actions for the row chosen in the friends list. Initialize reads the static
 * FriendListPanelLogic.m_mode and the selection stored in FriendManager, then positions and
 * activates the buttons that mode offers (invite, remove and cancel for a friend; add and cancel
 * for an opponent; accept, decline and cancel for a request) and wires their clicks. It also
 * prepares m_args, whose callbacks report an add's outcome in a popup and return to the friend
 * list only on success. Invite checks lives and any pending invitation before starting networking
 * and pushing the connect panel.
 */
using UnityEngine;
using BellesWar;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;
using Pelsatia;
using System.Collections.Generic;

public class FriendOptionsLogic : PanelLogicBase
{
	const string DECLINE_TITLE = "Decline Friend Invite";
	const string DECLINE_MESSAGE = "Do you want to decline {0}?";
	
    public static string prefabPath {get {return "Friend/FriendOptionsPopup";  }}

    /// <summary>
    /// Three slots the shown buttons are moved to; which button fills which slot depends on the
    /// mode.
    /// </summary>
    public Vector3 firstButtonPosition;
    public Vector3 secondButtonPosition;
    public Vector3 thirdButtonPosition;
	
	[SerializeField] private GameObject m_dimmerSprite;

	[SerializeField] private UIButton m_inviteButton;
	[SerializeField] private UIButton m_addButton;
	[SerializeField] private UIButton m_cancelButton;
	[SerializeField] private UIButton m_removeButton;
	[SerializeField] private UIButton m_acceptButton;
	[SerializeField] private UIButton m_declineButton;

	[SerializeField] private UILabel m_usernameLabel;

    private List<GamepadUiObject> m_activeButtons = new List<GamepadUiObject>();

    /// <summary>
    /// Static flag set per mode in Initialize and cleared in Uninitialize; it feeds the add and
    /// remove enable states.
    /// </summary>
    static bool m_wasPreviousOpponent = false;

    private FriendManager.OpponentInfo m_selectedOpponent;
    private Friend m_selectedFriend;
    private Identity m_selectedRequest;
    
    private TitleSceneController m_sceneController;

    /// <summary>
    /// Arguments for FriendManager.AddFriend; rebuilt at the end of Initialize with the username
    /// label as its value.
    /// </summary>
    FriendValueEditArgs m_args = new FriendValueEditArgs();

    public override void Initialize()
    {
        m_sceneController = GameObject.Find("SceneController").GetComponent<TitleSceneController>();
        
        // Both friend modes take this branch.
        if (FriendListPanelLogic.m_mode == FriendListRowItem.Mode.FRIEND || FriendListPanelLogic.m_mode == FriendListRowItem.Mode.FRIEND_OPPONENT)
        {
            m_wasPreviousOpponent = false;

            m_selectedFriend = FriendManager.instance.selectedFriend;
            
            if (m_selectedFriend != null)
            {
                m_usernameLabel.text = m_selectedFriend.Identity.UserName;
                
                SetButton(m_inviteButton.gameObject, firstButtonPosition);
                SetButton(m_removeButton.gameObject, secondButtonPosition);
                SetButton(m_cancelButton.gameObject, thirdButtonPosition);

                UIEventListener.Get(m_inviteButton.gameObject).onClick = InviteClicked;
                UIEventListener.Get(m_removeButton.gameObject).onClick = RemoveClicked;
                UIEventListener.Get(m_cancelButton.gameObject).onClick = CancelClicked;

                // Invite is enabled only for a friend whose visibility isn't NONE and who is
                // ONLINE, matching the row's Online label. Add is not placed in this mode and the
                // flag was just cleared, so add is disabled and remove enabled.
                m_inviteButton.isEnabled = m_selectedFriend.Visibility != Visibility.NONE && m_selectedFriend.Presence == Presence.ONLINE;
                m_addButton.isEnabled = m_wasPreviousOpponent;
                m_removeButton.isEnabled = !m_wasPreviousOpponent;
            }
        }
        else if (FriendListPanelLogic.m_mode == FriendListRowItem.Mode.OPPONENT)
        {
            m_wasPreviousOpponent = true;
            
            m_selectedOpponent = FriendManager.instance.selectedOpponent;
            
            if (m_selectedOpponent != null)
            {
                m_usernameLabel.text = m_selectedOpponent.m_uniqueName;

                SetButton(m_addButton.gameObject, firstButtonPosition);
                SetButton(m_cancelButton.gameObject, thirdButtonPosition);

                UIEventListener.Get(m_addButton.gameObject).onClick = AddClicked;
                UIEventListener.Get(m_cancelButton.gameObject).onClick = CancelClicked;
                
                // Invite state is computed from the matching friend's presence, or disabled when
                // there is none, although only add and cancel are placed in this mode.
                Friend friend = FriendManager.instance.GetFriend(m_selectedOpponent.m_uniqueName);
                
                if (friend != null)
                {
                    m_inviteButton.isEnabled = friend.Visibility != Visibility.NONE && friend.Presence == Presence.ONLINE;
                }
                else
                {
                    m_inviteButton.isEnabled = false;
                }

                // Add is enabled only when the opponent is not already a friend; remove is enabled
                // in exactly the opposite case.
                m_addButton.isEnabled = m_wasPreviousOpponent && !FriendManager.instance.HasFriend(m_selectedOpponent.m_uniqueName);
                m_removeButton.isEnabled = FriendManager.instance.HasFriend(m_selectedOpponent.m_uniqueName);

            }
        }
        else if (FriendListPanelLogic.m_mode == FriendListRowItem.Mode.PENDING_INVITE)
        {
            m_wasPreviousOpponent = true;

            // Accept and decline both act on this request; accept goes through AddFriend with the
            // requester's name from the label.
            m_selectedRequest = FriendManager.instance.selectedRequest;

            if (m_selectedRequest != null)
            {
                m_usernameLabel.text = m_selectedRequest.UserName;

                SetButton(m_acceptButton.gameObject, firstButtonPosition);
                SetButton(m_declineButton.gameObject, secondButtonPosition);
                SetButton(m_cancelButton.gameObject, thirdButtonPosition);

                UIEventListener.Get(m_acceptButton.gameObject).onClick = AcceptClicked;
                UIEventListener.Get(m_declineButton.gameObject).onClick = DeclineClicked;
                UIEventListener.Get(m_cancelButton.gameObject).onClick = CancelClicked;
            }
		}
        else
        {
            Debug.LogError("m_targetFriend is null!  This field cannot be null!");
        }
        
        // The value is read from the label, so it holds whatever name the branch above set. Only a
        // successful add passes ReturnToFriendListPanel; blank, too short, too long, full list and
        // failure pass no follow-up action to their popup.
        m_args = new FriendValueEditArgs();
        m_args.value = m_usernameLabel.text;
        m_args.onListFull = (title, message) => { ShowFriendAddResult(title, message, null); };
        m_args.onValueBlank = (title, message) => { ShowFriendAddResult(title, message, null); };
        m_args.onValueTooShort = (title, message) => { ShowFriendAddResult(title, message, null); };
        m_args.onValueTooLong = (title, message) => { ShowFriendAddResult(title, message, null); };
        m_args.onResultSuccess = (title, message) => { ShowFriendAddResult(title, message, ReturnToFriendListPanel); };
        m_args.onResultFailure = (title, message) => { ShowFriendAddResult(title, message, null); };
    }
    
    private void ReturnToFriendListPanel(PopupActionButton button)
    {
        // Goes back to the friend list panel after a successful add.
        PanelManager.instance.BackTo(FriendListPanelLogic.prefabPath, UIAnchor.Side.Center);
    }
    
    public override void Uninitialize()
    {
        // Resets the static flag so the next popup starts from false.
        m_wasPreviousOpponent = false;
    }

	void AcceptClicked(GameObject sender)
    {
        FriendManager.instance.AddFriend(m_args);
    }

    void ShowFriendAddResult(string title, string message, DialogueAction resultAction)
    {
        PanelManager.instance.ShowNormalPopup(title, message, PopupButtonType.OK, resultAction);
    }

	void DeclineClicked(GameObject sender)
	{
		// Asks for confirmation: OK runs DeclineConfirm, BACK runs DeclineCancel.
		PanelManager.instance.ShowNormalPopup(DECLINE_TITLE, string.Format(DECLINE_MESSAGE, m_selectedRequest.UserName), PopupButtonType.OK, DeclineConfirm, PopupButtonType.BACK, DeclineCancel);
	}

	/// <summary>
	/// Removes the request, reports the decline to analytics, then calls Back.
	/// </summary>
	void DeclineConfirm(PopupActionButton button)
	{
		FriendManager.instance.RemoveRequest(m_selectedRequest);
		
		AnalyticsManager.instance.FriendsDecline(true);

		PanelManager.instance.Back();
	}

	void DeclineCancel(PopupActionButton button)
	{
		PanelManager.instance.Back();
	}

    /// <summary>
    /// Moves the button to its slot, activates it and records its gamepad component; buttons never
    /// passed here keep their prefab active state.
    /// </summary>
    private void SetButton(GameObject button, Vector3 pos)
    {
        button.GetComponent<Transform>().localPosition = pos;
        button.SetActive(true);
        m_activeButtons.Add(button.GetComponent<GamepadUiObject>());
    }

    /// <summary>
    /// Acts only while the button is enabled. With no lives the out-of-badges panel is pushed
    /// instead. If the player is currently responding to an invitation, a warning popup lets them
    /// back out, and only OK continues to the invite.
    /// </summary>
    void InviteClicked(GameObject sender)
    {
        if (m_inviteButton.isEnabled)
        {
	        int lives = ProfileManager.instance.GetInt(ProfileEnum.LIVES);
	        if (lives > 0)
	        {
	            if (RematchManager.invitationState == InvitationState.RESPOND)
	            {
	                PanelManager.instance.ShowNormalPopup("Warning!", "Continuing will cancel your current pending game invitation!", PopupButtonType.BACK, null, PopupButtonType.OK, delegate(PopupActionButton button)
	                {  
	                    InviteClickedHelper();
	                });
	            }
	            else
	            {
	                InviteClickedHelper();
	            }
	        }
	        else
	        {
	        	PanelManager.instance.Push("TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true);
		    }
		}
    }

    /// <summary>
    /// Reads m_selectedFriend, set in the friend branch of Initialize, for the account id and
    /// avatar saved as the invitation target, then marks the state INVITE, clears players and
    /// starts networking before the connect panel is pushed.
    /// </summary>
    void InviteClickedHelper()
    {        
        RematchManager.invitationState = InvitationState.INVITE;

        string avatarId = AccountManager.instance.DecodeIdentityAvatarId(m_selectedFriend.Identity, string.Empty);

        RematchManager.SavePlayerOpponentInvitationData(m_selectedFriend.AccountId, avatarId);

        coreInterface.ClearPlayers();

        m_sceneController.UnityNetworking();

        // Analytics records the invite type from the static list mode.
        switch (FriendListPanelLogic.m_mode)
        {
            case FriendListRowItem.Mode.FRIEND:
            case FriendListRowItem.Mode.FRIEND_OPPONENT:

                AnalyticsManager.instance.MultiplayerMatchInviteFriend();
                break;

            case FriendListRowItem.Mode.OPPONENT:

                AnalyticsManager.instance.MultiplayerMatchInviteOpponent();
                break;

            case FriendListRowItem.Mode.CLAN_MEMBER:

                AnalyticsManager.instance.MultiplayerMatchInvitePosseMember();
                break;

            default:
                Debug.LogError("m_mode is invalid!");
                break;
        }

        AnalyticsManager.instance.MultiplayerConnectionInvite();
        
        PanelManager.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);
    }

    /// <summary>
    /// The outcome arrives through the m_args callbacks set up in Initialize.
    /// </summary>
    void AddClicked(GameObject sender)
    {
        FriendManager.instance.AddFriend(m_args);
    }

    /// <summary>
    /// The confirmation panel carries out the removal itself.
    /// </summary>
    void RemoveClicked(GameObject sender)
    {
	    PanelManager.instance.Push(FriendRemoveConfirmationLogic.prefabPath, UIAnchor.Side.Center, true);
    }

    /// <summary>
    /// Parameterless overload passes the cancel button as sender to the click handler.
    /// </summary>
    void CancelClicked()
    {
	    CancelClicked(m_cancelButton.gameObject);
    }

    void CancelClicked(GameObject sender)
    {
        PanelManager.instance.Back();
    }
}
