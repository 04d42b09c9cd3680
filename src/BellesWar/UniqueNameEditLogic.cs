/*
 * Entry of the account's unique name. OK hands the typed name to AccountManager.SetUsername and
 * shows the outcome in a popup; after a success the popup returns to finishTarget, the panel the
 * flow that asked for a name wants to reach (the accounts panel, the main menu or the multiplayer
 * lobby). Cancel goes back to the accounts panel.
 */
using UnityEngine;
using Pelsatia;

namespace BellesWar
{
	public class UniqueNameEditLogic : InputLogicBase
	{
		public static string prefabPath { get { return "TitleScene/UniqueNameEditPanel"; } }

		public static UniqueNameReturnTarget finishTarget = UniqueNameReturnTarget.ACCOUNTS_PANEL;

		private const string ACCOUNTS_PANEL = "TitleScene/AccountsPanel";
		private const string MAIN_MENU_PANEL = "TitleScene/MainMenuPanel";
		private const string MP_LOBBY_PANEL = "TitleScene/MPLobbyPanel";

		private const string TITLE_ERROR = "Error";
		private const string TITLE_FAIL = "Invalid Username!";

		/// <summary>
		/// The accounts panel is the one every name flow passes through: the accounts and main menu
		/// targets go back to their panel, the lobby target leaves the accounts panel to its opener
		/// and opens the multiplayer lobby on top.
		/// </summary>
		public static void ReturnToFinishTarget()
		{
			PanelManager panelManager = AppMonoManagerBase<PanelManager>.instance;
			switch (finishTarget)
			{
			case UniqueNameReturnTarget.MAIN_MENU_PANEL:
				panelManager.BackTo(MAIN_MENU_PANEL, UIAnchor.Side.Center);
				break;
			case UniqueNameReturnTarget.MP_LOBBY_PANEL:
				panelManager.BackTo(ACCOUNTS_PANEL, UIAnchor.Side.Center);
				panelManager.Back();
				panelManager.Push(MP_LOBBY_PANEL, UIAnchor.Side.Center, true);
				break;
			default:
				panelManager.BackTo(ACCOUNTS_PANEL, UIAnchor.Side.Center);
				break;
			}
		}

		protected override void OkClicked(GameObject sender)
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickUsernameSetSubmit();
			AppMonoManagerBase<PanelManager>.instance.ShowWaitingPopup("Setting Username", string.Empty);

			AccountValueEditArgs args = new AccountValueEditArgs();
			args.value = m_textInputField.text;

			args.onValueBlank = delegate(string message) { ShowFailure(TITLE_FAIL, "The username is blank!"); };
			args.onValueTooShort = delegate(string message) { ShowFailure("Username Too Short", message); };
			args.onValueTooLong = delegate(string message) { ShowFailure("Username Too Long", message); };
			args.onValueInvalidChar = delegate(string message) { ShowFailure(TITLE_FAIL, message); };
			args.onValueAlreadyInUse = delegate(string message)
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultUsernameSetExists();
				AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(TITLE_ERROR, "That username is already taken!", PopupButtonType.OK, null);
			};
			args.onHydraLoggedOut = delegate(string message) { ShowFailure("Network Error", "Check your connection and try again."); };
			args.onHydraError = delegate(string message) { ShowFailure(TITLE_ERROR, "There was a problem setting your username!"); };
			args.onResultFailure = delegate(string message) { ShowFailure(TITLE_ERROR, "There was a problem setting your username!"); };
			args.onResultSuccess = delegate(string name)
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultUsernameSetSuccess();
				AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Success!", "Username set!\n" + name, PopupButtonType.OK,
					delegate(PopupActionButton button) { ReturnToFinishTarget(); });
			};

			AccountManager.instance.SetUsername(args);
		}

		private void ShowFailure(string title, string message)
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultUsernameSetFailure();
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, message, PopupButtonType.OK, null);
		}

		protected override void CancelClicked(GameObject sender)
		{
			AppMonoManagerBase<PanelManager>.instance.Back();
		}
	}
}
