/*
 * Downloads, caches and serves game leaderboards, and posts match results and contest enrollment
 * to a web service. A full download starts only for an authorized account: it fills a fresh load
 * dictionary through six child coroutines, then makes that dictionary the cache that readers use.
 * Hydra boards are fetched directly and polled until their callback fires. Posse and contest
 * boards come through web requests whose handlers add their entries when the response arrives.
 * Every board becomes a BoardCache, which keeps rows in server order and indexes them by account
 * id. The report and enrollment calls build query-string URLs on the shared base URL and send them
 * through one WebRequestHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BellesWar;
using UnityEngine;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Services;
using Newtonsoft.Json;

using Pelsatia;

/// <summary>
/// Lazily created singleton; the private constructor means Instance is the only way to obtain the
/// manager.
/// </summary>
public class LeaderboardManager : LeaderboardInterface {
    private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.ERRORS;
    private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
    private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

    // Slug names from hydra
    // http://docs.hydra.gg/docs/rest/leaderboards/show.html
    private const string HYDRA_SLUG_HIGHSCORE = "high-score";
    /// <summary>
    /// The marshal slug serves three requests: the top-marshals list, the board around the player,
    /// and the parameterless request from UpdateUserCount.
    /// </summary>
    private const string HYDRA_SLUG_MARSHAL = "marshal-rating2";
    private const string HYDRA_SLUG_CONTEST = "dialy-hs-test-02";

    ////////////////////////////////
    // WebService Leaderboard
    private const int REQUEST_TIMEOUT = 10000;
    /// <summary>
    /// Appended to posseBaseUrl; it ends in '?' so the first key=value pair can follow directly.
    /// </summary>
    private const string LEADERBOARD_WEB_FILE = "bw_839_ticket.php?";

    /// <summary>
    /// Used in two places: it caps how many marshal accounts get achievements cached, and it is the
    /// longest name a BoardItem keeps before substituting a placeholder.
    /// </summary>
    private const int MARSHAL_ACHIEVEMENT_MAXIMUM = 13;

    static LeaderboardManager instance;
    public static LeaderboardManager Instance {
        get {
            if(instance == null) {
                instance = new LeaderboardManager();
            }
            return instance;
        }
    }

    public LeaderboardManagerState state;
    /// <summary>
    /// Invoked after every contest population, whether it came from RefreshContestLeaderboard or
    /// from a full download, and it stays set after a refresh.
    /// </summary>
    Action m_contestListCallback;
    string userAccountID;
    /// <summary>
    /// Readers only see m_leaderboardCache, while downloads write into m_leaderboardLoad, so the
    /// old boards stay readable until a download completes. The load dictionary is null until the
    /// first download begins.
    /// </summary>
    Dictionary<LeaderboardType, BoardCache> m_leaderboardCache;
    Dictionary<LeaderboardType, BoardCache> m_leaderboardLoad;
    /// <summary>
    /// Blocks a second DownloadLeaderboards from starting while one is still collecting results.
    /// </summary>
    bool m_downloading;
    DebugFilter m_debug;
    WebRequestHelper webRequesthelper = new WebRequestHelper();

    LeaderboardManager() {
        m_debug = new DebugFilter(this, DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION, DebugFilter.Output.UI_LOG, "|");
        m_leaderboardCache = new Dictionary<LeaderboardType, BoardCache>();
        m_leaderboardLoad = null;
    }

    /// <summary>
    /// Schedules DownloadLeaderboards with the account state as its coroutine parameter; the
    /// coroutine manager runs the callback when it finishes.
    /// </summary>
    public void Initialize(CoroutineTracker tracker, AccountStateEnum state, CoroutineManager.Callback callback) {
        AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, state, DownloadLeaderboards, callback);
    }

    IEnumerator DownloadLeaderboards(CoroutineIterator iterator) {
        AccountStateEnum state = (AccountStateEnum)iterator.parameter;

        // An overlapping or offline call logs a message, yields once and ends without touching
        // either dictionary.
        if(!m_downloading) {
            if(state == AccountStateEnum.AUTHORIZED) {
                m_downloading = true;
                // A new dictionary per download, so results from this pass never mix with the
                // board set being read.
                m_leaderboardLoad = new Dictionary<LeaderboardType, BoardCache>();

                // All six requests share one tracker so the wait below covers the whole batch.
                CoroutineTracker childTracker = iterator.childOrNewTracker;
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(childTracker, LeaderboardType.HIGH_SCORE_ALL_TIME, RequestLeaderboard);
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(childTracker, LeaderboardType.TOP_13_MARSHALS, RequestLeaderboard);
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(childTracker, LeaderboardType.USER_HIGH_SCORE, RequestLeaderboard);
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(childTracker, LeaderboardType.USER_MARSHAL_RATING, RequestLeaderboard);
                // The posse and contest coroutines only start a web request and return; their
                // handlers add the board entry when the response arrives.
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(childTracker, LeaderboardType.TOP_13_POSSES, RequestPosseLeaderboard);
                AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(childTracker, LeaderboardType.TOP_13_CONTEST, RequestContestLeaderboard);

                while(childTracker.isBusy) {
                    yield return null;
                }
                // There can be null entries in the dictionary (LeaderboardCache)
                // for leaderboards that were not downloaded

                m_debug.Log("Set cache to loaded leaderboards.");
                // The load dictionary object itself becomes the cache, so handlers that write into
                // m_leaderboardLoad afterwards also change what GetLeaderboard returns, until the
                // next download replaces m_leaderboardLoad.
                m_leaderboardCache = m_leaderboardLoad;
                m_downloading = false;
            } else {
                m_debug.LogError("Cannot request leaderboards offline.");
                yield return null;
            }
        } else {
            m_debug.LogWarning("Request in progress.");
            yield return null;
        }
    }

    /// <summary>
    /// Gets its own tracker and fetches only the contest board. The handler writes into
    /// m_leaderboardLoad, so a download must have started before this is called. After a completed
    /// download that dictionary is also the cache, so the refreshed board is visible right away.
    /// </summary>
    public void RefreshContestLeaderboard(Action callback) {
        CoroutineTracker tracker = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
        m_contestListCallback = callback;
        AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(tracker, LeaderboardType.TOP_13_CONTEST, RequestContestLeaderboard);
    }

    /// <summary>
    /// Passes a null parameter, which sends RequestLeaderboard down its uncached path. When the
    /// account is not authorized, nothing is scheduled and the callback never runs.
    /// </summary>
    public void UpdateUserCount(CoroutineTracker tracker, AccountStateEnum state, CoroutineManager.Callback callback) {
        if(state == AccountStateEnum.AUTHORIZED) {
            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, null, RequestLeaderboard, callback);
        } else {
            m_debug.LogError("Cannot request user count offline.");
        }
    }




    /// <summary>
    /// Both values are 0 in three cases: the account is not authorized, the board is missing, or
    /// the account has no row on it. The rating is the float score truncated, e.g. 1532.8 gives
    /// 1532.
    /// </summary>
    public void GetMyMarshalData(out int rank, out int rating) {
        if(AccountManager.instance.state == AccountStateEnum.AUTHORIZED) {
            BoardCache cache;
            m_leaderboardCache.TryGetValue(LeaderboardType.USER_MARSHAL_RATING, out cache);
            LeaderboardItem item = (cache == null) ? null : cache.GetItemByAccountId(AgoraGames.Hydra.Client.Instance.MyAccount.Id);
            rank = (item == null) ? 0 : item.rank;
            rating = (item == null) ? 0 : (int)item.score;
        } else {
            rank = 0;
            rating = 0;
        }
    }

    /// <summary>
    /// Same lookup as GetMyMarshalData but on the user high-score board; a score of 980.6 becomes
    /// 980.
    /// </summary>
    public void GetMyOverallData(out int rank, out int score) {
        if(AccountManager.instance.state == AccountStateEnum.AUTHORIZED) {
            BoardCache cache;
            m_leaderboardCache.TryGetValue(LeaderboardType.USER_HIGH_SCORE, out cache);
            LeaderboardItem item = (cache == null) ? null : cache.GetItemByAccountId(AgoraGames.Hydra.Client.Instance.MyAccount.Id);
            rank = (item == null) ? 0 : item.rank;
            score = (item == null) ? 0 : (int)item.score;
        } else {
            rank = 0;
            score = 0;
        }
    }

    /// <summary>
    /// Returns null only when the type was never stored. A failed Hydra request still stores an
    /// empty board.
    /// </summary>
    public LeaderboardCache GetLeaderboard(LeaderboardType leaderboard) {
        return m_leaderboardCache.ContainsKey(leaderboard) ? m_leaderboardCache[leaderboard] : null;
    }

    /// <summary>
    /// Copies the stats into their leaderboard profile keys and saves before scheduling the
    /// download. It passes the current state, which is authorized on this branch.
    /// </summary>
    public void UpdateLeaderboards() {
        if(AccountManager.instance.state == AccountStateEnum.AUTHORIZED) {
            int highScore = ProfileManager.instance.GetInt(ProfileEnum.HIGHEST_SCORE);
            ProfileManager.instance.SetInt(ProfileEnum.LEADER_HIGH_SCORE, highScore);

            int rating = ProfileManager.instance.GetInt(ProfileEnum.MARSHAL_RATING);
            // A rating of 0 or below leaves the previously stored leaderboard rating untouched.
            if(0 < rating) {
                ProfileManager.instance.SetInt(ProfileEnum.LEADER_MARSHAL_RATING, rating);
            }
            ProfileManager.instance.Save();

            AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(null, AccountManager.instance.state, DownloadLeaderboards);

        } else {
            m_debug.LogWarning("Cannot update leaderboards offline.");
        }
    }

    ///////////////////////////////////////////////////
    // PROPERTIES
    string posseBaseUrl {
        // Base address for both the contest request and every LeaderboardRequestHelper call.
        get {
            return AppManager.instance.baseUrl;
        }
    }

    string hydraUsername {
        get {
            return AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName;
        }
    }

    string hydraId {
        get {
            return AgoraGames.Hydra.Client.Instance.MyAccount.Id;
        }
    }

	public string m_contestEmail = string.Empty;
 	/// <summary>
 	/// Stays false until a contest response has been deserialized into m_contestLeaderboardData.
 	/// </summary>
 	public bool contestLeaderboardActive {
        get {
            return m_contestLeaderboardData != null ? m_contestLeaderboardData.active : false;
        }
    }

	public ContestLeaderboardData contestLeaderboardData {
		get {
			return m_contestLeaderboardData;
		}
	}

	private ContestLeaderboardData m_contestLeaderboardData;

	/// <summary>
	/// Target of JSON deserialization for the contest response. The top-level fields describe the
	/// current player, and leaders holds the ranked rows; BoardCache appends the player when they
	/// are not among the leaders.
	/// </summary>
	public class ContestLeaderboardData {
		public int rank;
		public int count;
		public string avatar;
		public int score;
		public string name;
		public string type;
		public string lbname;
		public string lbslug;
		public bool active;
		public int hours;
		public string contestEnd;
		public string contestDescription;
		/// <summary>
		/// If the response has no leaders key, the list stays empty instead of null.
		/// </summary>
		public List<PlayerData> leaders = new List<PlayerData>();
	}

	public class PlayerData
	{
		public string leadername;
		public string type;
		public int rank;
		public int count;
		public string avatar;
		public int score;

		/// <summary>
		/// Only leadername, avatar, rank and score are set; type and count keep their defaults.
		/// </summary>
		public PlayerData( string _leaderName, string _avatar, int _rank, int _score)
		{
			leadername = _leaderName;
			avatar = _avatar;
			rank = _rank;
			score = _score;
		}
	}

	public class LeaderboardRequestParameters
	{
		public string url { get; private set; }
		/// <summary>
		/// url has a private setter, so it is fixed once the constructor runs.
		/// </summary>
		public LeaderboardRequestParameters(string _url)
		{
			url = _url;
		}
	}

	#region REQUEST REQUESTS

	#region POSSE
	/// <summary>
	/// Hands the request to PosseManager and yields once; the board entry is added later by
	/// PosseLeaderboardRequestHandler.
	/// </summary>
	IEnumerator RequestPosseLeaderboard(CoroutineIterator routine) {
		PosseManager.instance.GetLeaderboard(PosseLeaderboardRequestHandler);

		yield return null;
	}

	IEnumerator RequestContestLeaderboard(CoroutineIterator routine)
	{
		string url = posseBaseUrl + LEADERBOARD_WEB_FILE;
		// The user name is URL-escaped. Unlike LeaderboardRequestHelper, this URL carries no
		// account id or token.
		url += string.Format("action={0}&HydraName={1}", "GetLeaderboard", WWW.EscapeURL(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName));

		webRequesthelper.Request(url, ContestLeaderboardRequestHandler);
		yield return null;
	}

	void PosseLeaderboardRequestHandler(string response) {
		// A null deserialization result makes PopulatePosseList store an empty posse board.
		PosseManager.PosseRankingData posseRankingData = JsonConvert.DeserializeObject<PosseManager.PosseRankingData>(response);
		PopulatePosseList(posseRankingData);
	}
	void ContestLeaderboardRequestHandler(string response) {
		// Stored before populating, so contestLeaderboardActive and contestLeaderboardData always
		// reflect the latest response.
		m_contestLeaderboardData = JsonConvert.DeserializeObject<ContestLeaderboardData>(response);
		PopulateContestList(m_contestLeaderboardData);
	}

	void PopulateContestList(ContestLeaderboardData rankingData) {
		BoardCache cache;
		if(rankingData != null) {
			cache = new BoardCache(LeaderboardType.TOP_13_CONTEST, rankingData);
		} else {
			m_debug.LogError("Empty contest ranking data");
			cache = new BoardCache(LeaderboardType.TOP_13_CONTEST);
		}


		// Insert-or-replace, because repeated refreshes write the same contest key.
		if(m_leaderboardLoad.ContainsKey(cache.id)) {
			m_leaderboardLoad[cache.id] = cache;
		} else {
			m_leaderboardLoad.Add(cache.id, cache);
		}

		if(m_contestListCallback != null)
			m_contestListCallback();
	}

	void PopulatePosseList(PosseManager.PosseRankingData rankingData) {
		BoardCache cache;
		if(rankingData != null) {
			cache = new BoardCache(LeaderboardType.TOP_13_POSSES, rankingData.posses);
		} else {
			m_debug.LogError("Empty posse ranking data");
			cache = new BoardCache(LeaderboardType.TOP_13_POSSES);
		}

		// Adds rather than replaces; each download creates a fresh load dictionary, so the posse
		// key is new there.
		m_leaderboardLoad.Add(cache.id, cache);
	}

	#endregion
	#region HYDRA REQUESTS
	/// <summary>
	/// The parameter selects the Hydra slug, the extra profile fields, and whether the board is
	/// centered on the player. The coroutine then polls until the Hydra callback delivers entries,
	/// and finally caches them.
	/// </summary>
	IEnumerator RequestLeaderboard(CoroutineIterator routine) {
		LeaderboardOptions options = new LeaderboardOptions();
		List<string> fields = new List<string>();
		string slug = null;
		bool user = false;
		// Used only when the parameter is null; nothing is cached in that case.
		LeaderboardType id = LeaderboardType.HIGH_SCORE_ALL_TIME;

		if(routine.parameter != null) {
			id = (LeaderboardType)routine.parameter;
			switch(id) {
			case LeaderboardType.HIGH_SCORE_ALL_TIME:
				slug = HYDRA_SLUG_HIGHSCORE;
				break;
			case LeaderboardType.TOP_13_MARSHALS:
				slug = HYDRA_SLUG_MARSHAL;
				// Asking for these profile keys lets BoardItem extract per-player stats that its
				// Get methods can return.
				fields.Add(ProfileManager.instance.GetKeyString(ProfileEnum.WINS));
				fields.Add(ProfileManager.instance.GetKeyString(ProfileEnum.USED_GUN));
				fields.Add(ProfileManager.instance.GetKeyString(ProfileEnum.USED_KNIFE));
				fields.Add(ProfileManager.instance.GetKeyString(ProfileEnum.MARSHAL_RATING));
				break;
			case LeaderboardType.USER_HIGH_SCORE:
				slug = HYDRA_SLUG_HIGHSCORE;
				user = true;
				break;
			case LeaderboardType.USER_MARSHAL_RATING:
				slug = HYDRA_SLUG_MARSHAL;
				user = true;
				break;

			// This case uses Show even though user is set. DownloadLeaderboards sends the contest
			// type to RequestContestLeaderboard instead.
			case LeaderboardType.TOP_13_CONTEST:
				slug = HYDRA_SLUG_CONTEST;
				user = true;
				break;
			default:
				m_debug.LogError("Unexpected leaderboard: " + id.ToString());
				break;
			}
		} else {
			slug = HYDRA_SLUG_MARSHAL;
			// Page -1 for the parameterless request; no extra fields are added.
			options.SetPage(-1);
		}
		if(options != null)
			options.SetFields(fields);

		List<LeaderboardEntry> entries = null;
		Request request = null;
		if(slug != null) {
			// User boards other than the contest use AroundMe, so the list includes the player's
			// own row for the GetMy methods to find.
			if(user) {
				if (id == LeaderboardType.TOP_13_CONTEST)
				{
					Client.Instance.Leaderboards.Show(slug, options,
					(List<LeaderboardEntry> callEntries, Request callRequest) => {
						entries = callEntries;
						request = callRequest;
					});
				}
				else
				{
					Client.Instance.Leaderboards.AroundMe(slug, options,
					(List<LeaderboardEntry> callEntries, Request callRequest) => {
						entries = callEntries;
						request = callRequest;
					});
				}
			} else {
				Client.Instance.Leaderboards.Show(slug, options,
					(List<LeaderboardEntry> callEntries, Request callRequest) => {
						entries = callEntries;
						request = callRequest;
					});
			}
		}

		// Yields one frame at a time until the Hydra callback has run.
		while(request == null) {
			yield return null;
		}

		// Caching
		if(routine.parameter != null) {
			BoardCache cache;
			if(!request.HasError()) {
				m_debug.Log("Cache leaderboard: " + slug);
				cache = new BoardCache(id, entries);

				// Load Marshal achievements
				if(id == LeaderboardType.TOP_13_MARSHALS) {
					m_debug.Log("Request Marshal achievements: " + slug);
					// 13 is max number of Marshals
					for(int index = 0; index < MARSHAL_ACHIEVEMENT_MAXIMUM && index < cache.itemCount; index++) {
						string accountId = cache.GetItemIndex(index).accountId;
						AchievementManager.instance.CacheUserAccount(routine.tracker, accountId,
						                                    (CoroutineInterface tracker) => {  } );
					}
				}
			} else {
				m_debug.LogWarning("Leaderboard failed: " + slug);
				// Failure stores an empty board instead of leaving the key out. The cast picks the
				// Hydra constructor; a bare null would match three overloads.
				cache = new BoardCache(id, (List<LeaderboardEntry>)null);
			}
			m_leaderboardLoad.Add(cache.id, cache);
		} else if(!request.HasError()) {
            // marshal rating
			Debug.LogError(entries.Count);
        }
	}
	#endregion
	#endregion


	#region REPORT GAME RESULTS
	///////////////////////////////////////////////////
	// REPORT RESULTS
	public void ReportWin(int score) {
		// Only a win sends a score; ties and losses use the default of 0.
		AddGame("Win", score);
	}

	public void ReportTie() {
		AddGame("Tie");
	}

	public void ReportLoss() {
		AddGame("Loss");
	}

	// Requests to add game from webservice
	void AddGame (string gameResult, int score = 0)
	{
		if(AccountManager.isAccountAvailable) {
			// The string starts with '&' because it is appended after the token. The email is
			// URL-escaped; the avatar id is inserted as is.
			string parameter = string.Format(
							"&gameResult={0}" +
			                "&Avatar={1}" +
			                "&matchScore={2}" +
			                "&HydraEmail={3}",
			                gameResult, AccountManager.instance.avatarId, score.ToString(), WWW.EscapeURL(AccountManager.instance.GetHydraEmail()));

			// Requires an available account; otherwise no request is made.
			LeaderboardRequestHelper("AddGame", hydraUsername, hydraId, parameter, AddGameResponse, TimeoutMode.DISABLED);
		}

	}

	void AddGameResponse(string result) {
	}
	#endregion

	#region LEADERBOARD CACHE CLASS
	/// <summary>
	/// Rows are kept in an array in server order for index access, plus a dictionary by account id
	/// for lookup. Rows with an empty id are reachable only by index.
	/// </summary>
	class BoardCache : LeaderboardCache {
		LeaderboardType m_id;
		BoardItem[] m_items;
		Dictionary<string, BoardItem> m_accounts = new Dictionary<string, BoardItem>();

		public BoardCache(LeaderboardType id) {
			m_id = id;
			m_items = new BoardItem[0];
		}

		/// <summary>
		/// Copies the leaders, then appends the current player as a final row when no leader's
		/// stored name equals the top-level name. For example, 13 leaders without the player give
		/// 14 rows, the last built from the top-level rank and score. That appended row is not
		/// added to m_accounts.
		/// </summary>
		public BoardCache(LeaderboardType id, ContestLeaderboardData contestEntries)
		{
			m_id = id;
			if(contestEntries != null)
			{
				bool cachedContainsMe = false;
				// Copy into cache memory
				m_items = new BoardItem[contestEntries.leaders.Count];
				for(int index=0; index<contestEntries.leaders.Count; ++index) {
					BoardItem i = new BoardItem(contestEntries.leaders[index]);
					if (i.name == contestEntries.name)
					{
						cachedContainsMe = true;
					}
					m_items[index] = i;
					// For contest rows the account id is the leader name, so GetItemByAccountId
					// looks them up by name.
					if(!string.IsNullOrEmpty(i.accountId)) {
						m_accounts.Add(i.accountId, i);
					}
				}

				if (!cachedContainsMe)
				{
					BoardItem[] oldCache = m_items;
					m_items = new BoardItem[m_items.Length + 1];
					oldCache.CopyTo(m_items, 0);
					PlayerData data = new PlayerData(contestEntries.name, contestEntries.avatar, contestEntries.rank, contestEntries.score);
					BoardItem myData = new BoardItem(data);
					m_items[m_items.Length - 1] = myData;
				}
			}
			else
				m_items = new BoardItem[0];
		}

		public BoardCache(LeaderboardType id, List<LeaderboardEntry> hydraEntries) {
			m_id = id;
			if(hydraEntries != null) {
				// Copy into cache memory
				m_items = new BoardItem[hydraEntries.Count];
				for(int index=0; index<hydraEntries.Count; ++index) {
					BoardItem item = new BoardItem(hydraEntries[index]);
					m_items[index] = item;
					if(!string.IsNullOrEmpty(item.accountId)) {
						m_accounts.Add(item.accountId, item);
					}
				}
			} else {
				m_items = new BoardItem[0];
			}
		}

		/// <summary>
		/// The posse name is the key, and every row is added without an empty-id check.
		/// </summary>
		public BoardCache(LeaderboardType id, List<PosseManager.PosseRankingEntry> posses) {
			m_id = id;
			if(posses != null) {
				// Copy into cache memory
				m_items = new BoardItem[posses.Count];
				for(int index=0; index<posses.Count; ++index) {
					BoardItem item = new BoardItem(posses[index]);
					m_items[index] = item;

					m_accounts.Add(item.accountId, item);
				}
			} else {
				m_items = new BoardItem[0];
			}
		}

		public LeaderboardType id {
			get {
				return m_id;
			}
		}

		public int itemCount {
			get {
				return m_items.Length;
			}
		}

		public LeaderboardItem GetItemIndex(int index) {
			// Out-of-range indexes, including negative ones, return null instead of throwing.
			return (index >= 0 && index < m_items.Length) ? m_items[index] : null;
		}

		public LeaderboardItem GetItemByAccountId(string id) {
			// id must not be null, because Dictionary.ContainsKey throws on a null key.
			return m_accounts.ContainsKey(id) ? m_accounts[id] : null;
		}

		public class BoardItem : LeaderboardItem, ProfileGetInterface {
			string m_accountId;
			string m_name;
			string m_avatarId;
			int m_rank;
			float m_score;

			/// <summary>
			/// Only the Hydra constructor fills this. For contest and posse rows it stays null, so
			/// every Get method logs an error and returns its default.
			/// </summary>
			Dictionary<ProfileEnum, ProfileEntry> m_profile; // Only available after download from Hydra.

			// Hydra constructor
			public BoardItem(LeaderboardEntry hydraEntry) {
				if(hydraEntry != null) {
					m_accountId = hydraEntry.Profile.AccountId;
					string username = hydraEntry.Profile.Account.Identity.UserName;
					// A name longer than 13 characters, e.g. 14, is replaced with "Anonymous".
					m_name = (username.Length > MARSHAL_ACHIEVEMENT_MAXIMUM) ? "Anonymous" : username;
					m_avatarId = AccountManager.instance.DecodeIdentityAvatarId(hydraEntry.Profile.Account.Identity, string.Empty);
					m_rank = (int)hydraEntry.Rank;
					m_score = (float)hydraEntry.Score;

					// HACK: Gain access to Hydra profile data
					object profileData = null;
					Dictionary<object, object> data = null;
					// Reaches into the raw profile root for a "data" dictionary; when it is
					// missing or of another type, null is passed to ExtractProfileData.
					if(hydraEntry.Profile.RawRoot != null && hydraEntry.Profile.RawRoot.TryGetValue("data", out profileData)) {
						data = profileData as Dictionary<object, object>;
					}

					m_profile = ProfileManager.instance.ExtractProfileData(data);
				} else {
					Debug.LogWarning("null hydra entry");
					m_accountId = string.Empty;
					m_name = string.Empty;
					m_avatarId = string.Empty;
					m_rank = 0;
					m_score = 0;
					m_profile = null;
				}
			}

			public BoardItem(PlayerData entry)
			{
				if(entry != null) {
					m_accountId = entry.leadername;
					// Contest names longer than 13 characters display as "Player", but the full
					// name is still the account id.
					m_name =  (entry.leadername.Length > MARSHAL_ACHIEVEMENT_MAXIMUM) ? "Player" : entry.leadername;
					m_avatarId = entry.avatar;
					m_rank = entry.rank;
					m_score = entry.score;
				} else {
					Debug.LogWarning("null entry");
					m_accountId = string.Empty;
					m_name = string.Empty;
					m_avatarId = string.Empty;
					m_rank = 0;
					m_score = 0;
					m_profile = null;
				}
			}

			// Posse constructor
			public BoardItem(PosseManager.PosseRankingEntry entry) {
				if(entry != null) {
					// The posse name serves as both id and display name; the avatar id is never
					// assigned.
					m_accountId = entry.name;
					m_name = entry.name;
					m_rank = entry.rank;

					// Two points per win and one per tie, with losses ignored: 5 wins and 3 ties
					// score 13.
					int score = entry.win * 2 + entry.tie * 1;
					m_score = score;
				} else {
					Debug.LogWarning("null posse entry");
					m_accountId = string.Empty;
					m_name = string.Empty;
					m_avatarId = string.Empty;
					m_rank = 0;
					m_score = 0;
					m_profile = null;
				}
			}

			public string accountId {
				get {
					return m_accountId;
				}
			}

			public string name {
				get {
					return m_name;
				}
			}

			public string avatarId {
				get {
					 return m_avatarId;
				}
			}

			public int rank {
				get {
					return m_rank;
				}
			}

			public float score {
				get {
					return m_score;
				}
			}

			public bool GetBool(ProfileEnum key) {
				ProfileEntry entry;
				if(GetEntry("GetBool", key, out entry)) {
					return entry.booleanValue;
				}
				return false;
			}

			public int GetInt(ProfileEnum key) {
				ProfileEntry entry;
				if(GetEntry("GetInt", key, out entry)) {
					return (int)entry.integerValue;
				}
				return 0;
			}

			public float GetFloat(ProfileEnum key) {
				ProfileEntry entry;
				if(GetEntry("GetFloat", key, out entry)) {
					return (float)entry.decimalValue;
				}
				return 0.0f;
			}

			public string GetString(ProfileEnum key) {
				ProfileEntry entry;
				if(GetEntry("GetString", key, out entry)) {
					return entry.stringValue;
				}
				return string.Empty;
			}

			public System.DateTime GetUtcTime(ProfileEnum key) {
				ProfileEntry entry;
				if(GetEntry("GetUtcTime", key, out entry)) {
					return entry.utcTimeValue;
				}
				// A missing time entry yields the current UTC time rather than a fixed default.
				return DateTime.UtcNow;
			}

			public int GetBadgeCount() {
				// Always logs an error and returns -1.
				Debug.LogError("GetBadgeCount unsupported in BoardItem.");
				return -1;
			}

			public int profileEntries {
				get {
                    if(m_profile != null)
					    return m_profile.Count;
                    else
                        return 0;
				}
			}

			/// <summary>
			/// Shared lookup for the typed getters; on a miss it logs the calling getter's name and
			/// returns false with a null entry.
			/// </summary>
			bool GetEntry(string func, ProfileEnum key, out ProfileEntry entry) {
				if(m_profile != null && m_profile.ContainsKey(key)) {
					entry = m_profile[key];
					return true;
				} else {
					Debug.LogError(func + " stat '" + key + "' defintion missing");
					entry = null;
					return false;
				}
			}
		}
	}

	#endregion

	#region HELPERS
	public ContestEnterResult ParseEmailAddResult(string result)
	{
		// Enum.Parse is case-sensitive and throws ArgumentException when the text names no
		// ContestEnterResult member.
		return (ContestEnterResult)System.Enum.Parse(typeof(ContestEnterResult), result);
	}




	public void JoinLeaderboard(WebRequestHelper.RequestHandler handler, string email)
	{
		if(AccountManager.isAccountAvailable)
	  	{
			string avatarId = AccountManager.instance.avatarId;
			// Only the email is escaped; the caller's handler receives the raw response.
			string parameter = string.Format("&Avatar={0}&HydraEmail={1}", avatarId, WWW.EscapeURL(email));
			LeaderboardRequestHelper("JoinLeaderboard", hydraUsername, hydraId, parameter, handler, TimeoutMode.DISABLED);
		}
	}

	public void CheckEntryStatus(WebRequestHelper.RequestHandler handler)
	{
		if(AccountManager.isAccountAvailable) {
			// Sends the base identity query with no extra parameters.
			LeaderboardRequestHelper("CheckStatus", hydraUsername, hydraId, string.Empty, handler, TimeoutMode.DISABLED);
		}
	}

	// Requests to WebService
	void LeaderboardRequestHelper(string action, string playerName, string hydraAccount, string additionalQuery, WebRequestHelper.RequestHandler handler, TimeoutMode timeout) {
		string url = posseBaseUrl + LEADERBOARD_WEB_FILE;
		// The name is escaped but the account id is not. A fresh random token from PosseConfig is
		// drawn on every call.
		url += string.Format("action={0}&HydraName={1}&HydraAcct={2}&Token={3}", action, WWW.EscapeURL(playerName), hydraAccount, ConfigManager.instance.GetConfig<PosseConfig>(PosseConfig.AssetInfo()).GetRandomToken());
		// additionalQuery must already begin with '&' for the query string to stay well formed.
		url += additionalQuery; // append any additional query;
		webRequesthelper.Request(url, handler);
	}
	#endregion
}

[Serializable]
public class ContestLeaderboard
{
}
