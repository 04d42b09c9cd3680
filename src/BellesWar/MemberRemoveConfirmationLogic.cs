/*
 * Asks the player to confirm removing the posse member selected in PosseManager, then reports the
 * outcome. Initialize stores that member and fills the message; OkClicked registers a callback for
 * each outcome, shows a waiting popup and requests removal by name. Each outcome opens an OK popup
 * whose button navigates back.
 */
using UnityEngine;
using Pelsatia;

namespace BellesWar {
	public class MemberRemoveConfirmationLogic : ConfirmationLogicBase {

		public const string PREFAB_PATH = "Posse/MemberRemoveConfirmationPopup";
		private const string CONFIRMATION_MESSAGE = "Do you want to remove member:\n{0}?";

		private PosseManager.MemberData m_selectedMember;
		
		public override void Initialize() {
			base.Initialize();

			m_selectedMember = PosseManager.instance.selectedPosseMember;
			
			// With an empty name the label keeps its prefab text and only an error is logged.
			if (!string.IsNullOrEmpty(m_selectedMember.name)) {
				m_messageLabel.text = string.Format(CONFIRMATION_MESSAGE, m_selectedMember.name);
			} else {
				Debug.LogError("Cannot remove member, member name is empty!");
			}
		}
		
		protected override void OkClicked(GameObject sender) {
			PosseValueEditArgs args = new PosseValueEditArgs();
			args.value = m_selectedMember.name;
			// The failure outcomes (not a member, not leader, timeout, disconnected) return to the
			// member options; only success goes further back.
			args.onNotPosseMember = delegate(string title, string message) { ShowResult(title, message, ReturnToMemberOptions); };
			args.onNotPosseLeader = delegate(string title, string message) { ShowResult(title, message, ReturnToMemberOptions); };
			args.onTimeout = delegate(string title, string message) { ShowResult(title, message, ReturnToMemberOptions); };
			args.onResultSuccess = delegate(string title, string message) { ShowResult(title, message, ReturnToPosseInfoPanel); };
			args.onDisconnected = delegate(string title, string message) { ShowResult(title, message, ReturnToMemberOptions); };

			PanelManager.instance.ShowWaitingPopup("Removing " + m_selectedMember.name + "...", string.Empty);
			PosseManager.instance.RemoveMember(args);
		}

		protected override void CancelClicked(GameObject sender) {
			PanelManager.instance.Back();
		}
		
		private void ShowResult(string title, string message, DialogueAction dialogueAction) {
			PanelManager.instance.ShowNormalPopup(title, message, PopupButtonType.OK, dialogueAction);
		}

		private void ReturnToMemberOptions(PopupActionButton button) {
			PanelManager.instance.BackTo(PosseMemberOptionsLogic.prefabPath, UIAnchor.Side.Center);
		}

		private void ReturnToPosseInfoPanel(PopupActionButton button) {
			// back to the panel that opened the member options (the friends list's posse rows)
			PanelManager.instance.BackTo(PosseMemberOptionsLogic.prefabPath, UIAnchor.Side.Center);
			// BackTo first rests the stack on the member options panel, so this single Back leaves
			// exactly that panel too.
			PanelManager.instance.Back();
		}
	}
}
