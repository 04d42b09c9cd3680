/*
 * The player's own posse: name, leader, record, points and members, loaded with
 * PosseManager.GetUserPosseData. The leader may disband the posse, every other member may leave
 * it; both ask first and return to the multiplayer lobby when done. The back-button panel is
 * attached while the panel lives.
 */
using System.Text;
using UnityEngine;
using Pelsatia;
using BellesWar;

public class PosseInfoPanelLogic : PanelLogicBase
{
	public static string prefabPath { get { return "Posse/PosseInfoPanel"; } }

	private const string LOAD_FAIL_TITLE = "Posse Unavailable:";
	private const string LOAD_FAIL_MESSAGE = "Your posse could not be loaded. Please try again!";

	[SerializeField] private UILabel m_posseNameLabel;
	[SerializeField] private UILabel m_leaderLabel;
	[SerializeField] private UILabel m_recordLabel;
	[SerializeField] private UILabel m_pointsLabel;
	[SerializeField] private UILabel m_membersLabel;
	[SerializeField] private UIButton m_leaveButton;
	[SerializeField] private UILabel m_leaveLabel;

	private GameObject m_backButtonPanel;
	/// <summary>
	/// Null until Setup receives data, and stays null when the load fails. LeaveClicked checks it
	/// so that a click before or without data does nothing.
	/// </summary>
	private PosseManager.PosseData m_posse;

	public override void Initialize()
	{
		m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		// The button is wired before the data arrives. The null check in LeaveClicked covers
		// clicks made in that gap.
		UIEventListener.Get(m_leaveButton.gameObject).onClick = LeaveClicked;

		// Setup is the callback. Everything on the panel except the back-button panel and the
		// button hook is filled in there.
		PosseManager.instance.GetUserPosseData(Setup, TimeoutMode.ENABLED, true);
	}

	public override void Uninitialize()
	{
		Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}

	private void Setup(PosseManager.PosseData posse, PosseRequestResult result)
	{
		// Setup starts by destroying the current popup, whatever the result, and only then fills
		// the panel or reports the failure.
		PanelManager.instance.DestroyCurrentPopup();

		m_posse = posse;
		if (m_posse == null)
		{
			// On a failed load, the popup's OK leaves this panel with Back.
			PanelManager.instance.ShowNormalPopup(LOAD_FAIL_TITLE, LOAD_FAIL_MESSAGE, PopupButtonType.OK, delegate(PopupActionButton button) { PanelManager.instance.Back(); });
			return;
		}

		m_posseNameLabel.text = m_posse.name;
		m_leaderLabel.text = m_posse.leadername;
		// The record is shown as win - tie - loss; for example, 5 wins, 2 ties and 3 losses read
		// "5 - 2 - 3".
		m_recordLabel.text = string.Format("{0} - {1} - {2}", m_posse.win, m_posse.tie, m_posse.loss);
		m_pointsLabel.text = m_posse.GetTotalPoints().ToString();

		// Puts one member name per line. TrimEnd removes the line break that AppendLine leaves
		// after the last name, and an empty member list gives an empty label.
		StringBuilder members = new StringBuilder();
		foreach (PosseManager.MemberData member in m_posse.members)
		{
			members.AppendLine(member.name);
		}
		m_membersLabel.text = members.ToString().TrimEnd();

		// isPlayerThePosseLeader also picks the question in LeaveClicked and the request in
		// LeaveConfirmed, so the label, the question and the request always agree.
		m_leaveLabel.text = m_posse.isPlayerThePosseLeader ? "DISBAND" : "LEAVE";
	}

	private void LeaveClicked(GameObject sender)
	{
		if (m_posse == null)
		{
			return;
		}

		string question = m_posse.isPlayerThePosseLeader ? "Do you want to disband {0}?" : "Do you want to leave {0}?";
		// YES runs LeaveConfirmed; NO passes no action.
		PanelManager.instance.ShowNormalPopup(m_posse.name, string.Format(question, m_posse.name), PopupButtonType.YES, LeaveConfirmed, PopupButtonType.NO, null);
	}

	/// <summary>
	/// Reached only through the YES button of LeaveClicked's popup, after m_posse was checked for
	/// null.
	/// </summary>
	private void LeaveConfirmed(PopupActionButton button)
	{
		// Both requests carry the posse's name as their value.
		PosseValueEditArgs args = new PosseValueEditArgs();
		args.value = m_posse.name;
		// Leaving and disbanding both end in the lobby. The other outcomes only show their message
		// with no follow-up action.
		args.onPosseLeft = delegate(string title, string message) { ShowResult(title, message, ReturnToLobby); };
		args.onPosseDestroyed = delegate(string title, string message) { ShowResult(title, message, ReturnToLobby); };
		args.onNotPosseMember = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onPosseNotFound = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onTimeout = delegate(string title, string message) { ShowResult(title, message, null); };
		args.onDisconnected = delegate(string title, string message) { ShowResult(title, message, null); };

		// The leader's choice disbands the posse with DestroyPosse. Any other member leaves with
		// LeavePosse.
		if (m_posse.isPlayerThePosseLeader)
		{
			PanelManager.instance.ShowWaitingPopup("Disbanding " + m_posse.name + "...", string.Empty);
			PosseManager.instance.DestroyPosse(args);
		}
		else
		{
			PanelManager.instance.ShowWaitingPopup("Leaving " + m_posse.name + "...", string.Empty);
			PosseManager.instance.LeavePosse(args);
		}
	}

	/// <summary>
	/// Shared by all result callbacks. It shows one OK button that runs the given action, or none
	/// when the action is null.
	/// </summary>
	private void ShowResult(string title, string message, DialogueAction dialogueAction)
	{
		PanelManager.instance.ShowNormalPopup(title, message, PopupButtonType.OK, dialogueAction);
	}

	/// <summary>
	/// Returns to the lobby panel by its path.
	/// </summary>
	private void ReturnToLobby(PopupActionButton button)
	{
		PanelManager.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
	}
}
