/*
 * Log-in to another account: the typed username and password go to AccountManager.SwitchAccount.
 * The outcome is shown in a popup; after a success the popup returns to the accounts panel, which
 * refreshes itself on reactivation. Cancel goes back.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class SwitchAccountPanelLogic : InputLogicBase
{
	public static string prefabPath { get { return "TitleScene/SwitchAccountPanel"; } }

	private const string TITLE_ERROR = "Error";
	private const string TITLE_FAIL = "Could Not Switch Account";

	[SerializeField]
	private UIInput m_passwordInputField = null;

	/// <summary>
	/// Every outcome except success goes through ShowFailure, so each failure logs one analytics
	/// failure event and shows an OK-only popup.
	/// </summary>
	protected override void OkClicked(GameObject sender)
	{
		AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickSwitchAccountSubmit();
		AppMonoManagerBase<PanelManager>.instance.ShowWaitingPopup("Switching Account", string.Empty);

		AccountValueEditArgs args = new AccountValueEditArgs();
		args.value = m_textInputField.text;
		args.valueConfirm = m_passwordInputField.text;

		// The callback's message is dropped here and in most handlers below; only the
		// invalid-character case shows the text it receives.
		args.onValueBlank = delegate(string message) { ShowFailure(TITLE_FAIL, "The username is blank!"); };
		args.onValueConfirmBlank = delegate(string message) { ShowFailure(TITLE_FAIL, "The password is blank!"); };
		args.onValueInvalidChar = delegate(string message) { ShowFailure(TITLE_FAIL, message); };
		// A logged-out network state gets its own title, while any other Hydra error is shown as
		// wrong credentials.
		args.onHydraLoggedOut = delegate(string message) { ShowFailure("Network Error", "Check your connection and try again."); };
		args.onHydraError = delegate(string message) { ShowFailure(TITLE_FAIL, "The username or password is wrong!"); };
		args.onResultFailure = delegate(string message) { ShowFailure(TITLE_ERROR, "There was a problem switching accounts!"); };
		// The name passed in is shown under "Logged in as" on a second line.
		args.onResultSuccess = delegate(string name)
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultSwitchAccountSuccess();
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Success!", "Logged in as\n" + name, PopupButtonType.OK,
				delegate(PopupActionButton button) { AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/AccountsPanel", UIAnchor.Side.Center); });
		};

		// The same two texts go both as direct arguments and inside args.
		AccountManager.instance.SwitchAccount(m_textInputField.text, m_passwordInputField.text, args);
	}

	private void ShowFailure(string title, string message)
	{
		AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultSwitchAccountFailure();
		// No OK callback is given, so unlike success this popup leads nowhere else and the player
		// stays on this panel.
		AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, message, PopupButtonType.OK, null);
	}

	protected override void CancelClicked(GameObject sender)
	{
		// Cancel logs no analytics event, unlike submit.
		AppMonoManagerBase<PanelManager>.instance.Back();
	}
}
