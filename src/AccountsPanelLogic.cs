/*
 * Drives the account settings screen. It reads the login, username, email and password state from
 * AccountManager into four flags, then shows, hides and labels the name, email, ID and password
 * controls from those flags. Initialize wires the four button callbacks, attaches a back-button
 * panel and calls RefreshHydraLogIn, and Activate repeats that refresh when the panel is
 * reactivated. When logged in, the three detail flags are only assigned inside the LogInWithUUID
 * callback, so the controls are redrawn when that callback runs. Each click handler checks
 * m_isHydraInitialized first and shows the network error popup when it is false.
 */
using UnityEngine;

using Pelsatia;
using BellesWar;

///*****************************///
///AccountsPanelLogic class
//Controls the panel for the account settings

public class AccountsPanelLogic : PanelLogicBase
{

	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.INFO;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.LOW;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.CONSOLE | DebugFilter.Output.BREADCRUMBS;
	
	private const string ACCOUNT_OFFLINE_TEXT = "OFFLINE";
	private const string ACCOUNT_LINK_TEXT = "LINK";
	private const string ACCOUNT_LOGIN_TEXT = "LOG IN";
	private const string ACCOUNT_LOGOUT_TEXT = "LOG OUT";
	
	GameObject m_backButtonPanel;
	
	/// <summary>
	/// Holds the login state from the last refresh; it gates all four click handlers and every
	/// control except the ID label.
	/// </summary>
	private bool m_isHydraInitialized;
	
	/// <summary>
	/// These three flags are set from AccountManager inside the login callback and forced to false
	/// when not logged in; the email and password controls stay hidden until m_isUsernameSet is
	/// true.
	/// </summary>
	private bool m_isUsernameSet;
	private bool m_isEmailSet;
	private bool m_isPasswordSet;
	
	[SerializeField]
	UILabel m_emailTitle;
	
	[SerializeField]
	UIButton m_nameInputButton;
	
	[SerializeField]
	UIButton m_emailInputButton;
	
	[SerializeField]
	UIButton m_setPwButton;
	
	[SerializeField]
	UIButton m_switchAcctButton;
	
	[SerializeField]
	UILabel m_nameInputLabel;
	
	[SerializeField]
	UILabel m_emailInputLabel;
	
	[SerializeField]
	UILabel m_hydraIdLabel;
	
	[SerializeField]
	UILabel m_setPwLabel;
	
	public override void Initialize()
	{
		LoadAssetBundleTextures();
		// The panel is attached only if this field does not already hold it; Uninitialize detaches
		// it with the same path and anchor.
		if (null == m_backButtonPanel)
		{
			m_backButtonPanel = Attach("TitleScene/BackButtonPanel",UIAnchor.Side.BottomLeft);
		}
		
		// Called to notify analytics that we've moved to this page.
		AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("ACCOUNTS");
		
		//Callbacks
		UIEventListener.Get(m_nameInputButton.gameObject).onClick = NameInputClicked;
		UIEventListener.Get(m_emailInputButton.gameObject).onClick = EmailInputClicked;
		UIEventListener.Get(m_setPwButton.gameObject).onClick = ChangeSetPassword;
		UIEventListener.Get(m_switchAcctButton.gameObject).onClick = SwitchAccount;
		
		// m_isUsernameSet is assigned inside the LogInWithUUID callback started here, so the check
		// below sees the new value only if that callback has run before RefreshHydraLogIn returns.
		RefreshHydraLogIn();
		
		// A logged-in user with no username goes straight to the username edit panel, the same
		// path as tapping the name button.
		if(m_isHydraInitialized && !m_isUsernameSet)
		{
			NameInputClicked(m_nameInputButton.gameObject);
		}
	}
	
	public override void Activate(PanelActivation reason)
	{
		// Only REACTIVATE refreshes the state; any other activation reason leaves the flags and
		// labels as they are.
		if(PanelActivation.REACTIVATE == reason)
		{
			// Could be returning from a linked account
			RefreshHydraLogIn();
		}
	}
	
