/*
 * Attaches the achievement pop-down and the rematch pop-down to this panel on Initialize and hands
 * each to its manager: AchievementManager.Init takes the AchievementPanel, and RematchManager
 * takes the PopDownPanel. Uninitialize detaches both with the same paths and anchor.
 */
using UnityEngine;

using Pelsatia;
using BellesWar;

///*****************************///
///ResultsSceneBGPanelLogic class
///Controls the popup panel for achievements that are earned after a player finishes a level

public class ResultsSceneBGPanelLogic: PanelLogicBase
{
	GameObject m_achievementPanel;
	GameObject m_rematchPanel;
	
	public override void Initialize()
	{
		//Load the achievement popup
		m_achievementPanel = AppMonoManagerBase<PanelManager>.instance.Attach(gameObject,null,"Common/AchievementPopdownPanel",UIAnchor.Side.Center);
		AchievementPanel achievementPanel = m_achievementPanel.GetComponent<AchievementPanel>();
		AppManagerBase<AchievementManager>.instance.Init(achievementPanel);
		
		m_rematchPanel = AppMonoManagerBase<PanelManager>.instance.Attach(gameObject,null,"Common/PopDownPanel",UIAnchor.Side.Center);
		// The PopDownPanel is initialized here, before RematchManager receives it.
		m_rematchPanel.GetComponent<PopDownPanel>().Initialize();
		RematchManager.SetPopDownPanel(m_rematchPanel.GetComponent<PopDownPanel>());
	}
	
	public override void Uninitialize ()
	{
		Detach(ref m_achievementPanel,"Common/AchievementPopdownPanel", UIAnchor.Side.Center);
		Detach(ref m_rematchPanel,"Common/PopDownPanel", UIAnchor.Side.Center);
	}
 
}
