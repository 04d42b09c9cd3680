using System;

using UnityEngine;

using Pelsatia;

public class AnalyticsManager : AppManagerBase<AnalyticsManager>
{
	/// <summary>
	/// Defines the first run setting to assign to the event.
	/// </summary>
	private enum FirstRunEvent
	{
		/// <summary>
		/// Reports the event during normal gameplay.
		/// </summary>
		NONE,

		/// <summary>
		/// Reports the event during normal gameplay, as well as during the first run gameplay.
		/// </summary>
		EXTRA
	}

	/// <summary>
	/// All debugging levels below this level cannot log messages.
	/// </summary>
	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;

	/// <summary>
	/// All debugging messages below this level cannot be reported.
	/// </summary>
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;

	/// <summary>
	/// All debugging messages below this output type are ignored.
	/// </summary>
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

	/// <summary>
	/// The platform string of the current platform.
	/// </summary>
	private string m_platform = string.Empty;
	
	/// <summary>
	/// The version string of the current platform.
	/// </summary>
	private string m_version = string.Empty;

	/// <summary>
	/// The revision string of the current platform.
	/// </summary>
	private string m_revision = string.Empty;

	/// <summary>
	/// Constructor.
	/// </summary>
	public AnalyticsManager() : base(DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT, "|")
	{
	}

	/// <summary>
	/// Call to initialize the manager.
	/// </summary>
	public void Initialize()
	{
		m_platform = AppManager.currentPlatform.ToString();
		m_version = AppManager.version;
		m_revision = AppManager.instance.revision.ToString();
		
		NewEvent("Funnel:Launch:" + m_platform, FirstRunEvent.EXTRA);
		NewEvent(string.Format("Platform:{0}:{1}", m_platform, m_version), FirstRunEvent.EXTRA);
		NewEvent(string.Format("Version:{0}:{1}", m_version, m_revision), FirstRunEvent.EXTRA);
	}

	/// <summary>
	/// Submits an untimed event with the associated first run setting.
	/// </summary>
	/// <param name="eventName">The name of the event.</param>
	/// <param name="firstRunEvent">The "first run" event reporting status. Can be NONE or EXTRA.</param>
	/// <remarks>Events can take the format: Category:Type:DataType or Category:Type</remarks>
	private void NewEvent(string eventName, FirstRunEvent firstRunEvent)
	{
		//all event do not require timing information
		NewEvent(eventName, null, firstRunEvent);
	}

	/// <summary>
	/// Submits an untimed event with the associated first run setting.
	/// </summary>
	/// <param name="eventName">The name of the event.</param>
	/// <param name="eventValue">The value to assign to the event.</param>
	/// <param name="firstRunEvent">The "first run" event reporting status. Can be NONE or EXTRA.</param>
	/// <remarks>Events can take the format: Category:Type:DataType or Category:Type</remarks>
	private void NewEvent(string eventName, float? eventValue, FirstRunEvent firstRunEvent)
	{
		bool reportNormal = false;
		bool reportFirstRun = false;
		bool isFirstRun = ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN);
		
		switch (firstRunEvent)
		{
			case FirstRunEvent.NONE:
				//all events are normally reported
				reportNormal = true;
				break;

			case FirstRunEvent.EXTRA:
				//all event are normally reported
				reportNormal = true;
				//event are only report in the first run if isFirstRun is TRUE
				if (isFirstRun)
					reportFirstRun = true;
				break;

			default:
				m_debug.LogError("Unsupported FirstRunEvent.");
				break;
		}

		if (reportNormal)
		{
			if (eventValue == null)
				GA.API.Design.NewEvent(eventName);
			else
				GA.API.Design.NewEvent(eventName, (float)eventValue);
		}

