/*
 * Entry of a new posse's name. OK checks the length PosseManager allows, then forms the posse with
 * PosseManager.CreatePosse; the outcome is shown in a popup, and a success returns to the
 * multiplayer lobby. Cancel goes back to the posse options.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class PosseCreateInputLogic : InputLogicBase
{
	public static string prefabPath { get { return "Posse/PosseCreateInputPopup"; } }

	private const string TITLE_FAIL = "Posse Not Formed:";
	private const string LENGTH_MESSAGE = "Posse name must be between {0} and {1} characters in length";

	public override void Initialize()
	{
		base.Initialize();
		if (m_textInputField != null)
		{
			// Caps typing at the maximum length. OkClicked still checks both bounds on the trimmed
			// text.
			m_textInputField.maxChars = PosseManager.MAX_POSSE_NAME_LENGTH;
		}
	}

	protected override void OkClicked(GameObject sender)
	{
		// The name is trimmed before the check, so edge spaces neither count toward the length nor
		// reach the request. If the minimum were 3, "  ab  " would become "ab", of length 2, and
		// be refused.
		string posseName = m_textInputField.text.Trim();
		if (posseName.Length < PosseManager.MIN_POSSE_NAME_LENGTH || posseName.Length > PosseManager.MAX_POSSE_NAME_LENGTH)
		{
			// A length failure passes no dialogue action and returns before any request, so
			// CreatePosse is never called for an out-of-range name.
			ShowResult(TITLE_FAIL, string.Format(LENGTH_MESSAGE, PosseManager.MIN_POSSE_NAME_LENGTH, PosseManager.MAX_POSSE_NAME_LENGTH), null);
			return;
		}

		// The trimmed name is what gets sent.
		PosseValueEditArgs args = new PosseValueEditArgs();
		args.value = posseName;
		// Only a success moves on, to the lobby. A member or posse that already exists, a timeout
		// or a disconnect only shows its message with no follow-up action.
		args.onResultSuccess = delegate(string title, string message) { ShowResult(title, message, ReturnToLobby); };
		args.onMemberExists = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onPosseExists = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onTimeout = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onDisconnected = delegate(string title, string message) { ShowResult(title, message, null); };

		// The waiting popup is shown before CreatePosse is called.
		PanelManager.instance.ShowWaitingPopup("Forming " + posseName + "...", string.Empty);
		PosseManager.instance.CreatePosse(args);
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
