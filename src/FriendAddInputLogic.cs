/*
 * Popup that takes a friend's username, rejects names already on the friend list and otherwise
 * passes the name to FriendManager.AddFriend with handlers that show each result in a popup. Only
 * a successful add returns to the friend list panel when its popup is dismissed.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class FriendAddInputLogic : InputLogicBase
{
	public static string prefabPath { get { return "Friend/FriendAddInputPopup"; } }

	private const string FRIEND_EXISTS_TITLE = "Oops!"; 
	private const string FRIEND_EXISTS_MESSAGE = "{0} is already your friend";

	public override void Initialize()
	{ //set the max friend name here
		base.Initialize();
		if(m_textInputField != null)
		{
			// Caps typing at 13 characters, the same upper limit AddFriend checks.
			m_textInputField.maxChars = 13;
		}
	}

	protected override void OkClicked(GameObject sender)
	{
		#region friend exists try again
		// HasFriend ignores letter case, so a differently cased name of an existing friend is also
		// caught here.
		if(FriendManager.instance.HasFriend(m_textInputField.text))
		{
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(FRIEND_EXISTS_TITLE, 
			string.Format(FRIEND_EXISTS_MESSAGE, m_textInputField.text), PopupButtonType.OK, null);
			return;
		}
		#endregion

		FriendValueEditArgs args = new FriendValueEditArgs();
		args.value = m_textInputField.text;
		
		args.onListFull = delegate(string title, string message)
		{
			this.ShowResult(title, message, null);
		};
		args.onValueBlank = delegate(string title, string message)
		{
			this.ShowResult(title, message, null);
		};
		args.onValueTooShort = delegate(string title, string message)
		{
			this.ShowResult(title, message, null);
		};
		args.onValueTooLong = delegate(string title, string message)
		{
			this.ShowResult(title, message, null);
		};
		args.onResultSuccess = delegate(string title, string message)
		{
			// Only success leaves this popup, returning to the friend list panel once the result
			// popup's OK is pressed.
			this.ShowResult(title, message, ReturnToFriendListPanel);
		};
		args.onResultFailure = delegate(string title, string message)
		{
			this.ShowResult(title, message, null);
		};
		
		// Results come back asynchronously through the handlers above; nothing here waits for
		// them.
		FriendManager.instance.AddFriend(args);
	}

	private void ReturnToFriendListPanel(PopupActionButton button)
	{
		AppMonoManagerBase<PanelManager>.instance.BackTo(FriendListPanelLogic.prefabPath, UIAnchor.Side.Center);
	}

	private void ShowResult(string title, string message, Pelsatia.DialogueAction resultAction)
	{
		AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, message, PopupButtonType.OK, resultAction);
	}

	protected override void CancelClicked(GameObject sender)
	{
		AppMonoManagerBase<PanelManager>.instance.Back();
	}
}
