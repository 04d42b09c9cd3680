/*
 * Shows one avatar unlocked this game and lets the player equip it. Initialize takes the latest
 * avatar unlock from the achievement manager and shows it. The bottom panel's End button is shown
 * only when the manager's list of avatar unlocks this game is empty. Equip looks the avatar up
 * through its achievement, sets it as the account's avatar and goes back.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class AchievementPopupPanelLogic : PanelLogicBase
{
	public GamepadUiObject m_equipButtonUiObject;
	private GameObject m_bottomButtonPanel;
	private GamepadUiController m_gamepadUiController;
    private AchievementItem m_latestAchievement;

	public override void Initialize()
	{
		LoadAssetBundleTextures();
		
		m_bottomButtonPanel = Attach("ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);

        ShowAchievedAvatar showAchievedAvatar = GetComponent<ShowAchievedAvatar>();

        AchievementManager achievementManager = AppManagerBase<AchievementManager>.instance;

        m_latestAchievement = achievementManager.PopLatestAvatarAchievementThisGame();

        showAchievedAvatar.Init(m_latestAchievement);

		UIEventListener.Get(m_equipButtonUiObject.gameObject).onClick = EquipClicked;

        // display the end button only if no further avatar was unlocked this game.
        NGUITools.SetActive(m_bottomButtonPanel.transform.Find("EndButton").gameObject, achievementManager.AvatarAchievementsUnlockedThisGame.Count == 0);
	}
	
	void EquipClicked( GameObject sender )
	{
        // The achievement is looked up again by the popped item's id, and the avatar by that
        // achievement's m_ID.
        Achievement currentAchievement = AppManagerBase<AchievementManager>.instance.GetAchievementByID(m_latestAchievement.id);

        AvatarItem equippedAvatar = AvatarManager.instance.GetAvatarByAchievement(currentAchievement.m_ID);

        AccountManager.instance.SetAvatarId(equippedAvatar.id);

		AppMonoManagerBase<PanelManager>.instance.Back();
	}
	
	public override void Uninitialize()
	{
		Detach(ref m_bottomButtonPanel, "ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);
	}

}
