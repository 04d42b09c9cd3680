/*
 * Runs the popup that lets a player join or form a group. Initialize wires the three buttons. Join
 * and form each look up a feat record and check whether the registered user has completed it. If
 * so, the matching panel is pushed; if not, an explanation popup is shown. Cancel returns to the
 * previous panel. SetLayout scales the popup up in landscape.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class PosseOptionsLogic : PanelLogicBase {

	[SerializeField]private UIButton m_joinButton;
	[SerializeField]private UIButton m_createButton;
	[SerializeField]private UIButton m_cancelButton;

	public static string prefabPath { get { return "Posse/PosseOptionsPopup"; } }

	public override void Initialize ()
	{
		// Using assignment rather than += replaces any earlier click handler, so calling
		// Initialize twice does not double-fire.
		UIEventListener.Get (m_joinButton.gameObject).onClick = JoinClicked;		
		UIEventListener.Get (m_createButton.gameObject).onClick = CreateClicked;		
		UIEventListener.Get (m_cancelButton.gameObject).onClick = CancelClicked;

	}


	void JoinClicked(GameObject sender){
		Achievement a = AchievementManager.instance.GetAchievementByID ("posse-join");
		// A missing join feat returns silently, while a missing form feat logs an error first.
		if (a == null)
			return;
		AchievementUser aU = AchievementManager.instance.registeredUser;

		// A missing registered user or item counts the same as an unearned feat, and the player
		// gets the refusal popup.
		AchievementItem aI = (aU == null) ? null : aU.GetItemId (a.m_ID);

		if (aI == null || !aI.complete) {
			PanelManager.instance.ShowNormalPopup ("Can't join Posse:", "The Deputy feat is needed to join a Posse.", PopupButtonType.OK, null);
			return;
		}
		PanelManager.instance.Push("Posse/PosseListPanel", UIAnchor.Side.Center, true);

	}

	void CreateClicked(GameObject sender){
		
		Achievement a = AchievementManager.instance.GetAchievementByID ("posse-create");
		if (a == null) {
			Debug.LogError ("Achievement 'posse-create' could not be found");
			return;
		}

		AchievementUser aU = AchievementManager.instance.registeredUser;

		AchievementItem aI = (aU == null) ? null : aU.GetItemId (a.m_ID);

		if(aI == null || !aI.complete){
			PanelManager.instance.ShowNormalPopup("Can't Form Posse:", "The Sheriff feat is needed to form a Posse.", PopupButtonType.OK, null);
			return;
		}
		PanelManager.instance.Push (PosseCreateInputLogic.prefabPath, UIAnchor.Side.Center, true);
	}
	
	/// <summary>
	/// This parameterless overload forwards to the click handler, passing the cancel button as the
	/// sender.
	/// </summary>
	void CancelClicked(){
		CancelClicked (m_cancelButton.gameObject);
	}

	void CancelClicked(GameObject sender){
		PanelManager.instance.Back ();
	}

	public override void SetLayout (AspectRatio aspect)
	{
		AspectRatio orientation = aspect.GetOrientation ();
		switch (orientation) {
		case AspectRatio.LANDSCAPE:
			// Landscape enlarges the popup by a factor of 1.2. Every other orientation resets the
			// scale to 1, so switching back undoes the enlargement.
			gameObject.Scale (1.2f, 1.2f);
			break;
		default:
			gameObject.Scale (1, 1);
			break;
		}
	}
}
