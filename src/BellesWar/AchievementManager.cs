/*
 * Achievements. Initialize loads the definitions (AchievementConfig) and the times of the recent
 * wins. Progress lives on the game server, which computes it from each account's saved profile:
 * once the account has logged in, the definitions are declared to the server (slug, the key path
 * of the stat that counts, threshold) and the registered user's progress is loaded; after every
 * profile save it is loaded again; an achievement that became complete is announced on the
 * AchievementPanel given to Init, and one that unlocks an avatar is kept for the results screen.
 * Other accounts' progress is fetched on request and cached (top marshals). Wins are timed for
 * the hourly achievement (HOURLY_WINS holds the most wins within one hour).
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsatia;
using HydraClient = AgoraGames.Hydra.Models.Client;
using HydraAchievement = AgoraGames.Hydra.Models.Achievement;
using HydraProgress = AgoraGames.Hydra.Models.AchievementProgress;

namespace BellesWar
{
	public class AchievementManager : AppManagerBase<AchievementManager>
	{
		private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
		private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
		private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.LOG;

		private const string WIN_TIMES_KEY = "AchievementManager.WinTimes";
		private const char WIN_TIMES_SEPARATOR = ',';
		private static readonly TimeSpan HOURLY_WINDOW = TimeSpan.FromHours(1);
		private const string UNLOCKED_TEXT = "Feat Earned: ";

		#region Items
		// one achievement of one account
		private class UserItem : AchievementItem
		{
			private Achievement m_data;
			private Texture2D m_hiddenIcon;

			public UserItem(Achievement data, Texture2D hiddenIcon, float progress, bool complete, DateTime updated)
			{
				m_data = data;
				m_hiddenIcon = hiddenIcon;
				this.progress = Mathf.Clamp01(progress);
				this.complete = complete;
				this.updated = updated;
			}

			public string id { get { return m_data.m_ID; } }
			public string title { get { return m_data.m_title; } }
			public string unearnedText { get { return m_data.m_preEarnedDescription; } }
			public string earnedText { get { return m_data.m_earnedDescription; } }
			public Texture2D icon { get { return m_data.m_icon; } }
			public Texture2D iconHidden { get { return m_data.m_hidden ? m_hiddenIcon : null; } }
			public bool hidden { get { return m_data.m_hidden; } }
			public int threshold { get { return m_data.m_threshold; } }
			public int objectiveTier { get { return m_data.m_objectiveTier; } }
			public float progress { get; private set; }
			public bool complete { get; private set; }
			public DateTime updated { get; private set; }
		}

		// one account's achievements, in the order of the definitions
		private class User : AchievementUser
		{
			private List<UserItem> m_items = new List<UserItem>();
			private Dictionary<string, UserItem> m_itemsById = new Dictionary<string, UserItem>();

			public User(string accountId)
			{
				this.accountId = accountId;
			}

			public string accountId { get; private set; }
			public int itemCount { get { return m_items.Count; } }

			public void Add(UserItem item)
			{
				m_items.Add(item);
				m_itemsById[item.id] = item;
			}

			public AchievementItem GetItemIndex(int index)
			{
				if (index < 0 || index >= m_items.Count)
				{
					throw new ArgumentOutOfRangeException("index", index, "Achievement index out of range");
				}
				return m_items[index];
			}

			public AchievementItem GetItemId(string id)
			{
				UserItem item;
				return (id != null && m_itemsById.TryGetValue(id, out item)) ? item : null;
			}

			public AchievementItem GetLatestUnlockedAchievement()
			{
				UserItem latest = null;
				foreach (UserItem item in m_items)
				{
					if (item.complete && (latest == null || item.updated > latest.updated))
					{
						latest = item;
					}
				}
				return latest;
			}

			public bool IsComplete(string id)
			{
				UserItem item;
				return id != null && m_itemsById.TryGetValue(id, out item) && item.complete;
			}
		}
		#endregion

		private List<Achievement> m_achievements = new List<Achievement>();
		private Dictionary<string, ProfileEnum> m_stats = new Dictionary<string, ProfileEnum>();
		private Dictionary<string, Achievement> m_achievementsById = new Dictionary<string, Achievement>();
		private Texture2D m_hiddenIcon;

		private AchievementPanel m_achievementPanel;
		private User m_registeredUser;
		private Dictionary<string, User> m_cachedUsers = new Dictionary<string, User>();
		private List<AchievementItem> m_avatarUnlocksThisGame = new List<AchievementItem>();
		private List<DateTime> m_winTimes = new List<DateTime>();
		private int m_registeredRequest;

		public AchievementManager() : base(DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT)
		{
		}

		#region Initialization
		public void Initialize(CoroutineTracker tracker, object parameter, CoroutineManager.Callback callback)
		{
			CoroutineManager.instance.AddCoroutineCallback(tracker, parameter, 0, new CoroutineManager.Iterator(LoadAchievements), callback);
		}

		private IEnumerator LoadAchievements(CoroutineIterator iterator)
		{
			m_achievements.Clear();
			m_achievementsById.Clear();
			m_stats.Clear();

			AchievementConfig config = ConfigManager.instance.GetConfig<AchievementConfig>(AchievementConfig.AssetInfo());
			if (config == null)
			{
				m_debug.LogError("Achievement config missing");
				iterator.SetFailure();
				yield break;
			}

			m_hiddenIcon = config.m_hiddenIcon;
			foreach (AchievementConfig.Entry entry in config.m_achievements)
			{
				Achievement achievement = entry.m_achievement;
				if (achievement == null || string.IsNullOrEmpty(achievement.m_ID) || m_achievementsById.ContainsKey(achievement.m_ID))
				{
					m_debug.LogError("Achievement id missing or repeated: '" + (achievement == null ? null : achievement.m_ID) + "'");
					continue;
				}
				Achievement copy = achievement.DeepCopy();
				m_achievements.Add(copy);
				m_achievementsById.Add(copy.m_ID, copy);
				m_stats.Add(copy.m_ID, entry.m_stat);
			}

			LoadWinTimes();
			yield return null;
		}

		// the panel that announces achievements in the current scene
		public void Init(AchievementPanel panel)
		{
			// PanelManager.Attach has already initialized it
			m_achievementPanel = panel;
		}

		public AchievementPanel AchievementPanel { get { return m_achievementPanel; } }
		#endregion

		#region Definitions
		public Achievement GetAchievementByID(string id)
		{
			Achievement achievement;
			if (id != null && m_achievementsById.TryGetValue(id, out achievement))
			{
				return achievement;
			}
			m_debug.LogWarning("Unknown achievement: " + id);
			return null;
		}
		#endregion

		#region Registered user
		// null until the account has logged in to the server and its progress has come back
		public AchievementUser registeredUser { get { return m_registeredUser; } }

		public bool IsAchievementComplete(string id)
		{
			return m_registeredUser != null && m_registeredUser.IsComplete(id);
		}

		// loads the logged-in account's progress; with announce set, achievements completed since
		// the last load are announced and the avatar unlocks kept for the results screen
		public void LoadRegisteredUser(string accountId, bool announce, Action<bool> callback)
		{
			int request = ++m_registeredRequest;
			if (string.IsNullOrEmpty(accountId))
			{
				m_registeredUser = null;
				if (callback != null) { callback(false); }
				return;
			}

			LoadUser(accountId, (User user) =>
			{
				if (request != m_registeredRequest)
				{
					// a newer load (or a logout) replaced this one
					if (callback != null) { callback(false); }
					return;
				}
				if (user != null)
				{
					User previous = m_registeredUser;
					m_registeredUser = user;
					if (announce && previous != null && previous.accountId == user.accountId)
					{
						AnnounceNewlyCompleted(previous, user);
					}
				}
				if (callback != null) { callback(user != null); }
			});
		}

		// the account logged out or switched: forget its progress
		public void ClearRegisteredUser()
		{
			m_registeredRequest++;
			m_registeredUser = null;
			m_avatarUnlocksThisGame.Clear();
		}

		public AchievementItem GetRegisteredRandomObjective()
		{
			if (m_registeredUser == null)
			{
				return null;
			}
			List<AchievementItem> open = new List<AchievementItem>();
			for (int index = 0; index < m_registeredUser.itemCount; index++)
			{
				AchievementItem item = m_registeredUser.GetItemIndex(index);
				if (!item.complete && !item.hidden)
				{
					open.Add(item);
				}
			}
			return (open.Count > 0) ? open[UnityEngine.Random.Range(0, open.Count)] : null;
		}

		private void AnnounceNewlyCompleted(User previous, User current)
		{
			for (int index = 0; index < current.itemCount; index++)
			{
				AchievementItem item = current.GetItemIndex(index);
				if (!item.complete || previous.IsComplete(item.id))
				{
					continue;
				}

				m_debug.Log("Achievement completed: " + item.id);
				if (m_achievementPanel != null)
				{
					m_achievementPanel.DisplayAchievement(item.icon, UNLOCKED_TEXT + item.title);
				}
				// an avatar earned in a match (game or results scene) is offered on the results screen
				if (Application.loadedLevel >= (int)SceneIdentifiers.GAME_PLAY_SCENE && AvatarManager.instance.GetAvatarByAchievement(item.id) != null)
				{
					m_avatarUnlocksThisGame.Add(item);
				}
			}
		}
		#endregion

		#region Avatar unlocks
		public List<AchievementItem> AvatarAchievementsUnlockedThisGame { get { return m_avatarUnlocksThisGame; } }

		public AchievementItem PopLatestAvatarAchievementThisGame()
		{
			int last = m_avatarUnlocksThisGame.Count - 1;
			if (last < 0)
			{
				return null;
			}
			AchievementItem item = m_avatarUnlocksThisGame[last];
			m_avatarUnlocksThisGame.RemoveAt(last);
			return item;
		}

		public void ClearLatestAvatarUnlocks()
		{
			m_avatarUnlocksThisGame.Clear();
		}
		#endregion

		#region Other accounts
		public void CacheUserAccount(CoroutineTracker tracker, string accountId, CoroutineManager.Callback callback)
		{
			CoroutineManager.instance.AddCoroutineCallback(tracker, accountId, 0, new CoroutineManager.Iterator(CacheUser), callback);
		}

		private IEnumerator CacheUser(CoroutineIterator iterator)
		{
			string accountId = iterator.parameter as string;
			if (string.IsNullOrEmpty(accountId))
			{
				iterator.SetFailure();
				yield break;
			}

			bool done = false;
			User loaded = null;
			LoadUser(accountId, (User user) =>
			{
				loaded = user;
				done = true;
			});
			while (!done)
			{
				yield return null;
			}

			if (loaded == null)
			{
				iterator.SetFailure();
				yield break;
			}
			m_cachedUsers[accountId] = loaded;
		}

		// never null: an account not (yet) cached has no achievements
		public AchievementUser GetCachedUserAccount(string accountId)
		{
			User user;
			if (accountId != null && m_cachedUsers.TryGetValue(accountId, out user))
			{
				return user;
			}
			if (m_registeredUser != null && m_registeredUser.accountId == accountId)
			{
				return m_registeredUser;
			}
			return new User(accountId);
		}
		#endregion

		#region Server
		// declares the definitions to the server (again after each login: it keeps them by slug)
		public void DefineOnServer(Action<bool> callback)
		{
			List<HydraAchievement> definitions = new List<HydraAchievement>();
			foreach (Achievement achievement in m_achievements)
			{
				ProfileEnum stat = m_stats[achievement.m_ID];
				string keyPath = (stat == ProfileEnum.NONE) ? string.Empty : ProfileManager.instance.GetKeyString(stat);
				if (string.IsNullOrEmpty(keyPath))
				{
					m_debug.LogError("Achievement stat missing: " + achievement.m_ID);
					continue;
				}
				definitions.Add(new HydraAchievement(achievement.m_ID, achievement.m_title, keyPath, achievement.m_threshold));
			}

			HydraClient.Instance.Achievements.Define(definitions, (AgoraGames.Hydra.Request request) =>
			{
				if (request.HasError())
				{
					m_debug.LogWarning("Achievement definitions not accepted: " + request.ErrorMessage);
				}
				if (callback != null) { callback(!request.HasError()); }
			});
		}

		// asks the server for the account's progress; answers null on error
		private void LoadUser(string accountId, Action<User> done)
		{
			HydraClient.Instance.Achievements.Progress(accountId, (List<HydraProgress> progress, AgoraGames.Hydra.Request request) =>
			{
				if (request.HasError())
				{
					m_debug.LogWarning("Achievement progress of " + accountId + " failed: " + request.ErrorMessage);
					done(null);
					return;
				}

				Dictionary<string, HydraProgress> bySlug = new Dictionary<string, HydraProgress>();
				foreach (HydraProgress item in progress)
				{
					bySlug[item.Slug] = item;
				}

				// an achievement's time is when this client first saw it complete
				User previous = (m_registeredUser != null && m_registeredUser.accountId == accountId) ? m_registeredUser : null;
				User user = new User(accountId);
				foreach (Achievement achievement in m_achievements)
				{
					HydraProgress item;
					bool known = bySlug.TryGetValue(achievement.m_ID, out item);
					bool complete = known && item.Complete;
					DateTime updated = DateTime.UtcNow;
					AchievementItem before = (previous != null) ? previous.GetItemId(achievement.m_ID) : null;
					if (before != null && before.complete == complete)
					{
						updated = before.updated;
					}
					user.Add(new UserItem(achievement, m_hiddenIcon, known ? item.Progress : 0f, complete, updated));
				}
				done(user);
			});
		}
		#endregion

		#region Hourly wins
		public void AddWinTime()
		{
			m_winTimes.Add(DateTime.UtcNow);
			PruneWinTimes();
			SaveWinTimes();
			ProfileManager.instance.LargerInt(ProfileEnum.HOURLY_WINS, m_winTimes.Count);
		}

		// wins within the last hour, and the time of the first of them (the window's start)
		public void GetHourlyProgress(Achievement achievement, AchievementItem item, out DateTime next, out int count)
		{
			PruneWinTimes();
			count = m_winTimes.Count;
			next = (count > 0) ? m_winTimes[0] : DateTime.UtcNow;
			if (achievement != null && achievement.m_threshold > 0)
			{
				count = Mathf.Min(count, achievement.m_threshold);
			}
		}

		private void PruneWinTimes()
		{
			DateTime start = DateTime.UtcNow - HOURLY_WINDOW;
			m_winTimes.RemoveAll(time => time < start);
			m_winTimes.Sort();
		}

		private void LoadWinTimes()
		{
			m_winTimes.Clear();
			string savedWinTimes = PlayerPrefs.GetString(WIN_TIMES_KEY);
			if (!string.IsNullOrEmpty(savedWinTimes))
			{
				foreach (string part in savedWinTimes.Split(WIN_TIMES_SEPARATOR))
				{
					long binary;
					if (long.TryParse(part, out binary))
					{
						m_winTimes.Add(DateTime.FromBinary(binary));
					}
				}
			}
			PruneWinTimes();
		}

		private void SaveWinTimes()
		{
			string[] parts = new string[m_winTimes.Count];
			for (int index = 0; index < m_winTimes.Count; index++)
			{
				parts[index] = m_winTimes[index].ToBinary().ToString();
			}
			PlayerPrefs.SetString(WIN_TIMES_KEY, string.Join(WIN_TIMES_SEPARATOR.ToString(), parts));
		}
		#endregion
	}
}
