/*
 * Asks whether to remove the friend chosen in the friends list (FriendManager.selectedFriend). OK
 * removes it through FriendManager.RemoveFriend; a success returns to the friends list, a failure
 * back to the friend's options. Cancel goes back.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;
using AgoraGames.Hydra.Models;

public class FriendRemoveConfirmationLogic : ConfirmationLogicBase
{
	public static string prefabPath { get { return "Friend/FriendRemoveConfirmationPopup"; } }

	private const string CONFIRMATION_MESSAGE = "Do you want to remove friend:\n{0}?";

	/// <summary>
	/// The friend read from FriendManager.selectedFriend at Initialize. OkClicked acts on this
	/// reference, and a null here makes OK do nothing.
	/// </summary>
	private Friend m_selectedFriend;

	public override void Initialize()
	{
		base.Initialize();

		m_selectedFriend = FriendManager.instance.selectedFriend;

		// With no friend selected, the message label keeps its prefab text and OkClicked returns
		// at once, so Cancel is the only way out of the popup.
		if (m_selectedFriend != null)
		{
			m_messageLabel.text = string.Format(CONFIRMATION_MESSAGE, m_selectedFriend.Identity.UserName);
		}
		else
		{
			Debug.LogError("Cannot remove friend, no friend is selected!");
		}
	}

	protected override void OkClicked(GameObject sender)
	{
		if (m_selectedFriend == null)
		{
			return;
		}

		FriendValueEditArgs args = new FriendValueEditArgs();
		args.value = m_selectedFriend.AccountId;
		// Both outcomes show an OK popup, and only the follow-up differs: a success goes back to
		// the friend list, and a failure goes back to the friend's options.
		args.onResultSuccess = delegate(string title, string message) { ShowResult(title, message, ReturnToFriendList); };
		args.onResultFailure = delegate(string title, string message) { ShowResult(title, message, ReturnToFriendOptions); };

		// The waiting popup is shown before RemoveFriend is called, so it is already up when
		// either result callback runs.
		PanelManager.instance.ShowWaitingPopup("Removing " + m_selectedFriend.Identity.UserName + "...", string.Empty);
		FriendManager.instance.RemoveFriend(args);
	}

	protected override void CancelClicked(GameObject sender)
	{
		PanelManager.instance.Back();
	}

	/// <summary>
	/// Shared by both result callbacks. It shows one OK button whose action is the given return
	/// step.
	/// </summary>
	private void ShowResult(string title, string message, DialogueAction dialogueAction)
	{
		PanelManager.instance.ShowNormalPopup(title, message, PopupButtonType.OK, dialogueAction);
	}

	private void ReturnToFriendList(PopupActionButton button)
	{
		PanelManager.instance.BackTo(FriendListPanelLogic.prefabPath, UIAnchor.Side.Center);
	}

	private void ReturnToFriendOptions(PopupActionButton button)
	{
		PanelManager.instance.BackTo(FriendOptionsLogic.prefabPath, UIAnchor.Side.Center);
	}
}
