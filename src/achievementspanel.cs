/*
 * Builds the achievement list screen. AchievementsPanelLogic instantiates one AchievementRow
 * prefab for each visible achievement of the registered user, fills in its icon, texts and
 * progress, parents it under a UIGrid and then repositions the grid. Rows are kept in a list so
 * Deactivate can destroy them. AchievementRow holds the widgets of one row, greys its icon until
 * complete, and removes any UIPanel on its own object during its first Update. If no account is
 * available or no user is registered, the panel goes back instead of showing the list.
 */
using UnityEngine;
using System.Collections.Generic;

using Pelsatia;
using BellesWar;

///*****************************///
///AchievementRow class
///Class that is added to every row of the achievement list

public class AchievementRow : MonoBehaviour 
{
	public UITexture m_achievementIcon;
	public UILabel m_achievementTitle;
	public UILabel m_achievementDescription;
	
	public string m_achievementId;
	public UILabel m_achievementProgressLabel;
	public UISlider m_achievementProgressBar;
	
	/// <summary>
	/// Makes the UIPanel removal in Update happen on the first frame only.
	/// </summary>
	private bool m_init;
	
	public void Complete(bool complete)
	{
		if (m_achievementIcon)
		{
			// Gray marks an incomplete achievement; when the row has no icon, tinting is skipped.
			m_achievementIcon.color = complete ? Color.white : Color.gray;
		}
	}

	void Update()
	{
		if (false == m_init)
		{
			UIPanel panel = gameObject.GetComponent<UIPanel>();
			if (panel)
			{
				Destroy(panel);
			}
			m_init = true;
		}
	}
}

///*****************************///
///AchievementsPanelLogic class
//Controls the panel for the achievement list

public class AchievementsPanelLogic : PanelLogicBase
{
	
	private const string ACHIEVEMENT_ROW = "Prefabs/UIPanels/TitleScene/AchievementRow";
	
	[SerializeField]
	GameObject m_paperBg;
	
	GameObject m_scrollView;
	GameObject m_achievementsGrid;
	GameObject m_backButtonPanel;
	
	/// <summary>
	/// Holds every row created by AddAchievements so that Deactivate can destroy them.
	/// </summary>
	private List<AchievementRow> m_achievementRows = new List<AchievementRow>();
	
	public override void Initialize()
	{
		//Attach the back button panel
		m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		
		m_scrollView = transform.Find("AchievementsScrollView").gameObject;
		m_achievementsGrid = m_scrollView.transform.Find("AchievementsGrid").gameObject;
		
		if(AccountManager.isAccountAvailable)
		{
			AddAchievements();
		}
		else
		{
			Debug.LogWarning("AchievementDisplayState|Startup Account Offline or Anonymous.");
			AppMonoManagerBase<PanelManager>.instance.Back();
		}
	}
	
	private void AddAchievements()
	{
		Debug.Log("AchievementDisplayState|Adding Achievements.");
		
		AchievementUser achievementManager = AppManagerBase<AchievementManager>.instance.registeredUser;
		
		if (achievementManager != null)
		{
			for(int i = 0; i < achievementManager.itemCount; ++i)
			{
				AchievementItem achievementItem = achievementManager.GetItemIndex(i);
				
				// If it is a hidden achievement, display it only if complete.
				if(achievementItem.hidden && !achievementItem.complete)
				{
					continue;
				}
				
				GameObject instance = Instantiate(Resources.Load(ACHIEVEMENT_ROW)) as GameObject;
				
				AchievementRow achievement = instance.GetComponent<AchievementRow>();
				
				//Adds it to a queue for keeping track when it is destroyed
				m_achievementRows.Add(achievement);
				
				//Add the row as a child
				instance.transform.parent = m_achievementsGrid.transform;
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;
				
				// An incomplete achievement uses iconHidden when one is set and the normal icon
				// otherwise; a complete one always uses the normal icon.
				achievement.m_achievementIcon.mainTexture = (!achievementItem.complete && achievementItem.iconHidden) ? achievementItem.iconHidden : achievementItem.icon;
				achievement.m_achievementIcon.MarkAsChanged();
				
				achievement.m_achievementDescription.text = achievementItem.complete ? achievementItem.earnedText : achievementItem.unearnedText;
				achievement.m_achievementDescription.MarkAsChanged();
				achievement.m_achievementDescription.transform.localScale = new Vector3(26f, 26f, 1f);
				
				achievement.m_achievementTitle.text = achievementItem.title;
				achievement.m_achievementTitle.MarkAsChanged();
				achievement.m_achievementTitle.transform.localScale = new Vector3(24f, 24f, 1f);
				
				achievement.m_achievementId = achievementItem.id;
				
				// progress is a fraction that is scaled by threshold and floored; for example,
				// progress 0.55 with threshold 10 gives 5, shown as "5/10". The bar below takes
				// the raw fraction.
				int progressValue = Mathf.FloorToInt(achievementItem.progress * achievementItem.threshold);
				string progressValueText = progressValue + "/"+ achievementItem.threshold;				
				achievement.m_achievementProgressLabel.text = progressValueText;				
				achievement.m_achievementProgressLabel.MarkAsChanged();
				
				achievement.m_achievementProgressBar.sliderValue = achievementItem.progress;
				achievement.m_achievementProgressBar.ForceUpdate();
				
				achievement.Complete(achievementItem.complete);
			}
			
			// Reposition runs once, after all rows are parented, so the grid lays them out
			// together.
			m_achievementsGrid.GetComponent<UIGrid>().Reposition();
		}
		else
		{
			Debug.LogError("AchievementDisplayState|Adding Achievements Manager Missing!");
			AppMonoManagerBase<PanelManager>.instance.Back();
		}
		
		// This runs after the rows exist, on both the normal path and the missing-manager path.
		LoadAssetBundleTextures();
	}
	
	/// <summary>
	/// Each row is unparented before DestroyImmediate, and the list is then cleared, leaving both
	/// the grid and the list empty.
	/// </summary>
	public override void Deactivate(PanelDeactivation reason)
	{
		for(int i=0;i<m_achievementRows.Count;++i)
		{
			m_achievementRows[i].gameObject.transform.parent = null;
			DestroyImmediate(m_achievementRows[i].gameObject);
		}
		m_achievementRows.Clear();
	}
	
	public override void Uninitialize()
	{
		Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}
	
	/// <summary>
	/// Landscape turns the paper background 90 degrees and sizes it 706x912; portrait and any other
	/// orientation leave it unrotated at 543x700.
	/// </summary>
	public override void SetLayout(AspectRatio aspect)
	{
		switch (aspect.GetOrientation())
		{
		case AspectRatio.LANDSCAPE:	
			
			m_paperBg.Rotate(90f);
			m_paperBg.Scale(706f, 912f);		
			break;
			
		case AspectRatio.PORTRAIT:	
		default:
			m_paperBg.Rotate(0f);
			m_paperBg.Scale(543f, 700f);
			break;
		}
	}
	
}
