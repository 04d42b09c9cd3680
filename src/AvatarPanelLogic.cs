/*
 * Drives an avatar-picker book with three tabs (unlocked, locked and purchase). Each tab is shown
 * as pages of nine AvatarSelectButton cells, with page dots beneath. Initialize wires the tab
 * clicks, button clicks and PageTurnManager callbacks, loads the three avatar lists from
 * AvatarManager, and fills the first page. Swipes and tab clicks only change m_currentAvatarTab
 * and m_currentPageIndex and ask PageTurnManager to animate. FillPage, registered as the manager's
 * fill callback, reads that shared state to repopulate the buttons, title, progress bar and dots.
 * Tapping a button then chooses the avatar, shows its achievement progress or starts a purchase,
 * depending on the tab.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Pelsatia;
using System.Linq;
using BellesWar;
using Holoville.HOTween;
using WebSocketSharp;

public class AvatarPanelLogic : PanelLogicBase
{
	/// <summary>
	/// FillPage slices this many items from the current tab's list and assigns them to the first
	/// buttons in m_avatarButtons order.
	/// </summary>
	private const int BUTTONS_PER_PAGE = 9; // Avatar view supports 9 buttons per page
	
	[SerializeField] private GameObject m_upArrow;
	[SerializeField] private GameObject m_downArrow;
	[SerializeField] private PageTurnManager m_pageTurnController;
	[SerializeField] private UILabel m_avatarPageTitleLabel;
    [SerializeField] private GameObject m_bookContainer;
	[SerializeField] private UIGrid m_avatarGrid;
	[SerializeField] private UIGrid m_pageCountGrid;
	[SerializeField] private GameObject m_unlockedButton;
	[SerializeField] private GameObject m_lockedButton;
	[SerializeField] private GameObject m_purchaseButton;
	[SerializeField] private PageAchievementProgressBar m_progressBar;

	private GameObject m_tutorialOverlay;
    private GameObject m_backBtnPanel;
	/// <summary>
	/// Only the unlocked and locked tab buttons; these are the ones the tab-height tween raises or
	/// lowers.
	/// </summary>
	private GameObject[] m_tabButtons;
    
	private UITexture[] m_pageDots;
	private AvatarSelectButton[] m_avatarButtons;

    /// <summary>
    /// Full scale for the current page's dot; the other visible dots are drawn at half of it.
    /// </summary>
    private Vector3 m_pageDotSelectedScale;
	
	/// <summary>
	/// Shared with FillPage: the tab and zero-based page are changed first, then the page is
	/// refilled from them.
	/// </summary>
	private AvatarTab m_currentAvatarTab = AvatarTab.UNLOCKED_AVATAR_TAB;
	private int m_currentPageIndex = 0;
	/// <summary>
	/// Set by FillPage from the current tab's list length; 0 when that list is empty.
	/// </summary>
	private int m_totalPages;

	/// <summary>
	/// Filled by InitAvatarData and emptied in Deactivate.
	/// </summary>
	private List<AvatarItem> m_unlockedAvatars;
	private List<AvatarItem> m_lockedAvatars;
	private List<AvatarItem> m_purchaseAvatars;

    /// <summary>
    /// Order in which swiping past a tab's first or last page moves to the neighbouring tab.
    /// </summary>
    [SerializeField] private AvatarTab[] m_avatarTabs;
    [SerializeField] private GameObject m_horizontalIndicators;
    
	[SerializeField] private GamepadUiController m_gamepadUiController;

	public enum AvatarTab
	{
		UNLOCKED_AVATAR_TAB = 0,
		LOCKED_AVATAR_TAB,
		PURCHASE_AVATAR_TAB
	}
	
	public override void Initialize()
	{
		LoadAssetBundleTextures();
        
        // Without a tab order nothing is wired or filled, so the panel stays inert after this
        // error.
        if(m_avatarTabs == null || m_avatarTabs.Length == 0)
        {
            Debug.LogError("m_avatarTabs is null or has not been initialized, please check if m_avatarTabs has been set in the inspector for AvatarPanelLogic.cs!");
            return;
        }

        // Kept so the tutorial branch can disable it, CharacterSelected can re-enable it, and
        // Uninitialize can detach it.
        m_backBtnPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    
		UIEventListener.Get(m_unlockedButton).onClick = OnUnlockedTab;
		UIEventListener.Get(m_lockedButton).onClick = OnLockedTab;
		UIEventListener.Get(m_purchaseButton).onClick = OnStoreTab;

		m_tabButtons = new GameObject[] { m_unlockedButton, m_lockedButton };
		
		// Swipes come back through HandleSwipePageTurn and pages are refilled through FillPage, so
		// both callbacks are set before Init.
		m_pageTurnController.SwipePageTurnCallback = HandleSwipePageTurn;
		m_pageTurnController.FillAvatarsCallback = FillPage;
		m_pageTurnController.Init();
		
		// Includes inactive children; each button's position in this array becomes its index and
		// its slot on a page.
		m_avatarButtons = m_avatarGrid.GetComponentsInChildren<AvatarSelectButton>(true);

		for(int i = 0; i < m_avatarButtons.Length; i++)
		{
			m_avatarButtons[i].Clicked += CharacterSelected;
			NGUITools.SetActive(m_upArrow, false);
			NGUITools.SetActive(m_downArrow, false);
			NGUITools.SetActive(m_horizontalIndicators, false);
			m_avatarButtons[i].index = i;
		}

        m_pageTurnController.avatarButtons = m_avatarButtons;
		
		m_pageDots = m_pageCountGrid.GetComponentsInChildren<UITexture>();

		// Dots are 20 units square when selected and 10 otherwise (see SetPageDots).
		m_pageDotSelectedScale = new Vector3(20f, 20f, 1f);
		
        m_progressBar.gameObject.SetActive(false);
        
		m_currentAvatarTab = AvatarTab.UNLOCKED_AVATAR_TAB;
		m_currentPageIndex = 0;
		
		// Raise the unlocked tab to 25 and lower the locked one to 0 over 0.4 s, matching the
		// starting tab.
		foreach(GameObject tabButton in m_tabButtons)
		{
			int height = (tabButton == m_unlockedButton) ? 25 : 0;
			Vector3 position = new Vector3(tabButton.transform.localPosition.x, height, tabButton.transform.localPosition.z);
			HOTween.To(tabButton.transform, 0.4f, new TweenParms().Prop("localPosition", position));
        }

		// The lists must exist before FillPage slices them and before the tab visibility check
		// below reads m_lockedAvatars.Count.
		InitAvatarData();
		
		FillPage();

		// Turning off tabs if there's no non-unlocked avatars
        NGUITools.SetActive(m_unlockedButton, m_lockedAvatars.Count > 0);
        NGUITools.SetActive(m_lockedButton, m_lockedAvatars.Count > 0);

        // Login with a new player will launch the avatar selection panel for 
        // choosing an avatar to signify that they've made their own account
        if((string.IsNullOrEmpty(AccountManager.instance.avatarId)) ||
           Pelsatia.AppManagerBase<AppManager>.instance.cheats.forceAvatarTutorial)
        {
            // Activate tutorial overlay
            m_tutorialOverlay = Attach("TitleScene/CenterAvatarSelectTutorialPanel", UIAnchor.Side.Center);

            // Disable back button
            Disable(m_backBtnPanel);
        }
	}
    
	/// <summary>
	/// Maps a gamepad wrap past the grid edge to the same page turn as a swipe.
	/// </summary>
	private void OnAvatarPageNavigateWrap(WrapResultDirection wrapDirection)
	{
		if(wrapDirection == WrapResultDirection.FORWARDS)
		{
			HandleSwipePageTurn(FlipDirection.FORWARD);
		}
		else if (wrapDirection == WrapResultDirection.BACKWARDS)
		{
			HandleSwipePageTurn(FlipDirection.BACKWARD);
		}
		else
		{
			Debug.LogError("Unidentified WrapResultDirection, please refer to GamepadUiController.cs");
		}
	}

	private void OnHighlightAvatar(GameObject sender)
	{

	}

	/// <summary>
	/// Fetches the three lists the tabs read from; in this class it is called only from Initialize.
	/// </summary>
	private void InitAvatarData()
	{
		m_unlockedAvatars = AppManagerBase<AvatarManager>.instance.GetAllUnlockedAvatars();
		m_lockedAvatars = AppManagerBase<AvatarManager>.instance.GetLockedAvatars();
		m_purchaseAvatars = AppManagerBase<AvatarManager>.instance.GetPurchaseAvatars();
	}
    
	/// <summary>
	/// Linear search; -1 means the current tab is not in m_avatarTabs.
	/// </summary>
	private int CurrentTabIndex()
	{
	    for(int i = 0; i < m_avatarTabs.Length; ++i)
	    {
	        if(m_currentAvatarTab == m_avatarTabs[i])
	        {
	            return i;
	        }
	    }
        
        Debug.LogError("Avatar tab: " + m_currentAvatarTab.ToString() + " not found!");
        return -1;
	}
    
	/// <summary>
	/// Example: with m_avatarTabs = {UNLOCKED, LOCKED} and two unlocked pages, a forward swipe on
	/// page index 1 matches 1 == 2-1 and switches to LOCKED. The same swipe on LOCKED's last page
	/// finds tab index 2 out of range and does nothing. A tab index of -1 sends a forward swipe to
	/// the first tab and ignores a backward one.
	/// </summary>
	private void HandleSwipePageTurn(FlipDirection flipDirection)
	{
        int tabIndex = CurrentTabIndex();

        if(flipDirection == FlipDirection.FORWARD && m_currentPageIndex == m_totalPages - 1)
	    {
	        // Case: On the last page, user moves to the next page
            int nextTabIndex = tabIndex + 1;
            if(nextTabIndex <= m_avatarTabs.Length - 1)
            {
                HandleTabTurn(m_avatarTabs[nextTabIndex]);
            }
            return;
	    }
        else if(flipDirection == FlipDirection.BACKWARD && m_currentPageIndex == 0)
        {
            // Case: On the first page, user moves backwards to the previous page
            int prevTabIndex = tabIndex - 1;
            if(prevTabIndex >= 0)
            {
                HandleTabTurn(m_avatarTabs[prevTabIndex]);
            }
            return;
        }

		// Update page index by +/- 1 then clamp to the total pages
	    m_currentPageIndex += flipDirection == FlipDirection.FORWARD ? 1 : -1;

		// Clamp keeps the index within 0..m_totalPages-1 after the step.
		if(m_currentPageIndex > m_totalPages - 1)
		{
			m_currentPageIndex = m_totalPages - 1;
		} 
		else if(m_currentPageIndex < 0)
		{
			m_currentPageIndex = 0;
		}

        // Dots are rescaled before the animation starts; the grid contents are not refilled here.
        SetPageDots();
        
        m_pageTurnController.AnimatePage(flipDirection, m_avatarGrid,  m_avatarPageTitleLabel, m_progressBar, () => { });
	}
	
    /// <summary>
    /// Rebuilds the visible page from m_currentAvatarTab and m_currentPageIndex: buttons, dots,
    /// title and progress bar.
    /// </summary>
    private void FillPage()
    {
        m_avatarPageTitleLabel.gameObject.SetActive(true);
		m_avatarGrid.gameObject.SetActive(true);
        
		// Get current list based on tab selection
		List<AvatarItem> currentItemList = GetAvatarItemList(m_currentAvatarTab);

		// Calculate how many buttons to fill for the current page
		int startIndex = m_currentPageIndex * BUTTONS_PER_PAGE;
		// Example: 20 items on page index 2 give startIndex 18 and Clamp(2, 0, 9) = 2 buttons
		// filled, and m_totalPages below becomes ceil(20/9) = 3. An empty list gives an empty
		// range and m_totalPages 0, so no dot is shown.
		int buttonsToFillThisPage = Mathf.Clamp(currentItemList.Count - startIndex, 0, BUTTONS_PER_PAGE);
		
		// Gets the available avatar entry points for the current view index
		List<AvatarItem> currentAvatarEntryPoints = currentItemList.GetRange(startIndex, buttonsToFillThisPage);

		// Computed from the whole list, so a tab shows the same dot count on every page.
		m_totalPages = Mathf.CeilToInt(currentItemList.Count / (float)BUTTONS_PER_PAGE);
        
		// Must follow the m_totalPages update, since dot visibility and the grid offset are read
		// from it.
		InitPageDots();
        
		// Need to re-populate all avatar images on page turn
		for(int i = 0; i < m_avatarButtons.Length; i++)
		{
			// Each button is reset before reuse so entries from the previous page or tab do not
			// linger; buttons past the item count get no new avatarItem.
			m_avatarButtons[i].Reset();

			if(i < currentAvatarEntryPoints.Count)
			{
				m_avatarButtons[i].avatarItem = currentAvatarEntryPoints[i];
				// Only filled buttons are flagged active for gamepad navigation here.
				m_avatarButtons[i].GetComponent<GamepadUiObject>().isActive = true;
			}

			SetButtonDisplayState(m_avatarButtons[i], m_currentAvatarTab);
		}
		
		// We need this to update when swiping, animation is handled by the PageTurnManager
		switch(m_currentAvatarTab)
		{
			case AvatarTab.UNLOCKED_AVATAR_TAB:
				m_avatarPageTitleLabel.text = "Unlocked";
				m_avatarPageTitleLabel.MarkAsChanged();
                m_progressBar.gameObject.SetActive(false);
				break;
			case AvatarTab.LOCKED_AVATAR_TAB:
                m_avatarPageTitleLabel.text = "Locked";
				m_avatarPageTitleLabel.MarkAsChanged();
                // The bar is shown on the locked tab and filled for the first button by routing
                // through CharacterSelected, which also closes the tutorial overlay if one is
                // open.
                m_progressBar.gameObject.SetActive(true);
                // Preload the first button progress
                CharacterSelected(m_avatarButtons[0].gameObject);
				break;
			case AvatarTab.PURCHASE_AVATAR_TAB:
                m_avatarPageTitleLabel.text = "Purchase";
				m_avatarPageTitleLabel.MarkAsChanged();
                m_progressBar.gameObject.SetActive(false);
				break;
		}

		// Invoked after every refill when a handler is set.
		if(m_pageTurnController.PageBackwardCallback != null)
		{
			m_pageTurnController.PageBackwardCallback();
		}
    }
	
	private void CharacterSelected(GameObject sender)
	{
		AvatarSelectButton avatarButton = sender.GetComponent<AvatarSelectButton>();

		// The first tap ends the new-player tutorial: the back button is enabled again and the
		// overlay is detached.
		if(m_tutorialOverlay != null)
        {
            // Turn on back buttons
            Enable(m_backBtnPanel);

            // Detatch avatar select tutorial panel 
            Detach(ref m_tutorialOverlay, "TitleScene/CenterAvatarSelectTutorialPanel", UIAnchor.Side.Center);
        }
        
		// Every tab first clears the check and info marks on all buttons, so only the tapped
		// button shows its state.
		switch(m_currentAvatarTab)
		{
			case AvatarTab.UNLOCKED_AVATAR_TAB:
			
				foreach(AvatarSelectButton asb in m_avatarButtons)
				{
					asb.DisplayCheck(false);
					asb.DisplayInfo(false);
				}
				
				avatarButton.DisplayCheck(true);
                // The choice is reported, saved to the account, and the panel then closes through
                // PanelManager.Back.
                AppManagerBase<AnalyticsManager>.instance.AppFlowAvatarSelected(avatarButton.avatarItem.id);
				AccountManager.instance.SetAvatarId(avatarButton.avatarItem.id);
				PanelManager.instance.Back();
				break;
			
			case AvatarTab.LOCKED_AVATAR_TAB:
			
				foreach(AvatarSelectButton asb in m_avatarButtons)
				{
					asb.DisplayCheck(false);
					asb.DisplayInfo(false);
				}

				avatarButton.DisplayInfo(true);
				// Shows the info mark and the progress of the achievement that unlocks this
				// avatar; the avatar is not selected.
				SetAchievementProgress(avatarButton.avatarItem);
				break;
			
			case AvatarTab.PURCHASE_AVATAR_TAB:
			
				foreach(AvatarSelectButton asb in m_avatarButtons)
				{
					asb.DisplayCheck(false);
					asb.DisplayInfo(false);
				}
				
				string buySingleId = avatarButton.avatarItem.buySingleID;
				PurchasableItem character;
				
				// A single-purchase avatar goes straight to checkout, but only when
				// PurchaseManager finds the item and it is not already bought.
				if(!buySingleId.IsNullOrEmpty())
				{
					bool alreadyPurchased = AppManagerBase<PurchaseManager>.instance.CharacterIsPurchased(buySingleId, out character);
					
					if(character != null && !alreadyPurchased)
					{
						AppManagerBase<PurchaseManager>.instance.BeginPurchase(character);
					}
				}
				else
				{
                    // Otherwise a bundle purchase panel is spawned under the UI camera at local
                    // position (0, 0, -10) with unit scale.
                    GameObject panel = (GameObject)GameObject.Instantiate(Resources.Load("UI Elements/CenterAvatarPurchasePanel"));
                    panel.transform.parent = UICamera.mainCamera.transform;
                    panel.transform.localScale = Vector3.one;
                    panel.transform.localPosition = new Vector3(0f, 0f, -10f);

					// The return value is ignored; the call is used only to look up the bundle's
					// PurchasableItem for the panel.
					AppManagerBase<PurchaseManager>.instance.CharacterIsPurchased(avatarButton.avatarItem.buyBundleID, out character);
					panel.GetComponent<BundlePurchasePanel>().SetBundleId(character);
				}
				avatarButton.DisplayCheck(true);
				break;
		}
	}

    /// <summary>
    /// Example: a threshold of 10 and progress 0.42 give RoundToInt(4.2) = 4, slider 0.42 and the
    /// label "4/10". With no registered user or no entry for this achievement, both values stay 0
    /// and the label reads "0/10".
    /// </summary>
    private void SetAchievementProgress(AvatarItem avatarItem)
    {
        if(!m_progressBar.gameObject.activeSelf)
        {
            m_progressBar.gameObject.SetActive(true);
        }
        
		var achievement = AppManagerBase<AchievementManager>.instance.GetAchievementByID(avatarItem.achievementId);

		AchievementUser registeredUser = AppManagerBase<AchievementManager>.instance.registeredUser;
		// Null when no user is registered, which leaves the progress at zero.
		AchievementItem achievementItem = (registeredUser != null) ? registeredUser.GetItemId(achievement.m_ID): null;

		m_progressBar.titleLabel.text = achievement.m_title;
		m_progressBar.descriptionLabel.text = achievement.m_preEarnedDescription;
		// The timer is hidden by default and shown again only for an hourly achievement with a
		// nonzero count.
		m_progressBar.HideProgressTime();
		
		int barLabelVal = 0;
		float sliderVal = 0f;

		if(achievementItem != null)
		{
            // If we have this specific achievement and the user has already
            // begun to work on it, calculate it's progress stats
            if(AchievementHelper.GetAchievementIDByEnum(achievementItem.id) == ProfileEnum.HOURLY_WINS)
			{
                // This achievement relies on some funny res logic hence the custom handling
				DateTime nextAchievementTime;

				// Fills both the count and the next time; a count of 0 leaves the slider at 0 and
				// the timer hidden.
				AppManagerBase<AchievementManager>.instance.GetHourlyProgress(
					achievement, achievementItem, out nextAchievementTime, out barLabelVal);

				if(barLabelVal != 0)
				{
					sliderVal = achievementItem.progress;
					m_progressBar.ShowProgressTime(nextAchievementTime, 60);
				}
			}
			else
			{
                // Default progress achievement logic and animation
				barLabelVal = Mathf.RoundToInt(achievement.m_threshold * achievementItem.progress);
				sliderVal = achievementItem.progress;
			}
		}
        
		// The slider tweens over 0.5 s to the new value instead of jumping.
		HOTween.To(m_progressBar.progressBar, 0.5f, new TweenParms().Prop("sliderValue", sliderVal));
        m_progressBar.barLabel.text = barLabelVal.ToString() + "/" + achievement.m_threshold;
    }

	/// <summary>
	/// Returns the tab's cached list itself, so FillPage slices it directly; any other enum value
	/// gives null.
	/// </summary>
	private List<AvatarItem> GetAvatarItemList(AvatarTab tab)
	{
		switch(tab)
		{
		case AvatarTab.UNLOCKED_AVATAR_TAB:
			return m_unlockedAvatars;
		case AvatarTab.LOCKED_AVATAR_TAB:
			return m_lockedAvatars;
		case AvatarTab.PURCHASE_AVATAR_TAB:
			return m_purchaseAvatars;
		}
		return null;
	}
	
	/// <summary>
	/// Shows the first m_totalPages dots at full alpha, hides the rest, and shifts the grid left to
	/// center the visible ones. Example: 3 pages with cellWidth 30 give x = 2 * -15 = -30.
	/// </summary>
	private void InitPageDots()
	{
        for(int i = 0; i < m_pageDots.Length; i++)
        {
            // All dots start at full size; SetPageDots then shrinks the ones that are not current.
            m_pageDots[i].transform.localScale = m_pageDotSelectedScale;
			
			if(i < m_totalPages)
			{
				m_pageDots[i].alpha = 1f;
			}
			else
			{
				m_pageDots[i].alpha = 0f;
			}
        }

		Vector3 pos = m_pageCountGrid.transform.localPosition;
		pos.x = (m_totalPages - 1) * -(m_pageCountGrid.cellWidth * 0.5f);
		m_pageCountGrid.transform.localPosition = pos;

		SetPageDots();
	}
	
	private void OnUnlockedTab(GameObject sender)
	{
		HandleTabTurn(AvatarTab.UNLOCKED_AVATAR_TAB);
	}
	
	private void OnLockedTab(GameObject sender)
	{
		HandleTabTurn(AvatarTab.LOCKED_AVATAR_TAB);
	}
	
	private void OnStoreTab(GameObject sender)
	{
		HandleTabTurn(AvatarTab.PURCHASE_AVATAR_TAB);
	}

	/// <summary>
	/// Returns early when the tab is already shown, so the page index is kept in that case.
	/// </summary>
	private void HandleTabTurn(AvatarTab nextTab)
	{
		if(m_currentAvatarTab == nextTab)
		{
			return;
		}

		GameObject activeTab = null;
		
		switch(nextTab)
		{
		case AvatarTab.LOCKED_AVATAR_TAB:
			activeTab = m_lockedButton;
			break;
		case AvatarTab.UNLOCKED_AVATAR_TAB:
			activeTab = m_unlockedButton;
			break;
		case AvatarTab.PURCHASE_AVATAR_TAB:
			activeTab = m_purchaseButton;
			break;
		default:
			Debug.LogError("Invalid avatar tab type");
			return;
		}

		// Direction follows enum order, not m_avatarTabs order: going from UNLOCKED (0) to
		// PURCHASE (2) flips forward.
		FlipDirection dir = (nextTab > m_currentAvatarTab) ? FlipDirection.FORWARD : FlipDirection.BACKWARD;
		
		foreach(GameObject tabButton in m_tabButtons)
		{
			// The active tab is raised to 25 and the others dropped to 0; the purchase button is
			// not in m_tabButtons, so selecting it lowers both of the others.
			int height = (tabButton == activeTab) ? 25 : 0;
			Vector3 position = new Vector3(tabButton.transform.localPosition.x, height, tabButton.transform.localPosition.z);
			HOTween.To(tabButton.transform, 0.4f, new TweenParms().Prop("localPosition", position));
		}

		// State changes before AnimatePage, so anything the manager triggers reads the new tab at
		// page 0.
		m_currentAvatarTab = nextTab;
		m_currentPageIndex = 0;

        m_pageTurnController.AnimatePage(dir, m_avatarGrid, m_avatarPageTitleLabel, m_progressBar, () => { });
	}
	
	/// <summary>
	/// A button without an avatarItem is fully disabled. Otherwise its image is set, and the check,
	/// lock, price and info markers follow the tab. On the unlocked tab the check marks the
	/// account's current avatar; on the purchase tab the price uses the single-item ID when
	/// present, else the bundle ID.
	/// </summary>
	private void SetButtonDisplayState(AvatarSelectButton button, AvatarTab tab)
	{
		if(button.avatarItem == null)
		{
			button.DisableAll();
			return;
		}
		
		button.SetImage(AvatarManager.instance.GetAvatarImageById(button.avatarItem.id));
		
		switch(tab)
		{
		case AvatarTab.UNLOCKED_AVATAR_TAB:
			button.DisplayCheck(button.avatarItem.id == AccountManager.instance.avatarId);
			button.DisplayLock(false);
			button.DisplayPrice(false, null);
			button.DisplayInfo(false);
			break;
		case AvatarTab.LOCKED_AVATAR_TAB:
			button.DisplayCheck(false);
			button.DisplayLock(true);
			button.DisplayInfo(false);
			button.DisplayPrice(false, null);
			break;
		case AvatarTab.PURCHASE_AVATAR_TAB:
			button.DisplayCheck(false);
			button.DisplayInfo(false);
			button.DisplayLock(false);
			button.DisplayPrice(true, !button.avatarItem.buySingleID.IsNullOrEmpty() ? button.avatarItem.buySingleID : button.avatarItem.buyBundleID);
			break;
		}
	}
	
	// Sets page dot scale
	private void SetPageDots()
	{
		// Example: with 3 pages on index 1 the dot scales are 10, 20, 10. Dots past m_totalPages
		// keep the scale InitPageDots gave them but are transparent.
		for(int i = 0; i < m_totalPages; i++)
        {
			if (i == m_currentPageIndex) 
			{
				m_pageDots[i].transform.localScale = m_pageDotSelectedScale;
            }
			else
			{
				m_pageDots[i].transform.localScale = m_pageDotSelectedScale * 0.5f;
			}
        }
	}
    
	private void Update()
	{
	}

	public override void Deactivate(PanelDeactivation reason)
	{
		// The lists are refilled only by InitAvatarData, which runs in Initialize.
		m_unlockedAvatars.Clear();
		m_lockedAvatars.Clear();
		m_purchaseAvatars.Clear();
	}

    public override void Uninitialize()
    {
        // Once we leave the avatar select scene, we should no longer need the tutorial
        if(m_tutorialOverlay != null)
        {
            Detach(ref m_tutorialOverlay, "TitleScene/CenterAvatarSelectTutorialPanel", UIAnchor.Side.Center);
        }

        // The back button panel is always detached here, after the tutorial overlay if that was
        // still attached.
        Detach(ref m_backBtnPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }
    
	/// <summary>
	/// Landscape moves the book container to x 265.52, and any other orientation puts it at x 0; y
	/// is kept.
	/// </summary>
	public override void SetLayout(AspectRatio aspect)
	{
		AspectRatio orientation = aspect.GetOrientation();
		
		switch(orientation)
		{
		case AspectRatio.LANDSCAPE:
            //Display book near center
            m_bookContainer.Position(265.52f, m_bookContainer.transform.localPosition.y);
			break;
		default:
            //Default to left side when not landscape
            m_bookContainer.Position(0.0f, m_bookContainer.transform.localPosition.y);
			break;
		}
	}
}
