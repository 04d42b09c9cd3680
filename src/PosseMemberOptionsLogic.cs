/*
 * Popup of actions for the posse member chosen in the friends list
 * (PosseManager.selectedPosseMember): its name, and a remove button that only the posse leader can
 * use on another member, which asks through the member-remove confirmation. Cancel goes back.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class PosseMemberOptionsLogic : PanelLogicBase
{
	public static string prefabPath { get { return "Posse/PosseMemberOptionsPopup"; } }

	[SerializeField] private UILabel m_usernameLabel;
	[SerializeField] private UIButton m_removeButton;
	[SerializeField] private UIButton m_cancelButton;

	public override void Initialize()
	{
		PosseManager.MemberData member = PosseManager.instance.selectedPosseMember;
		m_usernameLabel.text = (member != null) ? member.name : string.Empty;

		UIEventListener.Get(m_removeButton.gameObject).onClick = RemoveClicked;
		UIEventListener.Get(m_cancelButton.gameObject).onClick = CancelClicked;

		m_removeButton.isEnabled = false;
		PosseManager.instance.GetUserPosseData(delegate(PosseManager.PosseData posse, PosseRequestResult result)
		{
			m_removeButton.isEnabled = member != null && posse != null && posse.isPlayerThePosseLeader && member.name != posse.leadername;
		}, TimeoutMode.DISABLED, false, false);
	}

	private void RemoveClicked(GameObject sender)
	{
		PanelManager.instance.Push(MemberRemoveConfirmationLogic.PREFAB_PATH, UIAnchor.Side.Center, true);
	}

	private void CancelClicked(GameObject sender)
	{
		PanelManager.instance.Back();
	}
}
