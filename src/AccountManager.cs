/*
 * The player's account on the game server (the Hydra SDK). Initialize logs in with this device's
 * id (the server makes a new account, without a username, the first time), then sets up the
 * profile from the server's copy (ProfileManager reads it by section and stat key) and saves the
 * stats that changed back by key path. When no server answers, or the version check found the
 * game offline, the account stays OFFLINE and the profile runs from the local cache alone.
 * The account's username, email and password are set here, a recovery code is issued or redeemed,
 * another account can be switched to (the device then logs in to it), and friends are added and
 * removed by username. The public identity carries the device name, avatar id and posse name,
 * encoded in Identity.Avatar as PREFIX + escaped "device/avatar[/posse]".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsatia;
using BellesWar;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;
using HydraClient = AgoraGames.Hydra.Models.Client;
using HydraLogin = AgoraGames.Hydra.HydraAuth;
using HydraErrorCode = AgoraGames.Hydra.HydraErrorCode;
using Request = AgoraGames.Hydra.Request;

public class AccountManager : AccountInterface
{
	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.LOG;

	private const int LOGIN_TIMEOUT_MS = 20000;
	private const StartupData STARTUP_DATA = (StartupData)(-1);

	private const string DEVICE_ID_KEY = "AccountManager.DeviceId";
	private const string DEVICE_NAME_KEY = "AccountManager.DeviceName";

	// identity encoding (the same prefix the bot accounts are given)
	private const string AVATAR_DEVICE_PREFIX = "http://devnam.pelsatia.example/";
	private const char AVATAR_DATA_SPLIT = '/';

	// leaderboards ranked by profile values
	private const string LEADERBOARD_HIGH_SCORE = "high-score";
	private const string LEADERBOARD_MARSHAL_RATING = "marshal-rating2";

	// account value rules
	private const int USERNAME_MINIMUM = 6;
	private const int USERNAME_MAXIMUM = 13;
	private const int PASSWORD_MINIMUM = 6;
	private const int PASSWORD_MAXIMUM = 20;
	private const int EMAIL_MAXIMUM = 64;

	private static AccountManager s_instance = null;

	private DebugFilter m_debug;
	private AccountStateEnum m_state = AccountStateEnum.UNINITIALIZED;
	private AccountLinkEnum m_linkState = AccountLinkEnum.OFFLINE;
	private Account m_account;				// last account logged in to (kept after a logout, so calls on it fail properly)
	private int m_loginRequest;				// counts logins, so a late answer to an abandoned one is ignored
	private bool m_friendRequestsHooked;
	private DialogueAction m_loginDialogueAction;

	private AccountManager()
	{
		m_debug = new DebugFilter(this, DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT);
	}

	#region Statics
	public static AccountInterface instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AccountManager();
			}
			return s_instance;
		}
	}

	// logged in to the server and online
	public static bool isAccountAvailable
	{
		get
		{
			return instance.state == AccountStateEnum.AUTHORIZED && instance.CheckIfHydraLoggedIn() && AppManager.isOnlineAvailable;
		}
	}
	#endregion

	#region Status
	public AccountStateEnum state { get { return m_state; } }

	public AccountLinkEnum hydraLinkState { get { return m_linkState; } }

	public string authenticationId
	{
		get { return CheckIfHydraLoggedIn() ? HydraClient.Instance.MyAccount.Id : string.Empty; }
	}

	public bool CheckIfHydraLoggedIn()
	{
		return HydraClient.Instance.IsLoggedIn;
	}

	private string deviceId
	{
		get
		{
			string id = PlayerPrefs.GetString(DEVICE_ID_KEY);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(DEVICE_ID_KEY, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}
	#endregion

	#region Login
	public void Initialize(CoroutineTracker tracker, object parameter, CoroutineManager.Callback callback)
	{
		m_state = AccountStateEnum.INITIALIZING;
		m_linkState = AccountLinkEnum.LOGGING_IN;
		CoroutineManager.instance.AddCoroutineCallback(tracker, parameter, 0, new CoroutineManager.Iterator(InitializeAccount), callback);
	}

	private IEnumerator InitializeAccount(CoroutineIterator iterator)
	{
		IEnumerator login = DeviceLogin(iterator, false);
		while (login.MoveNext())
		{
			yield return login.Current;
		}
		SetupProfile();
	}

	public void Login(CoroutineTracker tracker, CoroutineManager.Callback callback)
	{
		CoroutineManager.instance.AddCoroutineCallback(tracker, null, 0, new CoroutineManager.Iterator(LoginAgain), callback);
	}

	private IEnumerator LoginAgain(CoroutineIterator iterator)
	{
		IEnumerator login = DeviceLogin(iterator, true);
		while (login.MoveNext())
		{
			yield return login.Current;
		}
		SetupProfile();
		if (!CheckIfHydraLoggedIn())
		{
			iterator.SetFailure();
			if (m_loginDialogueAction != null)
			{
				PanelManager.instance.ShowNormalPopup("Online Temporarily Unavailable", "Check your connection and try again.", PopupButtonType.OK, m_loginDialogueAction);
			}
		}
	}

	public void LogInWithUUID(UUIDContext context, CoroutineManager.Callback callback)
	{
		CoroutineManager.instance.AddCoroutineCallback(null, context, 0, new CoroutineManager.Iterator(LoginWithDevice), callback);
	}

	private IEnumerator LoginWithDevice(CoroutineIterator iterator)
	{
		UUIDContext context = (UUIDContext)iterator.parameter;
		if (context == UUIDContext.ENSURE_LOGGED_IN && CheckIfHydraLoggedIn())
		{
			yield break;
		}

		IEnumerator login = DeviceLogin(iterator, true);
		while (login.MoveNext())
		{
			yield return login.Current;
		}
		SetupProfile();
		if (!CheckIfHydraLoggedIn())
		{
			iterator.SetFailure();
		}
	}

	public void SetupLoginDialogue(DialogueAction action)
	{
		m_loginDialogueAction = action;
	}

	public void ClearLoginDialogue()
	{
		m_loginDialogueAction = null;
	}

	// logs in with this device's id; ends AUTHORIZED, or OFFLINE when no server answers
	private IEnumerator DeviceLogin(CoroutineIterator iterator, bool force)
	{
		if (!force && !AppManager.isOnlineAvailable)
		{
			m_debug.Log("Online unavailable: account offline");
			GoOffline();
			yield break;
		}

		if (m_state != AccountStateEnum.INITIALIZING)
		{
			m_state = AccountStateEnum.LOGGING_IN;
		}
		m_linkState = AccountLinkEnum.LOGGING_IN;

		Request result = null;
		int request = ++m_loginRequest;
		HydraClient.Instance.Startup(HydraLogin.FromDevice(deviceId), STARTUP_DATA, (Request r) =>
		{
			if (request == m_loginRequest)
			{
				result = r;
			}
		});

		while (result == null && iterator.msElapsed < LOGIN_TIMEOUT_MS)
		{
			yield return null;
		}

		if (result == null)
		{
			m_loginRequest++;
			m_debug.LogWarning("Login timed out: account offline");
			GoOffline();
		}
		else if (result.HasError())
		{
			m_debug.LogWarning("Login failed (" + result + "): account offline");
			GoOffline();
		}
		else
		{
			LoggedIn();
		}
	}

	private void LoggedIn()
	{
		m_account = HydraClient.Instance.MyAccount;
		m_state = AccountStateEnum.AUTHORIZED;
		m_linkState = string.IsNullOrEmpty(m_account.UserName) ? AccountLinkEnum.UNLINKED : AccountLinkEnum.LINK_LOGGED_IN;
		m_debug.Log("Logged in: " + m_account.Id);

		if (!m_friendRequestsHooked)
		{
			// another player added me: offer to add them back
			HydraClient.Instance.Account.FriendRequested += (string accountId) =>
			{
				FriendManager.instance.AddRequest(accountId);
			};
			NetworkHydra.RegisterUnhandledRematchInvite();
			m_friendRequestsHooked = true;
		}
		// invitations are answered out of matches (LoadingState takes this off, the way back from a match puts it on): on once
		NetworkHydra.UnregisterHandledRematchInvite();
		NetworkHydra.RegisterHandledRematchInvite();

		DefineLeaderboards();
		AchievementManager achievements = AchievementManager.instance;
		achievements.ClearRegisteredUser();
		string accountId = m_account.Id;
		achievements.DefineOnServer((bool defined) =>
		{
			if (CheckIfHydraLoggedIn() && HydraClient.Instance.MyAccount.Id == accountId)
			{
				achievements.LoadRegisteredUser(accountId, false, null);
			}
		});
	}

	private void GoOffline()
	{
		m_state = AccountStateEnum.OFFLINE;
		m_linkState = AccountLinkEnum.OFFLINE;
		AchievementManager.instance.ClearRegisteredUser();
	}

	// the leaderboards rank accounts by the profile values LeaderboardManager saves for them
	private void DefineLeaderboards()
	{
		ProfileInterface profile = ProfileManager.instance;
		DefineLeaderboard(LEADERBOARD_HIGH_SCORE, profile.GetKeyString(ProfileEnum.LEADER_HIGH_SCORE));
		DefineLeaderboard(LEADERBOARD_MARSHAL_RATING, profile.GetKeyString(ProfileEnum.LEADER_MARSHAL_RATING));
	}

	private void DefineLeaderboard(string slug, string keyPath)
	{
		if (string.IsNullOrEmpty(keyPath))
		{
			m_debug.LogError("Leaderboard key path missing: " + slug);
			return;
		}
		HydraClient.Instance.Leaderboards.Define(slug, keyPath, (Request request) =>
		{
			if (request.HasError())
			{
				m_debug.LogWarning("Leaderboard " + slug + " not defined: " + request.ErrorMessage);
			}
		});
	}

	// sets the profile up from the server's copy (or the local cache when offline), saving what changed
	private void SetupProfile()
	{
		ProfileInterface profile = ProfileManager.instance;
		if (profile.Initialize())
		{
			profile.Save();
		}
		SyncIdentity();
	}

	public void ShutdownHydra()
	{
		m_loginRequest++;
		if (CheckIfHydraLoggedIn())
		{
			m_state = AccountStateEnum.LOGGING_OUT;
			HydraClient.Instance.Shutdown((Request request) =>
			{
				m_debug.Log("Shutdown: " + request);
			});
		}
		GoOffline();
	}
	#endregion

	#region Profile
	public Dictionary<object, object> GetProfileHashData()
	{
		return CheckIfHydraLoggedIn() ? HydraClient.Instance.MyProfile.Data : null;
	}

	public void SaveProfile(Dictionary<ProfileEnum, ProfileEntry> stats)
	{
		SaveProfile(stats, null);
	}

	public void SaveProfile(Dictionary<ProfileEnum, ProfileEntry> stats, Action<bool> callback)
	{
		if (!CheckIfHydraLoggedIn())
		{
			// offline: the local cache (PlayerPrefs) is the profile, and it has just been saved
			if (callback != null) { callback(true); }
			return;
		}

		Dictionary<string, object> values = new Dictionary<string, object>();
		Dictionary<ProfileEntry, string> sent = new Dictionary<ProfileEntry, string>();
		foreach (ProfileEntry entry in stats.Values)
		{
			if (!entry.needsOnlineSave)
			{
				continue;
			}
			values[entry.keyPath] = ServerValue(entry);
			sent[entry] = entry.valueAsString;
		}

		if (values.Count == 0)
		{
			if (callback != null) { callback(true); }
			return;
		}

		string accountId = HydraClient.Instance.MyAccount.Id;
		HydraClient.Instance.MyProfile.Save(values, (Request request) =>
		{
			if (request.HasError())
			{
				m_debug.LogWarning("Profile save failed: " + request);
				if (callback != null) { callback(false); }
				return;
			}

			// a value changed again while this save was on its way stays dirty
			foreach (KeyValuePair<ProfileEntry, string> pair in sent)
			{
				if (pair.Key.valueAsString == pair.Value)
				{
					pair.Key.ClearDirty();
				}
			}
			if (CheckIfHydraLoggedIn() && HydraClient.Instance.MyAccount.Id == accountId)
			{
				AchievementManager.instance.LoadRegisteredUser(accountId, true, null);
			}
			if (callback != null) { callback(true); }
		});
	}

	private static object ServerValue(ProfileEntry entry)
	{
		switch (entry.statType)
		{
		case ProfileStat.Type.BOOLEAN: return entry.booleanValue;
		case ProfileStat.Type.INTEGER: return entry.integerValue;
		case ProfileStat.Type.DECIMAL: return entry.decimalValue;
		case ProfileStat.Type.UTC_TIME: return entry.utcTimeValue.ToBinary();
		default: return entry.stringValue;
		}
	}

	public void ReloadProfile(Action<bool> responseAction)
	{
		if (!CheckIfHydraLoggedIn())
		{
			// offline the local cache is already the latest copy
			if (responseAction != null) { responseAction(!isOnlineExpected); }
			return;
		}

		// what changed here goes to the server first, so the reload does not undo it
		ProfileManager.instance.Save((bool saved) =>
		{
			if (!CheckIfHydraLoggedIn())
			{
				if (responseAction != null) { responseAction(false); }
				return;
			}
			HydraClient.Instance.MyProfile.Reload((Request request) =>
			{
				if (request.HasError())
				{
					m_debug.LogWarning("Profile reload failed: " + request);
					if (responseAction != null) { responseAction(false); }
					return;
				}
				SetupProfile();
				if (responseAction != null) { responseAction(true); }
			});
		});
	}

	// an account that should be online but lost its login cannot vouch for its data
	private bool isOnlineExpected
	{
		get { return m_state == AccountStateEnum.AUTHORIZED; }
	}

	public void LogHydraProfileInfo()
	{
		if (!CheckIfHydraLoggedIn())
		{
			Debug.Log("Hydra profile: not logged in (" + m_state + ")");
			return;
		}
		Account account = HydraClient.Instance.MyAccount;
		System.Text.StringBuilder text = new System.Text.StringBuilder();
		text.Append("Hydra profile: id=").Append(account.Id);
		text.Append(" username=").Append(account.UserName);
		text.Append(" email=").Append(account.Email);
		text.Append(" identity=").Append(account.Identity.Avatar);
		foreach (KeyValuePair<object, object> section in HydraClient.Instance.MyProfile.Data)
		{
			Dictionary<object, object> stats = section.Value as Dictionary<object, object>;
			if (stats == null)
			{
				continue;
			}
			foreach (KeyValuePair<object, object> stat in stats)
			{
				text.Append("\n  ").Append(section.Key).Append('.').Append(stat.Key).Append(" = ").Append(stat.Value);
			}
		}
		Debug.Log(text.ToString());
	}
	#endregion

	#region Username, email, password
	public bool CheckHydraUniqueNameSet()
	{
		return CheckIfHydraLoggedIn() && !string.IsNullOrEmpty(HydraClient.Instance.MyAccount.UserName);
	}

	public bool CheckHydraEmailSet()
	{
		return CheckIfHydraLoggedIn() && !string.IsNullOrEmpty(HydraClient.Instance.MyAccount.Email);
	}

	public bool CheckHydraPasswordSet()
	{
		return CheckIfHydraLoggedIn() && HydraClient.Instance.MyAccount.HasPassword;
	}

	// filterManualName: only a username the player set; otherwise the device name stands in for a missing one
	public string GetHydraUniqueName(bool filterManualName)
	{
		string name = CheckIfHydraLoggedIn() ? HydraClient.Instance.MyAccount.UserName : string.Empty;
		if (string.IsNullOrEmpty(name) && !filterManualName)
		{
			return deviceName;
		}
		return name ?? string.Empty;
	}

	public string GetHydraEmail()
	{
		return CheckIfHydraLoggedIn() ? (HydraClient.Instance.MyAccount.Email ?? string.Empty) : string.Empty;
	}

	public void SetUsername(AccountValueEditArgs args)
	{
		string username = (args.value ?? string.Empty).Trim();
		if (!CheckValue(args, username, USERNAME_MINIMUM, USERNAME_MAXIMUM, "username", IsUsernameChar, "Usernames may only contain letters, numbers and underscores."))
		{
			return;
		}
		if (args.valueConfirm != null && !CheckConfirm(args, username, StringComparison.OrdinalIgnoreCase))
		{
			return;
		}
		if (!CheckLoggedIn(args))
		{
			return;
		}

		HydraClient.Instance.MyAccount.SetUsername(username, (Request request) =>
		{
			if (request.HasError())
			{
				if (request.HydraErrorCode == HydraErrorCode.TAKEN)
				{
					Report(args.onValueAlreadyInUse, request.ErrorMessage);
				}
				else
				{
					Report(args.onHydraError, request.ErrorMessage);
				}
				return;
			}
			m_linkState = AccountLinkEnum.LINK_LOGGED_IN;
			Report(args.onResultSuccess, HydraClient.Instance.MyAccount.UserName);
		});
	}

	public void SetPassword(AccountValueEditArgs args)
	{
		string password = args.value ?? string.Empty;
		if (!CheckValue(args, password, PASSWORD_MINIMUM, PASSWORD_MAXIMUM, "password", IsPasswordChar, "Passwords may not contain spaces or special characters."))
		{
			return;
		}
		if (!CheckConfirm(args, password, StringComparison.Ordinal) || !CheckLoggedIn(args))
		{
			return;
		}

		HydraClient.Instance.MyAccount.SetPassword(password, (Request request) =>
		{
			if (request.HasError())
			{
				Report(request.HydraErrorCode == HydraErrorCode.NETWORK ? args.onHydraError : args.onResultFailure, request.ErrorMessage);
				return;
			}
			Report(args.onResultSuccess, string.Empty);
		});
	}

	public void SetEmail(AccountValueEditArgs args)
	{
		string email = (args.value ?? string.Empty).Trim();
		if (email.Length == 0)
		{
			Report(args.onValueBlank, string.Empty);
			return;
		}
		if (email.Length > EMAIL_MAXIMUM || !IsEmail(email))
		{
			Report(args.onValueInvalidChar, "That is not a valid email address.");
			return;
		}
		if (!CheckConfirm(args, email, StringComparison.OrdinalIgnoreCase) || !CheckLoggedIn(args))
		{
			return;
		}

		HydraClient.Instance.MyAccount.SetEmail(email, (Request request) =>
		{
			if (request.HasError())
			{
				string message = (request.HydraErrorCode == HydraErrorCode.TAKEN) ? "The email is already taken" : request.ErrorMessage;
				Report(args.onResultFailure, message);
				return;
			}
			Report(args.onResultSuccess, email);
		});
	}
	#endregion

	#region Recovery code and switching account
	// issues a recovery code for this account: redeemed on another device, it brings this account there
	public void RequestRecoveryCode(AccountValueEditArgs args)
	{
		if (!CheckLoggedIn(args))
		{
			return;
		}
		HydraClient.Instance.MyAccount.RequestRecoveryCode((string code, Request request) =>
		{
			if (request.HasError() || string.IsNullOrEmpty(code))
			{
				Report(args.onHydraError, request.ErrorMessage);
				return;
			}
			Report(args.onResultSuccess, code);
		});
	}

	// logs this device in to the account that issued the code
	public void SubmitRecoveryCode(AccountValueEditArgs args)
	{
		string code = (args.value ?? string.Empty).Trim();
		if (code.Length == 0)
		{
			Report(args.onValueBlank, string.Empty);
			return;
		}
		LoginWith(HydraLogin.FromRecoveryCode(code, deviceId), UUIDContext.SUBMIT_RECOVERY_CODE_FAIL, args);
	}

	// logs in to another account with its username and password; the device stays with it
	public void SwitchAccount(string username, string password, AccountValueEditArgs args)
	{
		username = (username ?? string.Empty).Trim();
		if (username.Length == 0)
		{
			Report(args.onValueBlank, string.Empty);
			return;
		}
		if (string.IsNullOrEmpty(password))
		{
			Report(args.onValueConfirmBlank, string.Empty);
			return;
		}
		foreach (char letter in username)
		{
			if (!IsUsernameChar(letter))
			{
				Report(args.onValueInvalidChar, "Usernames may only contain letters, numbers and underscores.");
				return;
			}
		}
		HydraLogin auth = new HydraLogin(username, password);
		auth.DeviceId = deviceId;
		LoginWith(auth, UUIDContext.SWITCH_ACCOUNT_FAIL, args);
	}

	private void LoginWith(HydraLogin auth, UUIDContext failContext, AccountValueEditArgs args)
	{
		if (!AppManager.isOnlineAvailable)
		{
			Report(args.onHydraLoggedOut, string.Empty);
			return;
		}

		// the profile of the account left behind goes to the server first
		ProfileManager.instance.Save((bool saved) =>
		{
			int request = ++m_loginRequest;
			m_state = AccountStateEnum.LOGGING_IN;
			m_linkState = AccountLinkEnum.LOGGING_IN;
			HydraClient.Instance.Startup(auth, STARTUP_DATA, (Request result) =>
			{
				if (request != m_loginRequest)
				{
					return;
				}
				if (result.HasError())
				{
					m_debug.LogWarning("Login failed: " + result);
					string error = result.ErrorMessage;
					// back to this device's own account
					// wrong credentials or an unknown code: the server said no; anything else failed on the way
					bool refused = result.HydraErrorCode == HydraErrorCode.BAD_CREDENTIALS || result.HydraErrorCode == HydraErrorCode.NOT_FOUND;
					LogInWithUUID(failContext, (CoroutineInterface routine) =>
					{
						Report(refused ? args.onHydraError : args.onResultFailure, error);
					});
					return;
				}
				LoggedIn();
				SetupProfile();
				Report(args.onResultSuccess, HydraClient.Instance.MyAccount.UserName);
			});
		});
	}
	#endregion

	#region Friends
	public void AddFriendByHydraUniqueName(string username, HydraRequestHandler handler)
	{
		Account account = CheckIfHydraLoggedIn() ? HydraClient.Instance.MyAccount : m_account;
		if (account == null)
		{
			m_debug.LogError("Add friend " + username + ": never logged in");
			return;
		}
		// logged out, the account answers the handler with an error
		account.AddFriendByUsername(username, handler);
	}

	// takes a friend's username (or account id)
	public void FriendRemoveHydraRequest(string accountId, HydraRequestHandler handler)
	{
		Account account = CheckIfHydraLoggedIn() ? HydraClient.Instance.MyAccount : m_account;
		if (account == null)
		{
			m_debug.LogError("Remove friend " + accountId + ": never logged in");
			return;
		}

		string id = accountId;
		foreach (Friend friend in account.GetFriends())
		{
			if (friend.AccountId == accountId)
			{
				id = friend.AccountId;
				break;
			}
			if (friend.Identity != null && string.Equals(friend.Identity.UserName, accountId, StringComparison.OrdinalIgnoreCase))
			{
				id = friend.AccountId;
			}
		}
		account.RemoveFriend(id, handler);
	}
	#endregion

	#region Identity
	public string deviceName
	{
		get
		{
			string local = localDeviceName;
			return CheckIfHydraLoggedIn() ? DecodeIdentityDeviceName(HydraClient.Instance.MyAccount.Identity, local) : local;
		}
	}

	public string avatarId
	{
		get
		{
			string local = ProfileManager.instance.GetString(ProfileEnum.AVATAR_ID);
			return CheckIfHydraLoggedIn() ? DecodeIdentityAvatarId(HydraClient.Instance.MyAccount.Identity, local) : local;
		}
	}

	private string posseName
	{
		get { return CheckIfHydraLoggedIn() ? DecodeIdentityPosseName(HydraClient.Instance.MyAccount.Identity, string.Empty) : string.Empty; }
	}

	private string localDeviceName
	{
		get
		{
			string name = PlayerPrefs.GetString(DEVICE_NAME_KEY);
			return string.IsNullOrEmpty(name) ? ProfileManager.instance.GetSystemDeviceName() : name;
		}
	}

	public bool SetDeviceName(string name)
	{
		string formatted = ProfileManager.instance.FormatDeviceName(name ?? string.Empty);
		if (string.IsNullOrEmpty(formatted))
		{
			return false;
		}
		PlayerPrefs.SetString(DEVICE_NAME_KEY, formatted);
		PlayerPrefs.Save();
		UpdateIdentity(formatted, avatarId, posseName, null);
		return true;
	}

	public bool SetAvatarId(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return false;
		}
		ProfileInterface profile = ProfileManager.instance;
		profile.SetString(ProfileEnum.AVATAR_ID, id);
		profile.Save();
		UpdateIdentity(deviceName, id, posseName, null);
		return true;
	}

	public bool SetPosseName(string name, Action callback)
	{
		if (!CheckIfHydraLoggedIn())
		{
			return false;
		}
		UpdateIdentity(deviceName, avatarId, name ?? string.Empty, callback);
		return true;
	}

	public string DecodeIdentityDeviceName(Identity identity, string defaultName)
	{
		return DecodeIdentity(identity, 0, defaultName);
	}

	public string DecodeIdentityAvatarId(Identity identity, string defaultName)
	{
		return DecodeIdentity(identity, 1, defaultName);
	}

	public string DecodeIdentityPosseName(Identity identity, string defaultName)
	{
		return DecodeIdentity(identity, 2, defaultName);
	}

	private static string DecodeIdentity(Identity identity, int field, string defaultName)
	{
		string encoded = (identity != null) ? identity.Avatar : null;
		if (string.IsNullOrEmpty(encoded) || !encoded.StartsWith(AVATAR_DEVICE_PREFIX, StringComparison.Ordinal))
		{
			return defaultName;
		}
		string data;
		try
		{
			data = Uri.UnescapeDataString(encoded.Substring(AVATAR_DEVICE_PREFIX.Length).Replace('+', ' '));
		}
		catch (UriFormatException)
		{
			return defaultName;
		}
		// the posse name comes last and keeps any separator it holds
		string[] fields = data.Split(new char[] { AVATAR_DATA_SPLIT }, 3);
		return (field < fields.Length && fields[field].Length > 0) ? fields[field] : defaultName;
	}

	private static string EncodeIdentity(string device, string avatar, string posse)
	{
		string data = (device ?? string.Empty) + AVATAR_DATA_SPLIT + (avatar ?? string.Empty);
		if (!string.IsNullOrEmpty(posse))
		{
			data += AVATAR_DATA_SPLIT + posse;
		}
		return AVATAR_DEVICE_PREFIX + WWW.EscapeURL(data);
	}

	// writes the identity to the server when it differs from what it holds
	private void UpdateIdentity(string device, string avatar, string posse, Action callback)
	{
		if (!CheckIfHydraLoggedIn())
		{
			if (callback != null) { callback(); }
			return;
		}
		Account account = HydraClient.Instance.MyAccount;
		string encoded = EncodeIdentity(device, avatar, posse);
		if (account.Identity.Avatar == encoded)
		{
			if (callback != null) { callback(); }
			return;
		}
		account.Identity.Avatar = encoded;
		account.UpdateIdentity(account.Identity, (Request request) =>
		{
			if (request.HasError())
			{
				m_debug.LogWarning("Identity update failed: " + request);
			}
			if (callback != null) { callback(); }
		});
	}

	// after a login: the server's identity gets this device's name and the profile's avatar if it lacks them
	private void SyncIdentity()
	{
		if (!CheckIfHydraLoggedIn())
		{
			return;
		}
		Identity identity = HydraClient.Instance.MyAccount.Identity;
		string device = DecodeIdentityDeviceName(identity, localDeviceName);
		string avatar = DecodeIdentityAvatarId(identity, ProfileManager.instance.GetString(ProfileEnum.AVATAR_ID));
		UpdateIdentity(device, avatar, DecodeIdentityPosseName(identity, string.Empty), null);
	}
	#endregion

	#region Value checks
	private bool CheckValue(AccountValueEditArgs args, string value, int minimum, int maximum, string what, Func<char, bool> allowed, string invalidMessage)
	{
		if (value.Length == 0)
		{
			Report(args.onValueBlank, string.Empty);
			return false;
		}
		if (value.Length < minimum)
		{
			Report(args.onValueTooShort, "This " + what + " is too short. It should be at least " + minimum + " characters long.");
			return false;
		}
		if (value.Length > maximum)
		{
			Report(args.onValueTooLong, "This " + what + " is too long. It should be no more than " + maximum + " characters long.");
			return false;
		}
		foreach (char letter in value)
		{
			if (!allowed(letter))
			{
				Report(args.onValueInvalidChar, invalidMessage);
				return false;
			}
		}
		return true;
	}

	private bool CheckConfirm(AccountValueEditArgs args, string value, StringComparison comparison)
	{
		string confirm = (args.valueConfirm ?? string.Empty).Trim();
		if (confirm.Length == 0)
		{
			Report(args.onValueConfirmBlank, string.Empty);
			return false;
		}
		if (!string.Equals(value.Trim(), confirm, comparison))
		{
			Report(args.onValueConfirmDiff, string.Empty);
			return false;
		}
		return true;
	}

	private bool CheckLoggedIn(AccountValueEditArgs args)
	{
		if (!CheckIfHydraLoggedIn())
		{
			Report(args.onHydraLoggedOut, string.Empty);
			return false;
		}
		return true;
	}

	private static bool IsUsernameChar(char letter)
	{
		return (letter >= 'a' && letter <= 'z') || (letter >= 'A' && letter <= 'Z') || (letter >= '0' && letter <= '9') || letter == '_';
	}

	private static bool IsPasswordChar(char letter)
	{
		return letter > ' ' && letter < 127;
	}

	private static bool IsEmail(string email)
	{
		int at = email.IndexOf('@');
		if (at <= 0 || at != email.LastIndexOf('@') || email.IndexOf(' ') >= 0)
		{
			return false;
		}
		int dot = email.LastIndexOf('.');
		return dot > at + 1 && dot < email.Length - 1;
	}

	private void Report(AccountValueEditHandler handler, string message)
	{
		if (handler != null)
		{
			handler(message);
		}
		else
		{
			m_debug.LogWarning("Unhandled account edit result: " + message);
		}
	}
	#endregion
}
