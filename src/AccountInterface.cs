/*
 * Declares the account contract plus three status enums. AccountStateEnum tracks the account's
 * lifecycle. AccountLoginResultEnum reports how the login at startup ended. AccountLinkEnum
 * describes the Hydra link. Setup runs through Initialize with a CoroutineTracker and reports
 * through a CoroutineManager.Callback, the same callback type that Login and LogInWithUUID use.
 * Profile loads and saves, friend requests, the name and avatar setters, the recovery-code flow
 * and credential edits are all members of this one interface.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Exceptions;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Resources;
using AgoraGames.Hydra.Parameters;
using Pelsatia;
using BellesWar;


// to be expanded with all account display stats - make cooler
public enum AccountStateEnum
{
	/// <summary>
	/// UNINITIALIZED is the first value, zero, so an AccountStateEnum field that was never assigned
	/// reads as UNINITIALIZED.
	/// </summary>
	UNINITIALIZED,
	INITIALIZING,
	LOGGING_IN,
	LOGGING_OUT,
	LINKING,
	OFFLINE,
	AUTHORIZED,
}

// state of the account after bootup
public enum AccountLoginResultEnum
{
	/// <summary>
	/// OK is zero, so a login result that was never assigned reads as OK, not as a failure.
	/// </summary>
	OK,
	OFFLINE,
	NOT_LINKED,
	LOGIN_FAILED,
	OTHER_USER,
}

public enum AccountLinkEnum
{
	LOGGING_IN,
	OFFLINE,
	UNLINKED,
	LINK_LOGGED_IN,
	LINK_LOGGED_OUT,
	LINK_LOGGED_OTHER,
}


public interface AccountInterface
{
	// status interface
	AccountStateEnum	state		{ get; }
	
	// hydra user attributes
	string			deviceName	{ get; }
	string			avatarId	{ get; }
	string			authenticationId	{ get; }
	
	// account link state
	AccountLinkEnum		hydraLinkState	{ get; }
	
	// establish with given authenticator
	void Initialize(CoroutineTracker tracker, object parameter, CoroutineManager.Callback callback);
	
	// hydra add friend - not sure if I should put this in the account or leave as managers
	void AddFriendByHydraUniqueName(string username, HydraRequestHandler handler);
	
	// email login check
	bool CheckHydraUniqueNameSet();
	bool CheckHydraEmailSet();
	bool CheckHydraPasswordSet();
	
	// username
	string GetHydraUniqueName(bool filterManualName);
	
	// email display in profile stat page
	string GetHydraEmail();
	
	// bool to check for logged in
	bool CheckIfHydraLoggedIn();
	
	// causes a reload of the profile from the server - potentially known new stats
	void ReloadProfile(Action<bool> responseAction);
	
	// friend removal by accountId - currently in leaderboard manager
	void FriendRemoveHydraRequest(string accountId, HydraRequestHandler handler);

	// to access the hashtable for test verification
	Dictionary<object, object> GetProfileHashData();

	// save profile stats to the backend - callbacks must be handled outside
	void SaveProfile(Dictionary<ProfileEnum, ProfileEntry> stats, Action<bool> callback);		// reserved for future use, wire up when stats linked to game
	/// <summary>
	/// Takes the same stats as the overload above but has no callback, so the caller gets no
	/// success flag back.
	/// </summary>
	void SaveProfile(Dictionary<ProfileEnum, ProfileEntry> stats);					// fallback version - lots of bad things
	
	// server shutdown
	void ShutdownHydra();
	
	// set device name
	bool SetDeviceName(string name);
	
	// set avatar id
	bool SetAvatarId(string id);
	
	// set user name (server side)
	bool SetPosseName(string name, Action callback);		// callback used for exception filtering, if any
	
	// direction encoding and decoding of data elements
	string	DecodeIdentityDeviceName(Identity identity, string defaultName);
	/// <summary>
	/// Each decoder pairs the Identity to read with a defaultName string of the same type as the
	/// value it returns.
	/// </summary>
	string	DecodeIdentityAvatarId(Identity identity, string defaultName);
	string	DecodeIdentityPosseName(Identity identity, string defaultName);
	
	// login account dialogue setup control
	void SetupLoginDialogue(DialogueAction action);
	void ClearLoginDialogue();
	
	// the system login interface
	void Login(CoroutineTracker tracker, CoroutineManager.Callback callback);
	
	// for debugging - print info about the hydra profile
	void LogHydraProfileInfo();
	
	// hydra address types
	void LogInWithUUID(UUIDContext context, CoroutineManager.Callback callback);
	
	// login approach via recovery code
	void RequestRecoveryCode(AccountValueEditArgs args);
	/// <summary>
	/// The recovery-code calls take the same AccountValueEditArgs type as the username, password
	/// and email setters below, so one argument type carries every account edit.
	/// </summary>
	void SubmitRecoveryCode(AccountValueEditArgs args);
	void SwitchAccount(string username, string password, AccountValueEditArgs args);

	// account modification
	void SetUsername(AccountValueEditArgs args);
	void SetPassword(AccountValueEditArgs args);
	void SetEmail(AccountValueEditArgs args);
}
