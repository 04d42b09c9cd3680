/*
 * Asks whether to join the posse chosen in the posse list (PosseManager.joinPosseName). OK joins
 * it with PosseManager.JoinPosse; the outcome is shown in a popup, and a success returns to the
 * multiplayer lobby. Cancel goes back to the list.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class PosseJoinConfirmationLogic : ConfirmationLogicBase
{
	public static string prefabPath { get { return "Posse/PosseJoinConfirmationPopup"; } }

	private const string CONFIRMATION_MESSAGE = "Do you want to join posse:\n{0}?";

	public override void Initialize()
	{
		base.Initialize();
		m_messageLabel.text = string.Format(CONFIRMATION_MESSAGE, PosseManager.joinPosseName);
	}

	protected override void OkClicked(GameObject sender)
	{
		PosseValueEditArgs args = new PosseValueEditArgs();
		args.value = PosseManager.joinPosseName;
		args.onResultSuccess = delegate(string title, string message) { ShowResult(title, message, ReturnToLobby); };
		args.onPosseNotFound = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onPosseFull = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onMemberExists = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onTimeout = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onDisconnected = delegate(string title, string message) { ShowResult(title, message, null); };

		PanelManager.instance.ShowWaitingPopup("Joining " + PosseManager.joinPosseName + "...", string.Empty);
		PosseManager.instance.JoinPosse(args);
	}

	protected override void CancelClicked(GameObject sender)
	{
		PanelManager.instance.Back();
	}

	private void ShowResult(string title, string message, DialogueAction dialogueAction)
	{
		PanelManager.instance.ShowNormalPopup(title, message, PopupButtonType.OK, dialogueAction);
	}

	private void ReturnToLobby(PopupActionButton button)
	{
		PanelManager.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
	}
}
