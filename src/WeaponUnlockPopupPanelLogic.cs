/*
 * Fills the weapon-unlock popup with the next weapon unlocked during this game: its unlock
 * description, icon, name and a full progress bar. It attaches the results bottom button panel on
 * Initialize and detaches it on Uninitialize. The child widgets are looked up by name, so the
 * prefab must contain those children.
 */
using UnityEngine;

using Pelsatia;
using BellesWar;

public class WeaponUnlockPopupPanelLogic : PanelLogicBase {
	
	GameObject m_bottomButtonPanel;
	
	UILabel m_unlockConditionsLabel;
	UILabel m_unlockProgressLabel;
	UILabel m_unlockNameLabel;
	UITexture m_unlockIcon;
	
	UISlider m_unlockProgressMeter;
	
	public override void Initialize()
	{
		LoadAssetBundleTextures();
		m_bottomButtonPanel = Attach("ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);
		
		m_unlockConditionsLabel = transform.Find("UnlockConditionsLabel").GetComponent<UILabel>();
		m_unlockProgressMeter = transform.Find("Progress Bar").GetComponent<UISlider>();
		m_unlockProgressLabel = transform.Find("ProgressBarLabel").GetComponent<UILabel>();
		m_unlockIcon = transform.Find("Icon").GetComponent<UITexture>();
		m_unlockNameLabel = transform.Find("IconLabel").GetComponent<UILabel>();
		
		WeaponItem weaponItem = WeaponItemManager.instance.GetNextWeaponUnlockedThisGame(coreInterface);
		
		if(weaponItem != null)
		{
			m_unlockConditionsLabel.text = weaponItem.m_unlockDescription;
			
			// The meter is set to full and the label reads threshold over threshold; for example,
			// a threshold of 10 shows "10/10".
			m_unlockProgressMeter.sliderValue = 1;
			m_unlockProgressLabel.text = string.Format("{0}/{1}", weaponItem.m_unlockThreshold, weaponItem.m_unlockThreshold);
			
			m_unlockIcon.mainTexture = weaponItem.m_weaponTexture;
			m_unlockNameLabel.text = weaponItem.m_weaponName;
		}
		else
		{
			// When no weapon is found, the widgets keep their prefab contents and only an error is
			// logged.
			Debug.LogError("The weaponItem that was unlocked is null, we should never reach this part of code!");
		}
		
	}
	
	public override void Uninitialize()
	{
		Detach(ref m_bottomButtonPanel, "ResultsScene/BottomButtonPanel", UIAnchor.Side.Bottom);
	}
}