		if (reportFirstRun)
		{
			if (eventValue == null)
				GA.API.Design.NewEvent("FirstRun:" + eventName);
			else
				GA.API.Design.NewEvent("FirstRun:" + eventName, (float)eventValue);
		}
	}

	#region GENERAL
	
	/// <summary>
	/// Call to report a button press.
	/// </summary>
	/// <param name="button">The name of the button pressed.</param>
	/// <param name="lastTouchPosition">The screen location of the button.</param>
	public void ReportButton(string button, Vector2 lastTouchPosition)
	{
		GA.API.Design.NewEvent("Click:" + button + ":" + PanelManager.instance.senderPanelName, lastTouchPosition);
	}

	/// <summary>
	/// Call to report a panel open or close action.
	/// </summary>
	/// <param name="name">The name of the panel that was opened or closed.</param>
	/// <param name="open">TRUE to report an open event; FALSE to report a close event.</param>
	public void ReportPanelChange(string name, bool open)
	{
		GA.API.Design.NewEvent("Navigate:" + name + ":" + (open ? "Open" : "Close"));
	}

	/// <summary>
	/// Call to report an item use.
	/// </summary>
	/// <param name="item">The name of the item used.</param>
	public void ReportItemUse(string item)
	{
		GA.API.Design.NewEvent("Use:" + item);
	}

	/// <summary>
	/// Call to report an item selection.
	/// </summary>
	/// <param name="item">The name of the item selected.</param>
	public void ReportItemSelect(string item)
	{
		GA.API.Design.NewEvent("Select:" + item);
	}

	/// <summary>
	/// Call to register a checkpoint.
	/// </summary>
	/// <param name="checkPointName">The checkpoint name to register.</param>
	public void RegisterCheckpoint(string checkPointName)
	{
	}

	#endregion

	#region FLOW ACCOUNTS

	/// <summary>
	/// Report a button action on the PanelAccounts.
	/// </summary>
	/// <param name="eventName">The event to report in the debugger.</param>
	private void AppFlowAccountsClick(string eventName)
	{
		NewEvent("Accounts:Click:" + eventName, FirstRunEvent.EXTRA);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:Set
	/// </summary>
	public void AppFlowAccountsClickUsernameSet()
	{
		AppFlowAccountsClick("Username:Set");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:Set:Submit
	/// </summary>
	public void AppFlowAccountsClickUsernameSetSubmit()
	{
		AppFlowAccountsClick("Username:Set:Submit");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:NoChangeWarning
	/// </summary>
	public void AppFlowAccountsClickUsernameNoChangeWarning()
	{
		AppFlowAccountsClick("Username:NoChangeWarning");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:Exists:NoLogIn
	/// </summary>
	public void AppFlowAccountsClickUsernameExistsNoLogIn()
	{
		AppFlowAccountsClick("Username:Exists:NoLogIn");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:Exists:LogIn
	/// </summary>
	public void AppFlowAccountsClickUsernameExistsLogIn()
	{
		AppFlowAccountsClick("Username:Exists:LogIn");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:Exists:LogIn:Back
	/// </summary>
	public void AppFlowAccountsClickUsernameExistsLogInBack()
	{
		AppFlowAccountsClick("Username:Exists:LogIn:Back");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Username:Exists:LogIn:Confirm
	/// </summary>
	public void AppFlowAccountsClickUsernameExistsLogInConfirm()
	{
		AppFlowAccountsClick("Username:Exists:LogIn:Confirm");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Email:Set
	/// </summary>
	public void AppFlowAccountsClickEmailSet()
	{
		AppFlowAccountsClick("Email:Set");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Email:Set:Submit
	/// </summary>
	public void AppFlowAccountsClickEmailSetSubmit()
	{
		AppFlowAccountsClick("Email:Set:Submit");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Email:Change
	/// </summary>
	public void AppFlowAccountsClickEmailChange()
	{
		AppFlowAccountsClick("Email:Change");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Email:Change:Submit
	/// </summary>
	public void AppFlowAccountsClickEmailChangeSubmit()
	{
		AppFlowAccountsClick("Email:Change:Submit");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Password:Set
	/// </summary>
	public void AppFlowAccountsClickPasswordSet()
	{
		AppFlowAccountsClick("Password:Set");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Password:Set:Submit
	/// </summary>
	public void AppFlowAccountsClickPasswordSetSubmit()
	{
		AppFlowAccountsClick("Password:Set:Submit");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Password:Change
	/// </summary>
	public void AppFlowAccountsClickPasswordChange()
	{
		AppFlowAccountsClick("Password:Change");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:Password:Change:Submit
	/// </summary>
	public void AppFlowAccountsClickPasswordChangeSubmit()
	{
		AppFlowAccountsClick("Password:Change:Submit");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:SwitchAccount
	/// </summary>
	public void AppFlowAccountsClickSwitchAccount()
	{
		AppFlowAccountsClick("SwitchAccount");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:SwitchAccount:PasswordWarning
	/// </summary>
	public void AppFlowAccountsClickSwitchAccountPasswordWarning()
	{
		AppFlowAccountsClick("SwitchAccount:PasswordWarning");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:SwitchAccount:Submit
	/// </summary>
	public void AppFlowAccountsClickSwitchAccountSubmit()
	{
		AppFlowAccountsClick("SwitchAccount:Submit");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:ForgotPassword
	/// </summary>
	public void AppFlowAccountsClickForgotPassword()
	{
		AppFlowAccountsClick("ForgotPassword");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:ForgotPassword:RequestCode
	/// </summary>
	public void AppFlowAccountsClickForgotPasswordRequestCode()
	{
		AppFlowAccountsClick("ForgotPassword:RequestCode");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Click:ForgotPassword:SubmitCode
	/// </summary>
	public void AppFlowAccountsClickForgotPasswordSubmitCode()
	{
		AppFlowAccountsClick("ForgotPassword:SubmitCode");
	}
	/// <summary>
	/// Report an async transaction against the server and respond to the result.
	/// </summary>
	/// <param name="eventName">The event to report in the debugger.</param>
	private void AppFlowAccountsResult(string eventName)
	{
		NewEvent("Accounts:Result:" + eventName, FirstRunEvent.EXTRA);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Hydra:Uninitialized
	/// </summary>
	public void AppFlowAccountsResultHydraUninitialized()
	{
		AppFlowAccountsResult("Hydra:Uninitialized");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Username:Set:Exists
	/// </summary>
	public void AppFlowAccountsResultUsernameSetExists()
	{
		AppFlowAccountsResult("Username:Set:Exists");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Username:Set:Failure
	/// </summary>
	public void AppFlowAccountsResultUsernameSetFailure()
	{
		AppFlowAccountsResult("Username:Set:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Username:Set:Success
	/// </summary>
	public void AppFlowAccountsResultUsernameSetSuccess()
	{
		AppFlowAccountsResult("Username:Set:Success");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Email:Set:Failure
	/// </summary>
	public void AppFlowAccountsResultEmailSetFailure()
	{
		AppFlowAccountsResult("Email:Set:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Email:Set:Success
	/// </summary>
	public void AppFlowAccountsResultEmailSetSuccess()
	{
		AppFlowAccountsResult("Email:Set:Success");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Email:Change:Failure
	/// </summary>
	public void AppFlowAccountsResultEmailChangeFailure()
	{
		AppFlowAccountsResult("Email:Change:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Email:Change:Success
	/// </summary>
	public void AppFlowAccountsResultEmailChangeSuccess()
	{
		AppFlowAccountsResult("Email:Change:Success");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Password:Set:Failure
	/// </summary>
	public void AppFlowAccountsResultPasswordSetFailure()
	{
		AppFlowAccountsResult("Password:Set:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Password:Set:Success
	/// </summary>
	public void AppFlowAccountsResultPasswordSetSuccess()
	{
		AppFlowAccountsResult("Password:Set:Success");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Password:Change:Failure
	/// </summary>
	public void AppFlowAccountsResultPasswordChangeFailure()
	{
		AppFlowAccountsResult("Password:Change:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:Password:Change:Success
	/// </summary>
	public void AppFlowAccountsResultPasswordChangeSuccess()
	{
		AppFlowAccountsResult("Password:Change:Success");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:SwitchAccount:Failure
	/// </summary>
	public void AppFlowAccountsResultSwitchAccountFailure()
	{
		AppFlowAccountsResult("SwitchAccount:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:SwitchAccount:Success
	/// </summary>
	public void AppFlowAccountsResultSwitchAccountSuccess()
	{
		AppFlowAccountsResult("SwitchAccount:Success");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:ForgotPassword:RequestCode:Failure
	/// </summary>
	public void AppFlowAccountsResultForgotPasswordRequestCodeFailure()
	{
		AppFlowAccountsResult("ForgotPassword:RequestCode:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:ForgotPassword:RequestCode:Success
	/// </summary>
	public void AppFlowAccountsResultForgotPasswordRequestCodeSuccess()
	{
		AppFlowAccountsResult("ForgotPassword:RequestCode:Success");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:ForgotPassword:SubmitCode:Failure
	/// </summary>
	public void AppFlowAccountsResultForgotPasswordSubmitCodeFailure()
	{
		AppFlowAccountsResult("ForgotPassword:SubmitCode:Failure");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Accounts:Result:ForgotPassword:SubmitCode:Success
	/// </summary>
	public void AppFlowAccountsResultForgotPasswordSubmitCodeSuccess()
	{
		AppFlowAccountsResult("ForgotPassword:SubmitCode:Success");
	}
	#endregion

	#region FLOW MAINMENU

	/// <summary>
	/// Report a button press on the MainMenu to the Game Analytics API.
	/// </summary>
	/// <param name="eventName">The event name to submit.</param>
	private void AppFlowMainMenuClick(string eventName)
	{
		NewEvent("MainMenu:Click:" + eventName, FirstRunEvent.EXTRA);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Play
	/// </summary>
	public void AppFlowMainMenuClickPlay()
	{
		AppFlowMainMenuClick("Play");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Versus
	/// </summary>
	public void AppFlowMainMenuClickVersus()
	{
		AppFlowMainMenuClick("Versus");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Achievements
	/// </summary>
	public void AppFlowMainMenuClickAchievements()
	{
		AppFlowMainMenuClick("Achievements");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Leaderboards
	/// </summary>
	public void AppFlowMainMenuClickLeaderboard()
	{
		AppFlowMainMenuClick("Leaderboards");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Store
	/// </summary>
	public void AppFlowMainMenuClickStore()
	{
		AppFlowMainMenuClick("Store");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Sweepstakes
	/// </summary>
	public void AppFlowMainMenuClickSweepstakes()
	{
		AppFlowMainMenuClick("Sweepstakes");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Options:Accounts
	/// </summary>
	public void AppFlowMainMenuClickAccounts()
	{
		AppFlowMainMenuClick("Options:Accounts");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Options:Open
	/// </summary>
	public void AppFlowMainMenuClickSettings()
	{
		AppFlowMainMenuClick("Options:Open");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Options:Tutorial
	/// </summary>
	public void AppFlowMainMenuClickTutorial()
	{
		AppFlowMainMenuClick("Options:Tutorial");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Click:Options:Pelsatia
	/// </summary>
	public void AppFlowMainMenuClickPelsatia()
	{
		AppFlowMainMenuClick("Options:Pelsatia");
	}

	#endregion

	#region FLOW SETTINGS

	/// <summary>
	/// Event tracking for the flow chart segment: Settings:Click:Music:On and Settings:Click:Music:Off
	/// </summary>
	public void AppFlowSettingsMusic(bool value)
	{
		string music = value ? "On" : "Off";
		NewEvent("Settings:Click:Music:" + music, FirstRunEvent.EXTRA);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Settings:Click:Audio:On and Settings:Click:Audio:Off
	/// </summary>
	public void AppFlowSettingsAudio(bool value)
	{
		string audio = value ? "On" : "Off";
		NewEvent("Settings:Click:Audio:" + audio, FirstRunEvent.EXTRA);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Settings:Click:Credits
	/// </summary>
	public void AppFlowSettingsCredits()
	{
		NewEvent("Settings:Click:Credits", FirstRunEvent.EXTRA);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Settings:Click:Back
	/// </summary>
	public void AppFlowSettingsExit()
	{
		NewEvent("Settings:Click:Back", FirstRunEvent.EXTRA);
	}

	#endregion

	#region FLOW TUTORIAL
	
	/// <summary>
	/// Event tracking for the flow chart segment: Tutorial:Navigate:Enter:pageNo
	/// </summary>
	public void AppFlowTutorialEnter(string page)
	{
		page = page.Replace(":", "-");
		NewEvent("Tutorial:Navigate:Enter:" + page, FirstRunEvent.EXTRA);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Tutorial:Navigate:Next:pageNo
	/// </summary>
	public void AppFlowTutorialNext(string page)
	{
		page = page.Replace(":", "-");
		NewEvent("Tutorial:Navigate:Next:" + page, FirstRunEvent.EXTRA);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Tutorial:Navigate:Previous:pageNo
	/// </summary>
	public void AppFlowTutorialPrevious(string page)
	{
		page = page.Replace(":", "-");
		NewEvent("Tutorial:Navigate:Previous:" + page, FirstRunEvent.EXTRA);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Tutorial:Navigate:Exit:pageNo
	/// </summary>
	public void AppFlowTutorialExit(string page)
	{
		page = page.Replace(":", "-");
		NewEvent("Tutorial:Navigate:Exit:" + page, FirstRunEvent.EXTRA);
	}

	#endregion

	#region FLOW GAMEPLAY

	/// <summary>
	/// Sent when the player exits the LoadingSplash and the app platform has completed loading the scene.
	/// We can use this as the entry for profiling player performance states.
	/// </summary>
	public void AppFlowGameLoadComplete(float time)
	{
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
		{
			GA.API.Design.NewEvent("FirstRun:Funnel:LoadComplete");
			GA.API.Design.NewEvent("Statistics:FirstLoadingTime", time); //report loading time in seconds; aggregate, max, min, mean
		}
		else
		{
			GA.API.Design.NewEvent("Funnel:LoadComplete");
			GA.API.Design.NewEvent("Statistics:LoadingTime", time); //report loading time in seconds; aggregate, max, min, mean
		}
	}

	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Appear
	/// </summary>
	public void AppFlowMainMenuOpen()
	{
		GA.API.Design.NewEvent("Funnel:MainMenuLoaded");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:MainMenuLoaded");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Setup
	/// </summary>
	public void AppFlowGameSetup()
	{
		GA.API.Design.NewEvent("Funnel:SinglePlayerScreen");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:SinglePlayerScreen");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Proceed
	/// </summary>
	public void AppFlowGameStart()
	{
		GA.API.Design.NewEvent("Funnel:GameStart");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:GameStart");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: MainMenu:Window
	/// </summary>
	public void AppFlowGameReady()
	{
		GA.API.Design.NewEvent("Funnel:ReadySetGo");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:ReadySetGo");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:Weapon:Gun
	/// </summary>
	public void AppFlowUsedGun(bool firstInGame)
	{
		if (firstInGame) GA.API.Design.NewEvent("Funnel:Weapon:Gun");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN) && firstInGame)
			GA.API.Design.NewEvent("FirstRun:Funnel:Weapon:Gun");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:Weapon:Knife
	/// </summary>
	public void AppFlowUsedKnife(bool firstInGame)
	{
		if (firstInGame) GA.API.Design.NewEvent("Funnel:Weapon:Knife");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN) && firstInGame)
			GA.API.Design.NewEvent("FirstRun:Funnel:Weapon:Knife");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:Weapon
	/// </summary>
	public void AppFlowUsedWeapon()
	{
		GA.API.Design.NewEvent("Funnel:Weapon");
	}

	/// <summary>
	/// Event report when Dead man's hand is request by a player.
	/// </summary>
	public void AppFlowDeadMansHandPlayed()
	{
		GA.API.Design.NewEvent("Gameplay:DeadMansHand");
	}

	/// <summary>
	/// Event report when the player has selected their deck.
	/// </summary>
	public void AppFlowDeckEquipped(string deckName)
	{
		GA.API.Design.NewEvent("Gameplay:DeckEquiped:" + deckName);
	}
	
	/// <summary>
	/// Event report when the player has selected their avatar.
	/// </summary>
	public void AppFlowAvatarSelected(string avatarID)
	{
		GA.API.Design.NewEvent("Gameplay:SelectedAvatar:" + avatarID);
	}
	
	/// <summary>
	/// Event report when the player has selected their betting value.
	/// </summary>
	public void AppFlowBettingValueSelected(int bettingValue)
	{
		GA.API.Design.NewEvent("Gameplay:BettingAmount:" + bettingValue);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:Weapon:All
	/// </summary>
	public void AppFlowUsedAll()
	{
		GA.API.Design.NewEvent("Funnel:Weapon:All");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
		{
			GA.API.Design.NewEvent("FirstRun:Funnel:Weapon:All");
		}
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:Weapon:None
	/// </summary>
	public void AppFlowUsedNone()
	{
		GA.API.Design.NewEvent("Funnel:Weapon:None");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
		{
			GA.API.Design.NewEvent("FirstRun:Funnel:Weapon:None");
		}
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:GameComplete:Win
	/// </summary>
	private void AppFlowGameResultWin()
	{
		GA.API.Design.NewEvent("Funnel:GameComplete:Win");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:GameComplete:Win");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:GameComplete:Loss
	/// </summary>
	private void AppFlowGameResultLoss()
	{
		GA.API.Design.NewEvent("Funnel:GameComplete:Loss");

		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:GameComplete:Loss");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Gameplay:GameComplete:Tie
	/// </summary>
	private void AppFlowGameResultTie()
	{
		GA.API.Design.NewEvent("Funnel:GameComplete:Tie");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:GameComplete:Tie");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Funnel:Quit
	/// </summary>
	public void AppFlowQuit()
	{
		NewEvent("Funnel:Quit", FirstRunEvent.EXTRA); // we use NewEvent instead of a direct call here to make sure that Funnel:Quit always get called when the player exits the game.
	}

	#endregion

	#region GAMEPLAY EVENTS

	/// <summary>
	/// Submits a single gameplay event "HandsPlayed:###" for profiling with a variable split into seperate buckets according to size,
	/// and is defined by the hand count.
	/// </summary>
	/// <param name="count">The hand count.</param>
	public void GameplayHandsPlayed(int count)
	{
		string countStr = count.ToString("D3");		//format as 3 digit #
		GA.API.Design.NewEvent("Gameplay:HandsPlayedTotal:" + countStr);
	}

	/// <summary>
	/// Submits a single gameplay event "Wars:###" for profiling with a variable split into seperate buckets according to size,
	/// and is defined by the war count.
	/// </summary>
	/// <param name="count">The war count.</param>
	public void GameplayWars(int count)
	{
		string countStr = count.ToString("D3");		//format as 3 digit #
		GA.API.Design.NewEvent("Gameplay:Wars:" + countStr);
	}
	
	/// <summary>
	/// Submits a value and event "Points:####" for profiling with a value split into seperate buckets according to size.
	/// </summary>
	/// <param name="points">The points used.</param>
	/// <remarks>
	/// Value splitting uses the id #### for bucket naming.
	/// </remarks>
	public void GameplayPoints(int points)
	{
		int incr = points < 500 ? 50 : 100;							//low values bucket if too low will flatten the analytics
		string pointsStr = (points - (points % incr)).ToString("D4");	//format as 4 digit #
		NewEvent("Gameplay:Points:" + pointsStr, points, FirstRunEvent.NONE);
	}

	/// <summary>
	/// Submits a points event "MarshalRating:####" for profiling with an event split into seperate buckets according to static size of 25.
	/// </summary>
	/// <param name="rating">The rating used.</param>
	/// <remarks>
	/// Value splitting uses the id #### for bucket naming.
	/// </remarks>
	public void GameplayMarshalRating(int rating)
	{
		string ratingStr = (rating - (rating % 25)).ToString("D4");	//format as 4 digit #
		NewEvent("Gameplay:MarshalRating:" + ratingStr, rating, FirstRunEvent.NONE);
	}

	#endregion

	#region GAMEPLAY END GAME REPORTING

	/// <summary>
	/// Submits analytics for a game win by the player.
	/// </summary>
	/// <param name="isBotMatch">TRUE if this match was a bot game; FALSE if not.</param>
	/// <param name="plays">The number of games played this session.</param>
	/// <param name="powerup">The type of powerup was used.</param>
	/// <param name="primaryWeapon">The primary weapon that was loaded.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <param name="secondaryWeapon">The secondary weapon that was loaded.</param>
	/// <param name="secondaryUsed">The count of uses on teh secondary weapon.</param>
	public void ReportWin(bool isOnlineMatch, bool isBotMatch, int plays, WeaponPowerup powerup, PrimaryWeapon primaryWeapon, int primaryUsed, SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		ReportGameCommon(":Win", isOnlineMatch, isBotMatch, powerup, primaryWeapon, primaryUsed, secondaryWeapon, secondaryUsed);

		if (plays < 1)
		{
			AppFlowGameResultWin();

			//track weapon usage
			if ((primaryUsed != 0) && (secondaryUsed != 0))
				AppFlowUsedAll();

			if ((primaryUsed == 0) && (secondaryUsed == 0))
				AppFlowUsedNone();
		}
	}

	/// <summary>
	/// Submits analytics for a game loss by the player.
	/// </summary>
	/// <param name="isBotMatch">TRUE if this match was a bot game; FALSE if not.</param>
	/// <param name="plays">The number of games played this session.</param>
	/// <param name="powerup">The type of powerup was used.</param>
	/// <param name="primaryWeapon">The primary weapon that was loaded.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <param name="secondaryWeapon">The secondary weapon that was loaded.</param>
	/// <param name="secondaryUsed">The count of uses on teh secondary weapon.</param>
	public void ReportLoss(bool isOnlineMatch, bool isBotMatch, int plays, WeaponPowerup powerup, PrimaryWeapon primaryWeapon, int primaryUsed, SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		ReportGameCommon(":Loss", isOnlineMatch, isBotMatch, powerup, primaryWeapon, primaryUsed, secondaryWeapon, secondaryUsed);

		if (plays < 1)
		{
			AppFlowGameResultLoss();

			//track weapon usage
			if ((primaryUsed != 0) && (secondaryUsed != 0))
				AppFlowUsedAll();

			if ((primaryUsed == 0) && (secondaryUsed == 0))
				AppFlowUsedNone();
		}
	}

	/// <summary>
	/// Submits analytics for a game tie.
	/// </summary>
	/// <param name="isBotMatch">TRUE if this match was a bot game; FALSE if not.</param>
	/// <param name="plays">The number of games played this session.</param>
	/// <param name="powerup">The type of powerup was used.</param>
	/// <param name="primaryWeapon">The primary weapon that was loaded.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <param name="secondaryWeapon">The secondary weapon that was loaded.</param>
	/// <param name="secondaryUsed">The count of uses on teh secondary weapon.</param>
	public void ReportTie(bool isOnlineMatch, bool isBotMatch, int plays, WeaponPowerup powerup, PrimaryWeapon primaryWeapon, int primaryUsed, SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		ReportGameCommon(":Tie", isOnlineMatch, isBotMatch, powerup, primaryWeapon, primaryUsed, secondaryWeapon, secondaryUsed);

		if (plays < 1)
		{
			AppFlowGameResultTie();

			//track weapon usage
			if ((primaryUsed != 0) && (secondaryUsed != 0))
				AppFlowUsedAll();

			if ((primaryUsed == 0) && (secondaryUsed == 0))
				AppFlowUsedNone();
		}
	}

	/// <summary>
	/// Submits analytics for a game quit by the player.
	/// </summary>
	/// <param name="isBotMatch">TRUE if this match was a bot game; FALSE if not.</param>
	/// <param name="plays">The number of games played this session.</param>
	/// <param name="powerup">The type of powerup was used.</param>
	/// <param name="primaryWeapon">The primary weapon that was loaded.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <param name="secondaryWeapon">The secondary weapon that was loaded.</param>
	/// <param name="secondaryUsed">The count of uses on teh secondary weapon.</param>
	public void ReportQuit(bool isOnlineMatch, bool isBotMatch, int plays, WeaponPowerup powerup, PrimaryWeapon primaryWeapon, int primaryUsed, SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		ReportGameCommon(":Quit", isOnlineMatch, isBotMatch, powerup, primaryWeapon, primaryUsed, secondaryWeapon, secondaryUsed);

		if (plays < 1)
		{
			NewEvent("Funnel:GameComplete:Quit", FirstRunEvent.EXTRA);

			//track weapon usage
			if ((primaryUsed != 0) && (secondaryUsed != 0))
				AppFlowUsedAll();

			if ((primaryUsed == 0) && (secondaryUsed == 0))
				AppFlowUsedNone();
		}
	}

	/// <summary>
	/// Submits analytics common to the game result reporting.
	/// </summary>
	/// <param name="gameResult">The game result: Win, Loss, Tie or Quit.</param>
	/// <param name="isBotMatch">TRUE if this match was a bot game; FALSE if not.</param>
	/// <param name="powerup">The type of powerup was used.</param>
	/// <param name="primaryWeapon">The primary weapon that was loaded.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <param name="secondaryWeapon">The secondary weapon that was loaded.</param>
	/// <param name="secondaryUsed">The count of uses on teh secondary weapon.</param>
	private void ReportGameCommon(string gameResult, bool isOnlineMatch, bool isBotMatch, WeaponPowerup powerup, PrimaryWeapon primaryWeapon, int primaryUsed, SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		//pull values
		string matchType = GetMatchType(isOnlineMatch, isBotMatch);
		string powerupUsed = GetPowerupUsed(powerup, primaryWeapon, primaryUsed, secondaryWeapon, secondaryUsed);
		string loadout = GetPrimaryWeapon(primaryWeapon, primaryUsed) + GetSecondaryWeapon(secondaryWeapon, secondaryUsed);
		string usedPrimary = GetWeaponUsedPrimary(powerup, primaryWeapon);
		string usedSecondary = GetWeaponUsedSecondary(powerup, secondaryWeapon);

		//report GamesPlayed:MatchType:Result
		NewEvent("GamesPlayed" + matchType + gameResult, FirstRunEvent.NONE);

		//report Powerup:Used:Result:MatchType
		NewEvent("Gameplay:PowerupUsed" + powerupUsed + gameResult + matchType, FirstRunEvent.NONE);

		//report Loadout:Result:MatchType
		NewEvent("Gameplay:WeaponLoadout" + loadout + gameResult + matchType, FirstRunEvent.NONE);

		//report Weapon:Loadout:Used instances
		NewEvent("Gameplay:WeaponUsed" + usedPrimary, (float)primaryUsed, FirstRunEvent.NONE);
		NewEvent("Gameplay:WeaponUsed" + usedSecondary, (float)secondaryUsed, FirstRunEvent.NONE);
	}

	/// <summary>
	/// Returns the debug matchtype string.
	/// </summary>
	/// <param name="isBotMatch">TRUE if this match was a bot game; FALSE if not.</param>
	/// <returns>The resulting debug matchtype string.</returns>
	private string GetMatchType(bool isOnlineMatch, bool isBotMatch)
	{
		if (isOnlineMatch)
		{
			if (isBotMatch)
				return ":OnlineBot";
			
			//human match
			return ":OnlineHuman";
		}
		//no match
		return ":Offline"; //two player offline games do not occur
	}

	/// <summary>
	/// Get the powerup debug value.
	/// </summary>
	/// <param name="powerup">The powerup used in the match.</param>
	/// <param name="primaryWeapon">The primary weapon used.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <param name="secondaryWeapon">The secondary weapon used.</param>
	/// <param name="secondaryUsed">The count of uses on teh secondary weapon.</param>
	/// <returns>The resulting debug powerup value string.</returns>
	private string GetPowerupUsed(WeaponPowerup powerup, PrimaryWeapon primaryWeapon, int primaryUsed, SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		switch (powerup)
		{
			case WeaponPowerup.LOCKED:	//intended
			case WeaponPowerup.NONE:
				//report as None PrimaryWeapon SecondaryWeapon
				return ":None" + GetPrimaryWeapon(primaryWeapon, primaryUsed) + GetSecondaryWeapon(secondaryWeapon, secondaryUsed);

			case WeaponPowerup.DOUBLE_ATTACK:
				//report Double Bullets on Primary
				return ":DoublePrimary" + GetPrimaryWeapon(primaryWeapon, primaryUsed) + GetSecondaryWeapon(secondaryWeapon, secondaryUsed);

			case WeaponPowerup.DOUBLE_DEFEND:
				//report Burner-Phone on Secondary
				return ":DoubleSecondary" + GetSecondaryWeapon(secondaryWeapon, secondaryUsed) + GetPrimaryWeapon(primaryWeapon, primaryUsed);
		}
		//default
		UnityEngine.Debug.LogError("Unsupported WeaponPowerup.");
		return string.Empty;
	}

	/// <summary>
	/// Get the primary weapon debug value.
	/// </summary>
	/// <param name="primaryWeapon">The primary weapon that was used.</param>
	/// <param name="primaryUsed">The count of uses on the primary weapon.</param>
	/// <returns>The resulting debug primary weapon string.</returns>
	private string GetPrimaryWeapon(PrimaryWeapon primaryWeapon, int primaryUsed)
	{
		if (primaryUsed == 0)
			return ":None";

		//else
		switch (primaryWeapon)
		{
			case PrimaryWeapon.GUN:
				return ":Gun";
			case PrimaryWeapon.LASSO:
				return ":Lasso";
			case PrimaryWeapon.TEQUILA:
				return ":Tequila";
		}
		//default
		UnityEngine.Debug.LogError("Unsupported PrimaryWeapon.");
		return string.Empty;
	}

	/// <summary>
	/// Get the secondary weapon debug value.
	/// </summary>
	/// <param name="secondaryWeapon">The secondary weapon used.</param>
	/// <param name="secondaryUsed">The count of uses on the secondary weapon.</param>
	/// <returns>The result debug secondary weapon string.</returns>
	private string GetSecondaryWeapon(SecondaryWeapon secondaryWeapon, int secondaryUsed)
	{
		if (secondaryUsed == 0)
			return ":None";

		//else
		switch (secondaryWeapon)
		{
			case SecondaryWeapon.DYNAMITE:
				return ":Dynamite";
			case SecondaryWeapon.KNIFE:
				return ":Knife";
			case SecondaryWeapon.SMOKE_BOMB:
				return ":Smokebomb";
		}
		//default
		UnityEngine.Debug.LogError("Unsupported SecondaryWeapon.");
		return string.Empty;
	}
	
	/// <summary>
	/// Get the debug value for the weapon used in the loadout in conjunction with powerup use.
	/// </summary>
	/// <param name="powerup">The powerup used in the match.</param>
	/// <param name="primaryWeapon">The primary weapon used.</param>
	/// <returns>The result debug weapon loadout in conjunction with the powerup.</returns>
	private string GetWeaponUsedPrimary(WeaponPowerup powerup, PrimaryWeapon primaryWeapon)
	{
		string primary = GetPrimaryWeapon(primaryWeapon, 1);

		switch (powerup)
		{
			case WeaponPowerup.LOCKED:	//intended
			case WeaponPowerup.NONE:
			case WeaponPowerup.DOUBLE_DEFEND:
				//offense is not boosted by a powerup
				return primary + ":None";

			case WeaponPowerup.DOUBLE_ATTACK:
				//report double bullet with selected primary weapon
				return primary + ":Powerup";
		}
		//default
		UnityEngine.Debug.LogError("Unsupported WeaponPowerup.");
		return primary;
	}

	/// <summary>
	/// Get the debug value for the weapon used in the loadout in conjunction with powerup use.
	/// </summary>
	/// <param name="powerup">The powerup used in the match.</param>
	/// <param name="secondaryWeapon">The secondary weapon used.</param>
	/// <returns>The result debug weapon loadout in conjunction with the powerup.</returns>
	private string GetWeaponUsedSecondary(WeaponPowerup powerup, SecondaryWeapon secondaryWeapon)
	{
		string secondary = GetSecondaryWeapon(secondaryWeapon, 1);

		switch (powerup)
		{
			case WeaponPowerup.LOCKED:	//intended
			case WeaponPowerup.NONE:
			case WeaponPowerup.DOUBLE_ATTACK:
				//defense is not boosted by a powerup
				return secondary + ":None";

			case WeaponPowerup.DOUBLE_DEFEND:
				//report burner-phone with selected secondary weapon
				return secondary + ":Powerup";
		}
		//default
		UnityEngine.Debug.LogError("Unsupported WeaponPowerup.");
		return secondary;
	}

	/// <summary>
	/// Submits a value and event "ConsecutiveGames:###" for profiling with a value split into seperate buckets according to size.
	/// </summary>
	/// <param name="count">The number of consecutive games completed by the player this session.</param>
	/// <remarks>
	/// Value splitting uses the id ### for bucket naming.
	/// </remarks>
	public void ConsecutiveGames(int count)
	{
		string countStr = count.ToString("D3");		//format as 3 digit #
		GA.API.Design.NewEvent("ConsecutiveGames:" + countStr);
	}

	/// <summary>
	/// Submits a value and event "ConsecutiveGames:Multiplayer:####" for profiling with a value split into seperate buckets according to size.
	/// </summary>
	/// <param name="count">The number of consecutive multiplayer games completed by the player this session.</param>
	/// <remarks>
	/// Value splitting uses the id ### for bucket naming.
	/// </remarks>
	public void ConsecutiveGamesMultiplayer(int count)
	{
		string countStr = count.ToString("D3");		//format as 3 digit #
		GA.API.Design.NewEvent("ConsecutiveGames:Multiplayer:" + countStr);
	}

	/// <summary>
	/// Reports an invite to open play by the player.
	/// </summary>
	public void MultiplayerMatchInviteFriend()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchInvite:Friend");
	}

	/// <summary>
	/// Reports an invite to open play by the player.
	/// </summary>
	public void MultiplayerMatchInviteOpponent()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchInvite:Opponent");
	}

	/// <summary>
	/// Reports an invite to open play by the player.
	/// </summary>
	public void MultiplayerMatchInvitePosseMember()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchInvite:PosseMember");
	}

	/// <summary>
	/// Reports a rematch invite sent by this player.
	/// </summary>
	public void MultiplayerRematchInvite()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchInvite:Rematch");
	}
	
	/// <summary>
	/// Reports a rematch invite received by this player.
	/// </summary>
	public void MultiplayerRematchRecieved()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchRecieve:Rematch");
	}

	/// <summary>
	/// Reports a rematch accept by this player.
	/// </summary>
	public void MultiplayerRematchAccepted()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchRespond:Rematch:Accept");
	}

	/// <summary>
	/// Reports a rematch cancel by this player.
	/// </summary>
	public void MultiplayerRematchCanceled()
	{
		GA.API.Design.NewEvent("Multiplayer:MatchRespond:Rematch:Cancel");
	}

	/// <summary>
	/// A Posse has been Created when the player accepts cached invites that were send in a batch select.
	/// </summary>
	public void MultiplayerPosseCreated()
	{
		GA.API.Design.NewEvent("Multiplayer:PosseCreated");
	}

	/// <summary>
	/// Report the auto match user prompt confirm event.
	/// </summary>
	public void MultiplayerConnectionAuto()
	{
		GA.API.Design.NewEvent("MultiplayerConnection:AutoMatch");
	}

	/// <summary>
	/// Report the invite friend connection event.
	/// </summary>
	public void MultiplayerConnectionInvite()
	{
		GA.API.Design.NewEvent("MultiplayerConnection:InviteFriend");
	}

	/// <summary>
	/// Report the auto match connection failure event.
	/// </summary>
	public void MultiplayerConnectionFailAuto()
	{
		GA.API.Design.NewEvent("MultiplayerConnection:Fail:AutoMatch");
	}
	
	/// <summary>
	/// Report connection to AI game play event.
	/// </summary>
	public void MultiplayerConnectionAI()
	{
		GA.API.Design.NewEvent("MultiplayerConnection:AI");
	}

	#endregion

	#region FLOW FRIENDS

	/// <summary>
	/// Social Flow Chart panel entries for FriendsPanel.
	/// </summary>
	private void AppFlowMultiplayerClick(string eventName)
	{
		NewEvent("Multiplayer:Click:" + eventName, FirstRunEvent.EXTRA);
	}

	/// <summary>
	/// Report an async transaction against the server and respond to the result.
	/// </summary>
	/// <param name="eventName">The event to report in the debugger.</param>
	private void AppFlowFriendsResult(string eventName)
	{
		NewEvent("Multiplayer:Friends:Result:" + eventName, FirstRunEvent.EXTRA);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Click:Friends
	/// </summary>
	public void FriendsPanelEntry()
	{
		AppFlowMultiplayerClick("Friends");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Friends:FriendRequest:Success and Multiplayer:Friends:FriendRequest:Failure
	/// </summary>
	public void FriendRequestSent(bool succeed)
	{
		GA.API.Design.NewEvent("Multiplayer:Friends:FriendRequest:" + (succeed ? "Success" : "Failure"));
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Friends:FriendResponse:Accept:Success and Multiplayer:Friends:FriendResponse:Accept:Failure
	/// </summary>
	public void FriendsAccept(bool succeed)
	{
		GA.API.Design.NewEvent("Multiplayer:Friends:FriendResponse:Accept:" + (succeed ? "Success" : "Failure"));
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Friends:FriendResponse:Decline:Success and Multiplayer:Friends:FriendResponse:Decline:Failure
	/// </summary>
	public void FriendsDecline(bool succeed)
	{
		GA.API.Design.NewEvent("Multiplayer:Friends:FriendResponse:Decline:" + (succeed ? "Success" : "Failure"));
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Friends:FriendResponse:Withdraw:Success and Multiplayer:Friends:FriendResponse:Withdraw:Failure
	/// </summary>
	public void FriendInviteWithdraw(bool succeed)
	{
		GA.API.Design.NewEvent("Multiplayer:Friends:FriendResponse:Withdraw:" + (succeed ? "Success" : "Failure"));
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Friends:FriendRemove:Success and Multiplayer:Friends:FriendRemove:Failure
	/// </summary>
	public void FriendsRemove(bool succeed)
	{
		GA.API.Design.NewEvent("Multiplayer:Friends:FriendRemove:" + (succeed ? "Success" : "Failure"));
	}

	#endregion

	#region FLOW POSSE
	
	/// <summary>
	/// Event tracking for the flow chart segment: EnterPosseOptionsPanel:Succeed and EnterPosseOptionsPanel:Fail
	/// </summary>
	public void PosseOptionsPanelEntry(bool succeed)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		GA.API.Design.NewEvent("Multiplayer:Posse:EnterPosseOptionsPanel" + result);
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Create:Succeed and Create:Fail
	/// </summary>
	public void PosseCreated(bool succeed)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		GA.API.Design.NewEvent("Multiplayer:Posse:Create" + result);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: EnterPosseListPanel:Succeed and EnterPosseListPanel:Fail
	/// </summary>
	public void PosseListPanelEntry(bool succeed)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		GA.API.Design.NewEvent("Multiplayer:Posse:EnterPosseListPanel" + result);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Join:Succeed and Join:Fail
	/// </summary>
	public void JoinPosse(bool succeed, bool maxFriends)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		result += ((maxFriends) && (!succeed) ? ":MaxReached" : string.Empty);
		GA.API.Design.NewEvent("Multiplayer:Posse:Join" + result);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Leave:Succeed and Leave:Fail
	/// </summary>
	public void LeavePosse(bool succeed)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		GA.API.Design.NewEvent("Multiplayer:Posse:Leave" + result);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: RemoveMember:Succeed and RemoveMember:Fail
	/// </summary>
	public void RemovePosseMember(bool succeed)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		GA.API.Design.NewEvent("Multiplayer:Posse:RemoveMember" + result);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Disband:Succeed and Disband:Fail
	/// </summary>
	public void DisbandPosse(bool succeed)
	{
		string result = succeed ? ":Succeed" : ":Fail";
		GA.API.Design.NewEvent("Multiplayer:Posse:Disband" + result);
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Multiplayer:Posse:DataMismatch
	/// </summary>
	public void PosseDataMismatch()
	{
		GA.API.Design.NewEvent("Multiplayer:Posse:DataMismatch");
	}

	#endregion

	#region FLOW PURCHASE

	/// <summary>
	/// event tracking for the flow chart segment: RestorePurchases.
	/// </summary>
	public void RestorePurchases()
	{
		GA.API.Design.NewEvent("Purchase:Restore");
	}

	/// <summary>
	/// Event tracking for the first funnel event only: Purchase:First:$ItemID
	/// </summary>
	public void FirstPurchase(string id)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:First:" + id);
		//ensure sent:
		GA_Queue.ForceSubmit();
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Funnel:Badges:Offline
	/// </summary>
	public void PurchaseFunnelBadgesOffline()
	{
		GA.API.Design.NewEvent("Purchase:Funnel:Badges:Offline");
		GA.API.Design.NewEvent("Flow:Game:Badges:Offline");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Game:Badges:Offline");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Funnel:Badges:Online
	/// </summary>
	public void PurchaseFunnelBadgesOnline()
	{
		GA.API.Design.NewEvent("Purchase:Funnel:Badges:Online");
		GA.API.Design.NewEvent("Flow:Game:Badges:Online");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Game:Badges:Online");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Funnel:Badges:Invite
	/// </summary>
	public void PurchaseFunnelBadgesInvite()
	{
		GA.API.Design.NewEvent("Purchase:Funnel:Badges:Invite");
		GA.API.Design.NewEvent("Flow:Game:Badges:Invite");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Game:Badges:Invite");
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Funnel:Shop
	/// </summary>
	public void PurchaseFunnelShop()
	{
		GA.API.Design.NewEvent("Purchase:Funnel:Shop");
		
		if (ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN))
			GA.API.Design.NewEvent("FirstRun:Funnel:Shop");
	}

	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:BuyInit:* (* represents the id for the requested ShopItem.
	/// </summary>
	public void PurchaseFunnelBuyInitiate(string id)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:BuyInit:" + id);
		//ensure send:
		GA_Queue.ForceSubmit();
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Buy:* (* represents the id for the requested ShopItem.
	/// </summary>
	public void PurchaseFunnelBuy(string id)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:Buy:" + id);
		//ensure send:
		GA_Queue.ForceSubmit();
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Restore:* (* represents the id for the requested ShopItem.
	/// </summary>
	public void PurchaseFunnelRestore(string id)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:Restore:" + id);
		//ensure send:
		GA_Queue.ForceSubmit();
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Cancel:* (* represents the id for the requested ShopItem.
	/// </summary>
	public void PurchaseFunnelCancel(string id)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:Cancel:" + id);
		//ensure send:
		GA_Queue.ForceSubmit();
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Error:* (* represents the id for the requested ShopItem.
	/// </summary>
	public void PurchaseFunnelError(string id)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:Error:" + id);
		//ensure send:
		GA_Queue.ForceSubmit();
	}
	
	/// <summary>
	/// Event tracking for the flow chart segment: Purchase:Success:* (* represents the id for the requested ShopItem.
	/// </summary>
	public void PurchaseFunnelSuccess(string id, int price)
	{
		id = id.Replace(":", "-"); //guarantee no : are in string
		GA.API.Design.NewEvent("Purchase:Success:" + id);
		GA.API.Business.NewEvent("Purchase:Item:" + id, "USD", price);
		//ensure send:
		GA_Queue.ForceSubmit();
	}

	#endregion
}
