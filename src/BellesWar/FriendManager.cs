/*
 * Keeps the signed-in player's friend list, up to five pending friend requests and up to five
 * recent opponents in one lazily created shared instance. Initialize must run first: it sets the
 * refresh interval, asks the Hydra account to load friends and restores recent opponents from the
 * player profile. Add and remove calls go through AccountManager, and their finish callbacks
 * refresh the cached friend list and friends' posse data before reporting a title and message
 * through the handlers in a FriendValueEditArgs. Recent opponents are written back to the profile
 * as a delimited string after each change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Hydra = AgoraGames.Hydra;
using Pelsatia;

namespace BellesWar
{
	public class FriendManager
	{ //hydra friends
		public const int MAX_FRIEND_LIMIT = 30;
		/// <summary>
		/// Set to SUCCESS by AddFriendFinished and never reset in this class.
		/// </summary>
		public static FriendAddResult resultType = FriendAddResult.NONE;
		private const int MAX_OPPONENTS = 5;
		private const int MAX_REQUESTS = 5;
		/// <summary>
		/// OpponentsToString ends each opponent record with this character, and StringToOpponents
		/// splits on it.
		/// </summary>
		private const char USER_SEPARATOR = '|';
		/// <summary>
		/// Separates the five fields inside one opponent record; a field containing this character
		/// makes the record split into more than five parts.
		/// </summary>
		private const char FIELD_SEPARATOR = '+';
		private Action resultAction;

		private const string FRIEND_EXISTS_TITLE = "Oops!"; 
		private const string FRIEND_EXISTS_MESSAGE = "{0} is already your friend";
		
		private const string TITLE_SUCCESS = "Success!";
		private const string MESSAGE_SUCCESS = "{0} added!";
		private const string TITLE_FAIL = "Sorry!";
		private const string MESSAGE_FAIL = "Could not add {0}";
		private const string MESSAGE_LIST_FULL = "Could not add {0}. Friend list is full.";
		private const string REMOVE_SUCCESS_TITLE = "Success!";
		private const string REMOVE_SUCCESS_MESSAGE = "Friend Removed!";
		private const string REMOVE_FAIL_TITLE = "Failure!";
		private const string REMOVE_FAIL_MESSAGE = "Could not remove friend";

		#region Singleton
		private static FriendManager s_instance = null;
		public static FriendManager instance
		{
			get
			{
				if(s_instance == null)
				{
					s_instance = new FriendManager();
				}
				return s_instance;
			}
		}
		#endregion

		private List<Hydra.Models.Friend> m_friendList = new List<Hydra.Models.Friend>();
		private List<Hydra.Models.Identity> m_requestIdentities = new List<Hydra.Models.Identity>();
		private List<OpponentInfo> m_opponentList = new List<OpponentInfo>();
		private DateTime m_lastRefresh;
		/// <summary>
		/// Seconds between friend refreshes as compared in shouldRefresh; Initialize replaces it
		/// from the game config.
		/// </summary>
		private int m_refreshRate = 10;

		public Hydra.Models.Friend selectedFriend { get; set; }
		public OpponentInfo selectedOpponent { get; set; }
		public Hydra.Models.Identity selectedRequest { get; set; }
		//they are set to whichever panel navigates to send an invite

		public bool shouldRefresh { get { return (DateTime.Now.Subtract(m_lastRefresh).TotalSeconds >= m_refreshRate); } }

		public void Initialize(Action callback)
		{
			#region inits (gameconfig, timer, recentOpponents)
			GameConfig gameConfig = AppManagerBase<ConfigManager>.instance.gameConfig;
			m_refreshRate = gameConfig.m_friendListRefreshTime;
			// A zero or negative configured value falls back to 10 seconds.
			m_refreshRate = m_refreshRate <= 0 ? 10 : m_refreshRate;
			// The TimeSpan is built from hours, minutes and seconds, so this backdates by
			// m_refreshRate minutes while shouldRefresh counts seconds; with a rate of 10 the
			// elapsed time starts at 600 seconds, at least 10, so shouldRefresh is true right
			// away.
			m_lastRefresh = DateTime.Now.Add(new TimeSpan(0, -m_refreshRate, 0));
			#endregion
			// When not logged in the callback still runs at once, so callers waiting on it are not
			// left hanging.
			if(!AccountManager.isAccountAvailable)
			{ //if not logged in, don't do anything
				Debug.LogWarning("Not logged in to Hydra.");
				if(callback != null)
					callback();
				return;
			}

			// LoadFriendsReponseHandler fires the stored init callback exactly once, whether
			// loading succeeds or fails, and then clears it.
			Hydra.Client.Instance.MyAccount.LoadFriends(LoadFriendsReponseHandler); 
			//by loading friends, it pulls your friend list, the loadfriendsresponsehandler will update the friend list

			StringToOpponents(ProfileManager.instance.GetString(ProfileEnum.RECENT_OPPONENTS));
			//loads recent opponents list string from profile and converts that data to opponentinfo list

			m_initCallback = callback;
		}

		/// <summary>
		/// Loads the account for the id asynchronously; the request list only changes inside the
		/// load callback.
		/// </summary>
		public void AddRequest(string accountId)
		{
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				return;
			}

			bool friendExists = false;
			foreach(var f in m_friendList)
			{ //if the request id is in our friends list already, dont add the request
				if(f.AccountId == accountId)
				{
					friendExists = true;
				}
			}

			if(!friendExists)
			{
				Hydra.Client.Instance.Account.Load(accountId, (Hydra.Models.Account account, Hydra.Request request) => 
				{
					if(!request.HasError() && account != null)
					{
						// Requests are matched by user name, so a second request from the same
						// user is dropped.
						if(m_requestIdentities.Count > 0)
						{
							//check for duplication
							foreach(var id in m_requestIdentities)
							{
								if(id.UserName == account.Identity.UserName)
								{ //if account already exists, don't add it, wait for friend sync to show them maybe
									return;
								}
							}
						}
						
						// Users already in the player's posse skip the request list and are added
						// as friends directly, with no result callback.
						if(PosseManager.instance.MyPosseHasMember(account.Identity.UserName))
						{ //if one of account user in mypossedata list is the same name as the new account, add as friend
							AccountManager.instance.AddFriendByHydraUniqueName(account.Identity.UserName, null);
						} else
						{
							// Newest requests go to the front; with five entries an insert makes
							// six and RemoveRange(5, 1) drops the oldest.
							m_requestIdentities.Insert(0, account.Identity);
							if(m_requestIdentities.Count > MAX_REQUESTS)
							{
								m_requestIdentities.RemoveRange(MAX_REQUESTS, m_requestIdentities.Count - MAX_REQUESTS);
							}
						}
					} else
					{
						Debug.LogWarning("COULD NOT GET USER " + accountId);
					}
				});
			}
		}

		public void RemoveRequest(Hydra.Models.Identity requestIdentity)
		{
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				return;
			}

			//remove the request from the list
			for(int i = 0; i < m_requestIdentities.Count; i++)
			{
				// Matches by reference, so only the same Identity object handed out by
				// GetIdentitiesCopy or selectedRequest is removed.
				if(m_requestIdentities[i] == requestIdentity)
				{
					m_requestIdentities.Remove(m_requestIdentities[i]);
					break;
				}
			}
		}

		public void AddOpponent(OpponentInfo opponent)
		{ //used to add opponents to Recent Opponents Bar after a match
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				return;
			}

			if(string.IsNullOrEmpty(opponent.m_uniqueName))
			{
				return;
			}

			int index = GetOpponentIndex(opponent.m_uniqueName);

			// An opponent already in the list is taken out here and reinserted at the front below,
			// so replaying someone moves them to first place without a duplicate.
			if(index >= 0)
			{
				m_opponentList.RemoveAt(index);
			} else
			{ //otherwise add it to the opponent list
				if(m_opponentList.Count >= MAX_OPPONENTS)
				{
					// Trims to four entries so the insert below gives at most five; with five
					// entries RemoveRange(4, 1) drops the oldest.
					m_opponentList.RemoveRange(MAX_OPPONENTS - 1, m_opponentList.Count - (MAX_OPPONENTS - 1));
				}
			}

			m_opponentList.Insert(0, opponent);
			
			// The whole list is rewritten to the profile and saved after every change.
			string opponents = OpponentsToString();
			ProfileManager.instance.SetString(ProfileEnum.RECENT_OPPONENTS, opponents);
			ProfileManager.instance.Save();
		}

		public void DisplayOpponentList()
		{
			string list = string.Empty; 
			foreach(OpponentInfo opp in m_opponentList)
			{
				list += opp.m_uniqueName + "; ";
			}
			Debug.LogWarning(list);
		}

		private void FriendValueEditCallback(FriendValueEditHandler handler, string title, string message)
		{ //handle the returning messages from add/remove friend
			Debug.Log(message);
			// A missing handler only logs an error; the message is still logged above.
			if(handler != null)
			{
				handler(title, message);
			} else
				Debug.LogError("Unhandled account name edit callback.");
		}

		#region friend remove and add functions
		public void RemoveFriend(FriendValueEditArgs args)
		{
			// The args stay in a single field that the finish callback reads later, so only the
			// latest add or remove call's handlers receive a result.
			this.m_valueEditArgs = args;
			string usernameToEdit = this.m_valueEditArgs.value;

			//remove friend in hydra, after done removing, call the RemoveFriendFinished function
			AccountManager.instance.FriendRemoveHydraRequest(usernameToEdit, RemoveFriendFinished);
		}

		private void RemoveFriendFinished(Hydra.Request request)
		{ //after removing friends in hydra
			//if hydra successful, update friend list and posse data, otherwise report failure
			if(request != null && !request.HasError())
			{
				instance.UpdateFriends();

				//refresh friends' posse data too
				PosseManager.instance.GetFriendsPosseData( (List<PosseManager.PosseData> o) => 
				{
					FriendValueEditCallback(this.m_valueEditArgs.onResultSuccess, TITLE_SUCCESS, REMOVE_SUCCESS_MESSAGE);
				}, true);
			} else
			{ //otherwise fail and pops
				FriendValueEditCallback(this.m_valueEditArgs.onResultFailure, REMOVE_FAIL_TITLE, REMOVE_FAIL_MESSAGE);
			}
		}

		public void AddFriend(FriendValueEditArgs args)
		{ //used for both friend request/accepting greeting
			this.m_valueEditArgs = args;
			string usernameToEdit = this.m_valueEditArgs.value;

			// The waiting popup is shown before validation, so every early return hands off to a
			// handler that puts up a result.
			AppMonoManagerBase<PanelManager>.instance.ShowWaitingPopup("Adding " + usernameToEdit, string.Empty);

			//note, technically can't be full since you can't add a name from list, but can from field entry
			if(FriendManager.instance.GetFriendCount() >= MAX_FRIEND_LIMIT)
			{
				FriendValueEditCallback(this.m_valueEditArgs.onListFull, TITLE_FAIL, string.Format(MESSAGE_LIST_FULL, usernameToEdit));
				return;
			}

			#region Create/Change Blank, Too Short, Too Long
			// The new username is not set yet.
			if(string.IsNullOrEmpty(usernameToEdit))
			{
				FriendValueEditCallback(this.m_valueEditArgs.onValueBlank, TITLE_FAIL, "You must enter the friend's username!");
				return;
			}

			// Accepted names are 6 to 13 characters long; "abcde" (5) gets the too-short message
			// and a 14-character name the too-long one.
			if(usernameToEdit.Length < 6)
			{
				FriendValueEditCallback(this.m_valueEditArgs.onValueTooShort, "Name Too Short", "This name is too short. It should be at least " + 6 + " characters long.");
				return;
			}

			if(usernameToEdit.Length > 13)
			{
				FriendValueEditCallback(this.m_valueEditArgs.onValueTooLong, "Name Too Long", "This name is too long. It should be no more than " + 13 + " characters long.");
				return;
			}
			#endregion

			AccountManager.instance.AddFriendByHydraUniqueName(usernameToEdit, AddFriendFinished);
		}

		private void AddFriendFinished(Hydra.Request request)
		{
			string requestedFriendName = this.m_valueEditArgs.value;

			if(request.HasError())
			{
				FriendValueEditCallback(this.m_valueEditArgs.onResultFailure, TITLE_FAIL, string.Format(MESSAGE_FAIL, requestedFriendName));
			} else
			{
				// In pending-invite mode the add is an accepted request, so the selected request
				// is taken off the request list first.
				if(FriendListPanelLogic.m_mode == FriendListRowItem.Mode.PENDING_INVITE)
				{ //remove the request from the notification bar
					Hydra.Models.Identity toBeRemoved = FriendManager.instance.selectedRequest;
					if(toBeRemoved != null) FriendManager.instance.RemoveRequest(toBeRemoved);
				}

				//if it is success
				resultType = FriendAddResult.SUCCESS;

				// Refreshes the cached friend list before the posse data request, so the count
				// check in AddFriend sees the new friend.
				instance.UpdateFriends();

				PosseManager.instance.GetFriendsPosseData((List<PosseManager.PosseData> obj) => 
				{
					FriendValueEditCallback(this.m_valueEditArgs.onResultSuccess, TITLE_SUCCESS, string.Format(MESSAGE_SUCCESS, requestedFriendName));
				}, true);
			}

			//analytics report
			if(FriendListPanelLogic.m_mode == FriendListRowItem.Mode.PENDING_INVITE)
			{
				AnalyticsManager.instance.FriendsAccept(!request.HasError());
			} else
			{
				AnalyticsManager.instance.FriendRequestSent(!request.HasError());
			}
		}
		#endregion

		public void UpdateFriends()
		{
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				return;
			}

			// The cached list is replaced by whatever the Hydra account currently holds; it does
			// not request new data from the server.
			m_friendList = Hydra.Client.Instance.MyAccount.GetFriends();

			// Also ends a pending Initialize: the stored callback runs once here and is cleared.
			if(m_initCallback != null)
			{
				m_initCallback();
				m_initCallback = null;
			}
		}

		public OpponentInfo GetLastMatchOpponent()
		{ //is the last recent opponent in the list
			if(m_opponentList.Count > 0)
			{
				// Index 0 is the most recent opponent, since AddOpponent always inserts at the
				// front.
				return m_opponentList[0];
			}
			return null;
		}

		public bool HasFriend(string uniqueName)
		{ //checks if friend exist in friend list
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				return false;
			}

			foreach(var i in m_friendList)
			{
				// Compared case-insensitively, unlike GetFriend, which needs an exact user name
				// match.
				if(i.Identity.UserName.ToLower() == uniqueName.ToLower())
				{
					return true;
				}
			}

			return false;
		}

		public Hydra.Models.Friend GetFriend(string uniqueName)
		{
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				return null;
			}

			foreach(var friend in m_friendList)
			{
				if(friend.Identity.UserName == uniqueName)
				{
					return friend;
				}
			}

			return null;
		}

		public int GetFriendCount()
		{
			// A null list counts as zero friends, so the limit check in AddFriend still works.
			if(m_friendList != null)
				return m_friendList.Count;

			Debug.LogError("friend list is null!");
			return 0;
		}

		/// <summary>
		/// Callers get a new list and can change it without touching the cached one; the Friend
		/// objects inside are shared.
		/// </summary>
		public List<Hydra.Models.Friend> GetFriendsCopy()
		{
			return new List<Hydra.Models.Friend>(m_friendList);
		}

		public List<Hydra.Models.Identity> GetIdentitiesCopy()
		{
			return new List<Hydra.Models.Identity>(m_requestIdentities);
		}

		public List<OpponentInfo> GetOpponentsCopy()
		{
			return new List<OpponentInfo>(m_opponentList);
		}

		public void InitializeFriends(Hydra.Client.HydraRequestHandler handler)
		{
			// Resetting the time here makes shouldRefresh false for the next m_refreshRate
			// seconds.
			m_lastRefresh = DateTime.Now;
			
			if(!AccountManager.isAccountAvailable)
			{
				Debug.LogWarning("Not logged in to Hydra.");
				// Without a login the handler is called with a null request, so handlers must
				// accept null.
				if(handler != null)
					handler(null);
				
				return;
			}
			
			Hydra.Client.Instance.MyAccount.LoadFriends(handler);
		}

		public int GetOpponentIndex(string uniqueId)
		{
			for(int i = 0; i < m_opponentList.Count; i++)
			{
				// Exact, case-sensitive match on the unique name; -1 means not found.
				if(m_opponentList[i].m_uniqueName == uniqueId)
				{
					return i;
				}
			}

			return -1;
		}

		public class OpponentInfo
		{
			public string m_uniqueName;
			public string m_shortName;
			public string m_avatarId;
			/// <summary>
			/// Scores are kept as strings because they go into and come back from the profile
			/// string unchanged.
			/// </summary>
			public string m_oponentScore;
			public string m_playerScore;

			public OpponentInfo()
			{

			}

			public OpponentInfo(string uniqueId, string shortName, string avatarId, string opponentScore, string playerScore)
			{
				m_uniqueName = uniqueId;
				m_shortName = shortName;
				m_avatarId = avatarId;
				m_oponentScore = opponentScore;
				m_playerScore = playerScore;
			}
		}

		public string OpponentsToString()
		{
			string ret = string.Empty;

			foreach(OpponentInfo i in m_opponentList)
			{
				// One opponent with fields a, b, c, 3 and 1 becomes "a+b+c+3+1|"; every record,
				// including the last, ends with the separator.
				ret += i.m_uniqueName + FIELD_SEPARATOR + i.m_shortName + FIELD_SEPARATOR + i.m_avatarId + FIELD_SEPARATOR + i.m_oponentScore + FIELD_SEPARATOR + i.m_playerScore;
				ret += USER_SEPARATOR;
			}

			return ret;
		}

		public void StringToOpponents(string list)
		{
			string[] users = list.Split(USER_SEPARATOR);
			List<OpponentInfo> opponents = new List<OpponentInfo>();

			foreach(var u in users)
			{
				// The separator after the last record leaves an empty string at the end of the
				// split array, which is skipped here.
				if(string.IsNullOrEmpty(u))
					continue;

				string[] fields = u.Split(FIELD_SEPARATOR);
				// Any record that does not split into exactly five fields is dropped without a
				// warning.
				if(fields.Length == 5)
				{
					OpponentInfo opp = new OpponentInfo(fields[0], fields[1], fields[2], fields[3], fields[4]);
					opponents.Add(opp);
				}
			}

			// Replaces the whole list, so an empty or unreadable profile string leaves no recent
			// opponents.
			m_opponentList = opponents;
		}

		private void LoadFriendsReponseHandler(Hydra.Request request)
		{
			if(!request.HasError())
			{
				UpdateFriends();
			} else
			{
				// On failure the init callback still runs, so Initialize callers are not left
				// waiting.
				Debug.LogWarning(request.HydraErrorCode.ToString());
				if(m_initCallback != null)
				{
					m_initCallback();
					m_initCallback = null;
				}
			}
		}

		FriendValueEditArgs m_valueEditArgs = null;

		private Action m_initCallback = null;
	}

	public class FriendValueEditArgs
	{ //used for adding/removal friends in the friend list
		/// <summary>
		/// The friend's username to add or remove; AddFriend validates its length and blankness.
		/// </summary>
		public string value { get; set; }
		public FriendValueEditHandler onListFull { get; set; }
		public FriendValueEditHandler onValueBlank { get; set; }
		public FriendValueEditHandler onValueTooShort { get; set; }
		public FriendValueEditHandler onValueTooLong { get; set; }
		public FriendValueEditHandler onResultFailure { get; set; }
		public FriendValueEditHandler onResultSuccess { get; set; }
	}
}