	/// <summary>
	/// When logged in, this asks AccountManager to ensure a UUID login and fills the three flags in
	/// its callback before redrawing. When logged out, it logs an analytics event, clears all three
	/// flags and redraws at once.
	/// </summary>
	private void RefreshHydraLogIn()
	{
		m_isHydraInitialized = AccountManager.instance.CheckIfHydraLoggedIn();
		
		if(m_isHydraInitialized)
		{
			AccountManager.instance.LogInWithUUID(UUIDContext.ENSURE_LOGGED_IN, delegate(CoroutineInterface iface) {
				m_isUsernameSet = AccountManager.instance.CheckHydraUniqueNameSet();
				m_isEmailSet = AccountManager.instance.CheckHydraEmailSet();
				m_isPasswordSet = AccountManager.instance.CheckHydraPasswordSet();
				
				RefreshHydraInfo();
			});
		}
		else
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultHydraUninitialized();
			m_isUsernameSet = false;
			m_isEmailSet = false;
			m_isPasswordSet = false;
			
			RefreshHydraInfo();
		}
	}
	
	private void RefreshHydraInfo()
	{
		RefreshHydraUniqueName();
		RefreshHydraEmail();
		RefreshHydraId();
		
		// Show/hide password button and set the label accordingly
		RefreshHydraPasswordButton();
	}
	
	private void RefreshHydraUniqueName()
	{
		// unique name button/label
		NGUITools.SetActive(m_nameInputButton.gameObject, m_isHydraInitialized);
		NGUITools.SetActive(m_nameInputLabel.gameObject, m_isHydraInitialized);
		
		// When not logged in, the label text is left untouched because the label was just hidden.
		if(m_isHydraInitialized)
		{
			if(m_isUsernameSet)
			{
				m_nameInputLabel.text = AccountManager.instance.GetHydraUniqueName(true);
			}
			else
			{
				m_nameInputLabel.text = "Set Username";
			}
		}
	}
	
	private void RefreshHydraEmail()
	{
		// Email is offered only once a username exists: a logged-in user with no username has the
		// email controls hidden, though the label text below is still updated.
		bool status = m_isHydraInitialized && m_isUsernameSet;
		
		// email title/button/label
		NGUITools.SetActive(m_emailTitle.gameObject, status);
		NGUITools.SetActive(m_emailInputButton.gameObject, status);
		NGUITools.SetActive(m_emailInputLabel.gameObject, status);
		
		if(m_isHydraInitialized)
		{
			if(m_isEmailSet)
			{
				m_emailInputLabel.text = AccountManager.instance.GetHydraEmail();
			}
			else
			{
				m_emailInputLabel.text = "Set Email";
			}
		}
	}
	
	private void RefreshHydraId()
	{
		// Unlike the other rows, this one ignores the flags and shows whenever authenticationId is
		// non-empty, reading "ID: " followed by that id.
		string authId = AccountManager.instance.authenticationId;
		bool status = !string.IsNullOrEmpty(authId);
		
		// Show/hide id label
		NGUITools.SetActive(m_hydraIdLabel.gameObject, status);
		if(status)
		{
			m_hydraIdLabel.text = "ID: "+authId;
		}
	}
	
	private void RefreshHydraPasswordButton()
	{
		// This uses the same gating as email; the label reads CHANGE PASSWORD when a password
		// exists and SET PASSWORD otherwise.
		bool status = m_isHydraInitialized && m_isUsernameSet;
		
		// password button/label
		NGUITools.SetActive(m_setPwButton.gameObject, status);
		
		if(m_isHydraInitialized)
		{
			if(m_isPasswordSet)
			{
				m_setPwLabel.text = "CHANGE PASSWORD";
			}
			else
			{
				m_setPwLabel.text = "SET PASSWORD";
			}
		}
	}
	
	/// <summary>
	/// The handler has four outcomes in order. Not logged in shows the error popup; no username
	/// opens the name edit panel; in a debug build with a username, a popup's OK opens the edit
	/// panel anyway; otherwise a popup shows the current name and says it cannot be changed.
	/// </summary>
	private void NameInputClicked(GameObject sender)
	{
		if(!m_isHydraInitialized)
		{
			ShowHydraUnitializedPopup();
		}
		else if(!m_isUsernameSet)
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickUsernameSet();
			AppMonoManagerBase<PanelManager>.instance.Push(UniqueNameEditLogic.prefabPath,UIAnchor.Side.Center,true);
		}
		else if(Debug.isDebugBuild)
		{
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Debug Mode Enabled","Editing the username is currently allowed.",
				PopupButtonType.OK,delegate(PopupActionButton obj){
					AppMonoManagerBase<PanelManager>.instance.Push(UniqueNameEditLogic.prefabPath,UIAnchor.Side.Center,true);
			});
		}
		else
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickUsernameNoChangeWarning();
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(AccountManager.instance.GetHydraUniqueName(true),"Your unique username has been set. It cannot be changed.",PopupButtonType.OK,null);
		}
	}
	
	/// <summary>
	/// Setting and changing an email open the same panel; the flag only picks which analytics event
	/// fires.
	/// </summary>
	private void EmailInputClicked(GameObject sender)
	{
		if(!m_isHydraInitialized)
		{
			ShowHydraUnitializedPopup();
		}
		else
		{
			if(m_isEmailSet)
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickEmailChange();
			}
			else
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickEmailSet();
			}
			
			AppMonoManagerBase<PanelManager>.instance.Push(EmailInputPanelLogic.prefabPath,UIAnchor.Side.Center,true);
		}
	}
	
	/// <summary>
	/// As with email, both cases push the same password panel and differ only in the analytics
	/// event.
	/// </summary>
	private void ChangeSetPassword(GameObject sender)
	{
		if(!m_isHydraInitialized)
		{
			ShowHydraUnitializedPopup();
		}
		else
		{
			if(m_isPasswordSet)
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickPasswordChange();
			}
			else
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickPasswordSet();
			}
		
			AppMonoManagerBase<PanelManager>.instance.Push(AccountPasswordPanelLogic.prefabPath,UIAnchor.Side.Center,true);
		}
	}
	
	/// <summary>
	/// Switching is blocked only when a username exists without a password; a user with neither, or
	/// with both, reaches the switch panel.
	/// </summary>
	private void SwitchAccount(GameObject sender)
	{
		if(!m_isHydraInitialized)
		{
			ShowHydraUnitializedPopup();
		}
		else if(m_isUsernameSet && !m_isPasswordSet)
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickSwitchAccountPasswordWarning();
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Password Must Be Set","A password must be set for the current account before switching to another account. Setting an email is also recommended.",PopupButtonType.OK,null);
		}
		else
		{
			AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickSwitchAccount();
			AppMonoManagerBase<PanelManager>.instance.Push(SwitchAccountPanelLogic.prefabPath,UIAnchor.Side.Center,true);
		}
	}
	
	private void ShowHydraUnitializedPopup()
	{
		AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Network Error","Check your connection and try again.",PopupButtonType.OK,null);
	}
	
	public override void Uninitialize()
	{
		// This null check pairs with the one in Initialize, so a panel that was never attached is
		// not detached.
		if(null != m_backButtonPanel)
		{
			Detach(ref m_backButtonPanel,"TitleScene/BackButtonPanel",UIAnchor.Side.BottomLeft);
		}
	}
}
