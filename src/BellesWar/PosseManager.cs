/*
 * Keeps a client-side cache of the player's posse and of the posses their friends belong to, and
 * drives the posse web endpoint for create, join, leave, disband, member removal, game reporting
 * and the leaderboard. Every request is a GET URL that names an action and carries the player's
 * Hydra name and account plus a token from PosseConfig; the reply is either the name of a
 * PosseRequestResult member or a JSON PosseData body. Fetches of the player's own posse and of
 * friends' posses share one two-minute throttle (m_lastRefresh), and each keeps a single pending
 * callback that is cleared once it fires. Friends' posses are fetched one friend at a time, and
 * each response triggers the request for the next friend. Edit operations store their
 * PosseValueEditArgs in m_args, and the response handlers route each outcome to one handler on it.
 */
using System;
using System.Collections.Generic;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using Newtonsoft.Json;
using UnityEngine;
using Pelsatia;

namespace BellesWar
{
    public class PosseManager
    {
        /// <summary>
        /// JSON shape returned by the server for one posse; fields are filled by Newtonsoft from
        /// the response body in SetupUserPosseResponse and SetupFriendPosseResponse.
        /// </summary>
        public class PosseData
        {
            public string name;
            public string leadername;

            public int win;
            public int tie;
            public int loss;

            public int rank;
            public string type;
            public int count;

            public List<PosseManager.MemberData> members = new List<PosseManager.MemberData>();

            /// <summary>
            /// True only when the stored leader name equals the local player's Hydra user name by
            /// ordinal, case-sensitive string equality; a null leadername gives false.
            /// </summary>
            public bool isPlayerThePosseLeader
            {
                get
                {
                    return leadername == playerMemberName;
                }
            }

            /// <summary>
            /// Filters members down to those whose name FriendManager reports as a friend, keeping
            /// member order; returns an empty array, not null, when no member is a friend.
            /// </summary>
            public PosseManager.MemberData[] GetFriendMembers()
            {
                List<PosseManager.MemberData> memberDatas = new List<PosseManager.MemberData>();
                foreach (PosseManager.MemberData current in this.members)
                {
                    if (FriendManager.instance.HasFriend(current.name))
                    {
                        memberDatas.Add(current);
                    }
                }
                PosseManager.MemberData[] array = new PosseManager.MemberData[memberDatas.Count];
                memberDatas.CopyTo(array);
                return array;
            }

            /// <summary>
            /// Weights match POINTS_PER_WIN/TIE/LOSS; e.g. win 3, tie 2, loss 4 gives 3*2 + 4*0 +
            /// 2*1 = 8 points.
            /// </summary>
            public int GetTotalPoints()
            {
                return this.win * 2 + this.loss * 0 + this.tie * 1;
            }
        }

        /// <summary>
        /// One posse member's record as delivered inside PosseData.members; disconnects is carried
        /// but does not enter the score.
        /// </summary>
        public class MemberData
        {
            public string name;
            public string posseName;
            public string account;

            public int disconnects;
            public int win;
            public int tie;
            public int loss;

            /// <summary>
            /// Same 2/1/0 weighting as the posse total; e.g. win 1, tie 3, loss 5 scores 2 + 3 + 0
            /// = 5.
            /// </summary>
            public int GetScore()
            {
                return this.win * 2 + this.tie * 1 + this.loss * 0;
            }
        }

        /// <summary>
        /// Container shape for a leaderboard reply; GetLeaderboard hands the raw reply to its
        /// caller, who can deserialize into this.
        /// </summary>
        public class PosseRankingData
        {
            public List<PosseManager.PosseRankingEntry> posses = new List<PosseManager.PosseRankingEntry>();
        }

        public class PosseRankingEntry
        {
            public string type;
            public int rank;
            public int count;
            public string name;
            public int win;
            public int tie;
            public int loss;
        }

        /// <summary>
        /// Endpoint file name appended to AppManager.instance.baseUrl; posseBaseUrl repeats the
        /// same literal, so both must change together.
        /// </summary>
        private const string POSSE_WEB_FILE = "bw_385_posse.php";

        public const int MAX_POSSE_NAME_LENGTH = 20;

        public const int MIN_POSSE_NAME_LENGTH = 6;

        public const string FEATURE = "Posse";

        public const int MAX_MEMBERS = 10;

        private const int REQUEST_TIMEOUT = 10000;

        /// <summary>
        /// Point weights used for ranking; GetTotalPoints and GetScore hard-code the same 2, 1 and
        /// 0.
        /// </summary>
        public const int POINTS_PER_WIN = 2;

        public const int POINTS_PER_TIE = 1;

        public const int POINTS_PER_LOSS = 0;

        /// <summary>
        /// Minutes between non-forced refreshes; shouldRefresh compares against the literal 2.0
        /// rather than this constant.
        /// </summary>
        private const int REFRESH_RATE = 2;

        public PosseManager.MemberData selectedPosseMember;

        /// <summary>
        /// Last posse fetched for the local player; null until a successful fetch and reset to null
        /// when the server answers POSSE_NOT_MEMBER.
        /// </summary>
        private PosseManager.PosseData m_currentPosse;

        /// <summary>
        /// Single pending callback for the user posse fetch; a second GetUserPosseData call before
        /// the reply arrives replaces the first, and only the replacement is invoked.
        /// </summary>
        private Action<PosseManager.PosseData, PosseRequestResult> m_getUserPossesFinished;

        /// <summary>
        /// Pending callback for the friends walk, invoked once with m_currentPosseList when the
        /// index passes the last friend, then cleared.
        /// </summary>
        private Action<List<PosseManager.PosseData>> m_getFriendPossesFinished;

        /// <summary>
        /// Accumulated friends' posses, de-duplicated by posse name; exposed as friendsPosses and
        /// passed to callbacks as the same list object, not a copy.
        /// </summary>
        private List<PosseManager.PosseData> m_currentPosseList = new List<PosseManager.PosseData>();

        /// <summary>
        /// Position of the next friend to query in GeneratePossesFromFriends; reset to 0 by
        /// GetFriendsPosseData and advanced by SetupFriendPosseResponse.
        /// </summary>
        private int m_currentIndex;

        /// <summary>
        /// Time of the last started refresh, shared by user and friend fetches, so a user fetch
        /// also postpones a non-forced friends fetch by two minutes.
        /// </summary>
        private DateTime m_lastRefresh;

        private const string LOADING_POSSE_TITLE = "Please Wait";

        private const string LOADING_POSSE_MESSAGE = "Loading Posse Data";

        private const string INCORRECT_LENGTH_MESSAGE = "Posse name must be between {0} and {1} characters in length";

        private const string INVALID_CHARACTER_MESSAGE = "Posse name contains invalid characters!";

        private const string TITLE_SUCCESS = "Posse Formed:";

        private const string TITLE_FAIL = "Posse Not Formed:";

        private const string REMOVE_SUCCESS_TITLE = "Member Removed:";

        private const string REMOVE_FAIL_TITLE = "Member not Removed:";

        private const string JOIN_TITLE_SUCCESS = "Posse Joined:";

        private const string JOIN_TITLE_FAIL = "Could Not Join Posse:";

        private const string DISBAND_TITLE = "Disbanded Posse";

        private const string LEAVE_TITLE = "Left Posse";

        private const string DISBAND_FAILURE = "Could Not Disband Posse:";

        private const string LEAVE_FAILURE = "Could Not Leave Posse:";

        /// <summary>
        /// Arguments of the most recent edit operation; every response handler reads handlers and
        /// value from here, so starting another edit before a reply arrives redirects that reply to
        /// the newer args.
        /// </summary>
        private PosseValueEditArgs m_args = new PosseValueEditArgs();

        private static PosseManager s_instance;

        /// <summary>
        /// Lazily created singleton; the instance is built on first access and reused for the life
        /// of the process.
        /// </summary>
        public static PosseManager instance
        {
            get
            {
                if (PosseManager.s_instance == null)
                {
                    PosseManager.s_instance = new PosseManager();
                }
                return PosseManager.s_instance;
            }
        }

        /// <summary>
        /// Returns the live list, so callers see it cleared and refilled by later friend fetches.
        /// </summary>
        public List<PosseManager.PosseData> friendsPosses
        {
            get
            {
                return this.m_currentPosseList;
            }
        }

        /// <summary>
        /// Derived from the posse name stored in the player's Hydra identity, not from
        /// m_currentPosse, so it reflects whatever AccountManager last stored.
        /// </summary>
        public bool isPlayerInAPosse
        {
            get
            {
                return this.playerPosseName != string.Empty;
            }
        }

        private string playerMemberAccount
        {
            get
            {
                return Client.Instance.MyAccount.Id;
            }
        }

        protected static string playerMemberName
        {
            get
            {
                return Client.Instance.MyAccount.Identity.UserName;
            }
        }

        /// <summary>
        /// Decoded on every read from the account identity, with string.Empty as the fallback
        /// passed to the decoder.
        /// </summary>
        private string playerPosseName
        {
            get
            {
                return AccountManager.instance.DecodeIdentityPosseName(Client.Instance.MyAccount.Identity, string.Empty);
            }
        }

        /// <summary>
        /// Base of every request URL; the action and all parameters are appended as a query string
        /// by the helpers.
        /// </summary>
        private string posseBaseUrl
        {
            get
            {
                return AppManager.instance.baseUrl + "bw_385_posse.php";
            }
        }

        public static string joinPosseName = null;

        /// <summary>
        /// One request helper shared by all instances; every posse request and the leaderboard call
        /// go through it.
        /// </summary>
        private static WebRequestHelper webRequestHelper = new WebRequestHelper();

        /// <summary>
        /// True once at least two whole minutes have passed since m_lastRefresh; e.g. 119 seconds
        /// later gives 1.98 minutes and false, 120 seconds gives 2.0 and true.
        /// </summary>
        public bool shouldRefresh
        {
            get
            {
                return System.DateTime.Now.Subtract(this.m_lastRefresh).TotalMinutes >= 2.0;
            }
        }

        /// <summary>
        /// Call once the account is ready; it seeds the throttle and primes both caches without
        /// showing a popup.
        /// </summary>
        public void Initialize()
        {
            // Back-dates the last refresh by two minutes so shouldRefresh is already true and the
            // first non-forced fetch goes to the server.
            this.m_lastRefresh = DateTime.Now.Add(new TimeSpan(0, -2, 0));
            if (AccountManager.isAccountAvailable)
            {
                // Fetches the player's posse first; only after that response does the friends walk
                // start, whatever the result.
                this.GetUserPosseData(delegate(PosseManager.PosseData obj, PosseRequestResult result)
                {
                    // Runs the walk without setting m_getFriendPossesFinished or clearing the
                    // list, so it only fills m_currentPosseList and notifies no one.
                    if (FriendManager.instance.GetFriendCount() > 0)
                    {
                        this.GeneratePossesFromFriends(false);
                    }
                }, TimeoutMode.DISABLED, false, false);
            }
        }

        /// <summary>
        /// Either sends a CheckPosse request for the local player or, when the account is
        /// unavailable or the throttle has not expired and forceRefresh is false, calls back at
        /// once with the cached posse and NONE.
        /// </summary>
        public void GetUserPosseData(Action<PosseManager.PosseData, PosseRequestResult> callback, TimeoutMode timeout, bool forceRefresh = false, bool showPopup = true)
        {
            // Stored before the branch so both the immediate path and the response handler find
            // it.
            this.m_getUserPossesFinished = callback;
            // forceRefresh bypasses the two-minute throttle but not the account check; without an
            // account the cached value is returned.
            if (AccountManager.isAccountAvailable && (forceRefresh || this.shouldRefresh))
            {
                this.m_lastRefresh = DateTime.Now;
                if (showPopup)
                {
                    AppMonoManagerBase<PanelManager>.instance.ShowWaitingPopup("Please Wait", "Loading Posse Data");
                }
                this.GetPosse(PosseManager.playerMemberName, this.playerMemberAccount, new WebRequestHelper.RequestHandler(this.SetupUserPosseResponse), timeout);
            }
            else
            {
                // Synchronous path: the callback runs before this method returns, with
                // m_currentPosse possibly null.
                if (this.m_getUserPossesFinished != null)
                {
                    this.m_getUserPossesFinished(this.m_currentPosse, PosseRequestResult.NONE);
                    this.m_getUserPossesFinished = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the friends' posse list by walking the friend list when a refresh is due,
        /// otherwise hands back the cached list immediately.
        /// </summary>
        public void GetFriendsPosseData(Action<List<PosseManager.PosseData>> callback, bool forceRefresh = false)
        {
            // Reset even on the cached path so the next walk always starts at the first friend.
            this.m_currentIndex = 0;
            if (AccountManager.isAccountAvailable && (forceRefresh || this.shouldRefresh))
            {
                this.m_lastRefresh = DateTime.Now;
                // With no friends the list is neither cleared nor refetched, so the callback gets
                // whatever entries are already cached.
                if (FriendManager.instance.GetFriendCount() > 0)
                {
                    this.m_currentPosseList.Clear();
                    this.m_getFriendPossesFinished = callback;
                    this.GeneratePossesFromFriends(forceRefresh);
                }
                else if (callback != null)
                {
                    // No walk is started here, so the callback runs synchronously.
                    callback(this.m_currentPosseList);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(this.m_currentPosseList);
                }
            }
        }

        /// <summary>
        /// Win, tie and loss reports differ only in the gameResult string sent; none of them flags
        /// a disconnect.
        /// </summary>
        public void ReportWin(bool isBotMatch)
        {
            AddGame("Win", false, isBotMatch);
        }

        public void ReportTie(bool isBotMatch)
        {
            AddGame("Tie", false, isBotMatch);
        }

        public void ReportLoss(bool isBotMatch)
        {
            AddGame("Loss", false, isBotMatch);
        }

        public void ReportLossDisconnect(bool isBotMatch)
        {
            AddGame("Loss", true, isBotMatch);
        }

        /// <summary>
        /// Sends an empty gameResult with Disconnect=true, recording a disconnect without a win,
        /// tie or loss.
        /// </summary>
        public void ReportDisconnect(bool isBotMatch)
        {
            AddGame(string.Empty, true, isBotMatch);
        }

        /// <summary>
        /// Fire-and-forget report of a finished match; skipped entirely unless an account is
        /// available and the identity carries a posse name.
        /// </summary>
        private void AddGame(string gameResult, bool isDisconnect, bool isBotMatch)
        {
            if (AccountManager.isAccountAvailable && this.isPlayerInAPosse)
            {
                // Extra query appended after the helper's own parameters; booleans are sent as the
                // literal strings "true" and "false".
                string text = string.Format("&gameResult={0}&Disconnect={1}&Bot={2}&Token={3}", new object[]
				{
					gameResult,
					isDisconnect ? "true" : "false",
					isBotMatch ? "true" : "false",
					AppManagerBase<ConfigManager>.instance.GetConfig<PosseConfig>(PosseConfig.AssetInfo()).GetRandomToken()
				});
                this.PosseRequestHelper("AddGame", this.playerPosseName, PosseManager.playerMemberName, this.playerMemberAccount, text, new WebRequestHelper.RequestHandler(this.AddGameResponse), TimeoutMode.DISABLED);
            }
        }

        /// <summary>
        /// Only logs; no caller is notified of the outcome of a game report.
        /// </summary>
        private void AddGameResponse(string result)
        {
            PosseRequestResult posseRequestResult = this.ParsePosseRequestResult(result);
            switch (posseRequestResult)
            {
                // NO_GAME_ADDED is logged with the raw reply; GAME_ADDED and DISCONNECT_ADDED are
                // silent; any other value, including NONE from an unparseable reply, is logged as
                // unrecognized.
                case PosseRequestResult.NO_GAME_ADDED:
                    Debug.LogError("No posse game added. Result was: " + result);
                    break;
                default:
                    switch (posseRequestResult)
                    {
                        case PosseRequestResult.GAME_ADDED:
                        case PosseRequestResult.DISCONNECT_ADDED:
                            break;
                        default:
                            Debug.LogError("Unrecognized or NONE PosseRequestResult type. Result was: " + result);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Linear scan of the cached posse by exact, case-sensitive name; false when no posse is
        /// cached, so a stale cache gives a stale answer.
        /// </summary>
        public bool MyPosseHasMember(string username)
        {
            bool result = false;
            if (this.m_currentPosse != null && this.m_currentPosse.members != null)
            {
                foreach (PosseManager.MemberData current in this.m_currentPosse.members)
                {
                    if (current.name == username)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// args.value is the new posse name; it is trimmed and URL-escaped by the helper before
        /// sending.
        /// </summary>
        public void CreatePosse(PosseValueEditArgs args)
        {
            this.m_args = args;
            this.PosseRequestHelper("CreatePosse", args.value, PosseManager.playerMemberName, this.playerMemberAccount, string.Empty, new WebRequestHelper.RequestHandler(this.CreatePosseFinished), TimeoutMode.ENABLED);
        }

        /// <summary>
        /// On POSSE_CREATED, forces a fresh user posse fetch so the cache and identity hold the new
        /// posse before onResultSuccess receives the name.
        /// </summary>
        private void CreatePosseFinished(string result)
        {
            PosseRequestResult posseRequestResult = this.ParsePosseRequestResult(result);
            if (posseRequestResult == PosseRequestResult.POSSE_CREATED)
            {
                PosseManager.instance.GetUserPosseData(delegate(PosseManager.PosseData o, PosseRequestResult b)
                {
                    this.PosseValueEditCallback(this.m_args.onResultSuccess, "Posse Formed:", this.m_args.value);
                }, TimeoutMode.ENABLED, true, false);
            }
            else
            {
                // FAILED_ACCESS and any result without a case below end here with no handler
                // called, so the UI gets no reply for them.
                if (posseRequestResult != PosseRequestResult.FAILED_ACCESS)
                {
                    switch (posseRequestResult)
                    {
                        case PosseRequestResult.POSSE_ALREADY_MEMBER:
                            this.PosseValueEditCallback(this.m_args.onMemberExists, "Posse Not Formed:", "You are already in a posse!");
                            return;
                        case PosseRequestResult.POSSE_NAME_TAKEN:
                            this.PosseValueEditCallback(this.m_args.onPosseExists, "Posse Not Formed:", "Posse's name has already been taken!");
                            return;
                        case PosseRequestResult.TIME_OUT:
                            this.PosseValueEditCallback(this.m_args.onTimeout, "Posse Not Formed:", "The server has timed out, please try again!");
                            return;
                        case PosseRequestResult.PLAYER_NOT_CONNECTED:
                            this.PosseValueEditCallback(this.m_args.onDisconnected, "Posse Not Formed:", "Connection lost. Please try again!");
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Disbands the posse named in the player's identity; shares its response handler with
        /// LeavePosse.
        /// </summary>
        public void DestroyPosse(PosseValueEditArgs args)
        {
            this.m_args = args;
            // If the identity holds no posse name, string.Empty is sent as the Name parameter.
            this.PosseRequestHelper("DestroyPosse", this.playerPosseName, PosseManager.playerMemberName, this.playerMemberAccount, string.Empty, new WebRequestHelper.RequestHandler(this.OnLeaveDisbandRequestDone), TimeoutMode.DISABLED);
        }

        /// <summary>
        /// Leaderboard request carries only the action, no player, account or token parameters; the
        /// raw reply goes straight to the supplied handler.
        /// </summary>
        public void GetLeaderboard(WebRequestHelper.RequestHandler handler)
        {
            string url = this.posseBaseUrl + "?action=GetLeaderboard";
            PosseManager.webRequestHelper.Request(url, handler);
        }

        /// <summary>
        /// Looks up the posse of any player by name and account; used both for the local player and
        /// for each friend.
        /// </summary>
        private void GetPosse(string memberName, string memberAccount, WebRequestHelper.RequestHandler handler, TimeoutMode timeout)
        {
            this.PosseRequestHelper("CheckPosse", memberName, memberAccount, string.Empty, handler, timeout);
        }

        /// <summary>
        /// args.value is the name of the posse to join.
        /// </summary>
        public void JoinPosse(PosseValueEditArgs args)
        {
            this.m_args = args;
            string value = this.m_args.value;
            this.PosseRequestHelper("JoinPosse", value, PosseManager.playerMemberName, this.playerMemberAccount, string.Empty, new WebRequestHelper.RequestHandler(this.JoinPosseRequestFinished), TimeoutMode.ENABLED);
        }

        /// <summary>
        /// On POSSE_JOINED, forces a user posse refresh and reports success only after it
        /// completes, so the cache already holds the joined posse.
        /// </summary>
        private void JoinPosseRequestFinished(string result)
        {
            PosseRequestResult posseRequestResult = PosseManager.instance.ParsePosseRequestResult(result);
            if (posseRequestResult == PosseRequestResult.POSSE_JOINED)
            {
                PosseManager.instance.GetUserPosseData(delegate(PosseManager.PosseData o, PosseRequestResult b)
                {
                    this.PosseValueEditCallback(this.m_args.onResultSuccess, "Posse Joined:", this.m_args.value);
                }, TimeoutMode.DISABLED, true, false);
            }
            else
            {
                // FAILED_ACCESS and unlisted results produce no callback.
                if (posseRequestResult != PosseRequestResult.FAILED_ACCESS)
                {
                    switch (posseRequestResult)
                    {
                        case PosseRequestResult.POSSE_NOT_FOUND:
                            this.PosseValueEditCallback(this.m_args.onPosseNotFound, "Could Not Join Posse:", "Selected posse could not be found!");
                            return;
                        case PosseRequestResult.POSSE_FULL:
                            this.PosseValueEditCallback(this.m_args.onPosseFull, "Could Not Join Posse:", "Selected posse is full!");
                            return;
                        case PosseRequestResult.POSSE_ALREADY_MEMBER:
                            this.PosseValueEditCallback(this.m_args.onMemberExists, "Could Not Join Posse:", "Already member of selected posse!");
                            return;
                        case PosseRequestResult.TIME_OUT:
                            this.PosseValueEditCallback(this.m_args.onTimeout, "Could Not Join Posse:", "The server has timed out, please try again!");
                            return;
                        case PosseRequestResult.PLAYER_NOT_CONNECTED:
                            this.PosseValueEditCallback(this.m_args.onDisconnected, "Could Not Join Posse:", "Connection lost. Please try again!");
                            return;
                    }
                }
            }
        }

        public void LeavePosse(PosseValueEditArgs args)
        {
            this.m_args = args;
            this.PosseRequestHelper("LeavePosse", this.playerPosseName, PosseManager.playerMemberName, this.playerMemberAccount, string.Empty, new WebRequestHelper.RequestHandler(this.OnLeaveDisbandRequestDone), TimeoutMode.ENABLED);
        }

        /// <summary>
        /// Handles both leave and disband replies; on success both caches are refreshed before the
        /// matching handler is told.
        /// </summary>
        private void OnLeaveDisbandRequestDone(string result)
        {
            PosseRequestResult resultType = PosseManager.instance.ParsePosseRequestResult(result);
            // resultType is captured by the nested lambdas below, so the final branch uses the
            // value parsed here.
            if (resultType == PosseRequestResult.POSSE_LEFT || resultType == PosseRequestResult.POSSE_DESTROYED)
            {
                // Forced user refresh first, then a forced friends refresh; the handler runs only
                // after the friends walk finishes.
                PosseManager.instance.GetUserPosseData(delegate(PosseManager.PosseData a, PosseRequestResult b)
                {
                    PosseManager.instance.GetFriendsPosseData(delegate(List<PosseManager.PosseData> c)
                    {
                        if (resultType == PosseRequestResult.POSSE_LEFT)
                        {
                            this.PosseValueEditCallback(this.m_args.onPosseLeft, "Left Posse", string.Empty);
                        }
                        else
                        {
                            if (resultType == PosseRequestResult.POSSE_DESTROYED)
                            {
                                this.PosseValueEditCallback(this.m_args.onPosseDestroyed, "Disbanded Posse", string.Empty);
                            }
                        }
                    }, true);
                }, TimeoutMode.DISABLED, true, false);
            }
            else
            {
                // Failure titles here are fixed per result, so a failed leave that returns
                // POSSE_NOT_FOUND still shows the disband title.
                switch (resultType)
                {
                    case PosseRequestResult.POSSE_NOT_MEMBER:
                        this.PosseValueEditCallback(this.m_args.onNotPosseMember, "Could Not Leave Posse:", "You are not a member of this posse.");
                        return;
                    case PosseRequestResult.POSSE_NOT_FOUND:
                        this.PosseValueEditCallback(this.m_args.onPosseNotFound, "Could Not Disband Posse:", "The posse was not found.");
                        return;
                    case PosseRequestResult.TIME_OUT:
                        this.PosseValueEditCallback(this.m_args.onTimeout, "Sorry", "The server has timed out, please try again!");
                        return;
                    case PosseRequestResult.PLAYER_NOT_CONNECTED:
                        this.PosseValueEditCallback(this.m_args.onDisconnected, "Sorry", "Connection lost. Please try again!");
                        return;
                    // FAILED_ACCESS and any other unmatched result end silently with no handler
                    // call.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// args.value names the member to remove; the leader check is left to the server, which
        /// answers POSSE_NOT_CREATOR.
        /// </summary>
        public void RemoveMember(PosseValueEditArgs args)
        {
            this.m_args = args;
            string value = args.value;
            // A null name is sent as an empty removeName rather than failing in the escape call.
            string additionalQuery = string.Format("&removeName={0}", WWW.EscapeURL(value ?? string.Empty));
            this.PosseRequestHelper("RemoveMember", this.playerPosseName, PosseManager.playerMemberName, this.playerMemberAccount, additionalQuery, new WebRequestHelper.RequestHandler(this.RemoveMemberRequestFinished), TimeoutMode.ENABLED);
        }

        /// <summary>
        /// On success the user posse is refetched so members no longer lists the removed player
        /// before onResultSuccess runs.
        /// </summary>
        private void RemoveMemberRequestFinished(string result)
        {
            PosseRequestResult posseRequestResult = PosseManager.instance.ParsePosseRequestResult(result);
            if (posseRequestResult == PosseRequestResult.POSSE_MEMBER_REMOVED)
            {
                PosseManager.instance.GetUserPosseData(delegate(PosseManager.PosseData o, PosseRequestResult b)
                {
                    this.PosseValueEditCallback(this.m_args.onResultSuccess, "Member Removed:", this.m_args.value);
                }, TimeoutMode.DISABLED, true, false);
                return;
            }
            switch (posseRequestResult)
            {
                case PosseRequestResult.POSSE_NOT_MEMBER:
                    this.PosseValueEditCallback(this.m_args.onNotPosseMember, "Member not Removed:", this.m_args.value + " is not a member!");
                    return;
                case PosseRequestResult.POSSE_NOT_CREATOR:
                    this.PosseValueEditCallback(this.m_args.onNotPosseLeader, "Member not Removed:", "You are not the posse leader!");
                    return;
                case PosseRequestResult.TIME_OUT:
                    this.PosseValueEditCallback(this.m_args.onTimeout, "Member not Removed:", "The server has timed out, please try again!");
                    return;
                case PosseRequestResult.PLAYER_NOT_CONNECTED:
                    this.PosseValueEditCallback(this.m_args.onDisconnected, "Member not Removed:", "Connection lost. Please try again!");
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Logs the message, then passes title and message to the chosen handler; a null handler is
        /// only logged, so the outcome is dropped.
        /// </summary>
        private void PosseValueEditCallback(PosseValueEditHandler handler, string title, string message)
        {
            UnityEngine.Debug.Log(message);
            if (handler != null)
            {
                handler(title, message);
            }
            else
            {
                Debug.LogError("Unhandled account name edit callback.");
            }
        }

        /// <summary>
        /// Variant without a posse Name parameter, used by GetPosse; the player name is URL-escaped
        /// but the account id is inserted as given.
        /// </summary>
        private void PosseRequestHelper(string action, string playerName, string hydraAccount, string additionalQuery, WebRequestHelper.RequestHandler handler, TimeoutMode timeout)
        {
            string url = this.posseBaseUrl;
            // A fresh random token is drawn from PosseConfig for each request URL.
            url += string.Format("?action={0}&HydraName={1}&HydraAcct={2}&Token={3}", new object[]
			{
				action,
				WWW.EscapeURL(playerName),
				hydraAccount,
				AppManagerBase<ConfigManager>.instance.GetConfig<PosseConfig>(PosseConfig.AssetInfo()).GetRandomToken()
			});
            url += additionalQuery;
            PosseManager.webRequestHelper.Request(url, handler);
        }

        /// <summary>
        /// Variant used by every posse action; posseName must be non-null because Trim is called on
        /// it, and it is trimmed before escaping so surrounding spaces never reach the server.
        /// </summary>
        private void PosseRequestHelper(string action, string posseName, string memberName, string memberAccount, string additionalQuery, WebRequestHelper.RequestHandler handler, TimeoutMode timeout)
        {
            string url = this.posseBaseUrl;
            // e.g. action JoinPosse, posse " My Posse ", member "Ann" gives
            // ?action=JoinPosse&Name=My+Posse&HydraName=Ann&HydraAcct=<id>&Token=<token>, followed
            // by any additionalQuery.
            url += string.Format("?action={0}&Name={1}&HydraName={2}&HydraAcct={3}&Token={4}", new object[]
			{
				action,
				WWW.EscapeURL(posseName.Trim()),
				WWW.EscapeURL(memberName),
				memberAccount,
				AppManagerBase<ConfigManager>.instance.GetConfig<PosseConfig>(PosseConfig.AssetInfo()).GetRandomToken()
			});
            url += additionalQuery;
            PosseManager.webRequestHelper.Request(url, handler);
        }

        /// <summary>
        /// One step of the friends walk: queries the friend at m_currentIndex, or finishes when the
        /// index has passed the last friend.
        /// </summary>
        private void GeneratePossesFromFriends(bool forceRefresh = false)
        {
            // A new copy is taken on every step, so if the friend list changes during the walk the
            // index applies to the current list.
            List<Friend> friendsCopy = FriendManager.instance.GetFriendsCopy();
            // e.g. with 3 friends, indexes 0, 1 and 2 each send one request; at index 3 the walk
            // ends and the callback fires.
            if (this.m_currentIndex <= friendsCopy.Count - 1)
            {
                Friend friend = friendsCopy[this.m_currentIndex];
                this.GetPosse(friend.Identity.UserName, friend.AccountId, new WebRequestHelper.RequestHandler(this.SetupFriendPosseResponse), TimeoutMode.DISABLED);
            }
            else
            {
                // Null when started from Initialize, in which case the walk ends without notifying
                // anyone.
                if (this.m_getFriendPossesFinished != null)
                {
                    this.m_getFriendPossesFinished(this.m_currentPosseList);
                    this.m_getFriendPossesFinished = null;
                }
            }
        }

        /// <summary>
        /// Matches the raw reply against result names before trying JSON, because status replies
        /// are bare enum names and only success carries a PosseData body.
        /// </summary>
        private void SetupUserPosseResponse(string result)
        {
            // The server says the player is in no posse: the cache and the posse name stored on
            // the account are both cleared so isPlayerInAPosse turns false.
            if (result == PosseRequestResult.POSSE_NOT_MEMBER.ToString())
            {
                UnityEngine.Debug.Log(string.Format("Bad posse result for PLAYER {0} and posse {1}: {2}", PosseManager.playerMemberName, string.IsNullOrEmpty(this.playerPosseName) ? "(empty)" : this.playerPosseName, result));
                this.m_currentPosse = null;
                AccountManager.instance.SetPosseName(string.Empty, null);
                if (this.m_getUserPossesFinished != null)
                {
                    this.m_getUserPossesFinished(this.m_currentPosse, this.ParsePosseRequestResult(result));
                    this.m_getUserPossesFinished = null;
                }
            }
            else
            {
                // Access and timeout failures keep the previously cached posse and hand it back
                // with the failure code.
                if (result == PosseRequestResult.FAILED_ACCESS.ToString())
                {
                    UnityEngine.Debug.LogError("SetupFriendPosseResponse: FAILED_ACCESS");
                    if (this.m_getUserPossesFinished != null)
                    {
                        this.m_getUserPossesFinished(this.m_currentPosse, PosseRequestResult.FAILED_ACCESS);
                        this.m_getUserPossesFinished = null;
                    }
                }
                else
                {
                    if (result == PosseRequestResult.TIME_OUT.ToString())
                    {
                        if (this.m_getUserPossesFinished != null)
                        {
                            this.m_getUserPossesFinished(this.m_currentPosse, PosseRequestResult.TIME_OUT);
                            this.m_getUserPossesFinished = null;
                        }
                    }
                    else
                    {
                        // An empty reply reports NONE here, whereas ParsePosseRequestResult would
                        // map it to PLAYER_NOT_CONNECTED.
                        if (string.IsNullOrEmpty(result))
                        {
                            if (this.m_getUserPossesFinished != null)
                            {
                                this.m_getUserPossesFinished(this.m_currentPosse, PosseRequestResult.NONE);
                                this.m_getUserPossesFinished = null;
                            }
                        }
                        else
                        {
                            // Any other reply is treated as a PosseData JSON body.
                            PosseManager.PosseData posseData = JsonConvert.DeserializeObject<PosseManager.PosseData>(result);
                            if (posseData == null)
                            {
                                UnityEngine.Debug.LogError("currentPosseData returned from StringToPosseData is null!");
                            }
                            else
                            {
                                this.m_currentPosse = posseData;
                                // Syncs the name stored on the account identity with the server's
                                // posse name, so isPlayerInAPosse and later requests use the
                                // server's value.
                                string identityPosseName = AccountManager.instance.DecodeIdentityPosseName(Client.Instance.MyAccount.Identity, string.Empty);
                                if (identityPosseName != posseData.name)
                                {
                                    AccountManager.instance.SetPosseName(posseData.name, null);
                                }
                                if (this.m_getUserPossesFinished != null)
                                {
                                    this.m_getUserPossesFinished(this.m_currentPosse, PosseRequestResult.REQUEST_SUCCESS);
                                    this.m_getUserPossesFinished = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one friend's lookup; every path that advances m_currentIndex immediately
        /// requests the next friend, keeping one request in flight at a time.
        /// </summary>
        private void SetupFriendPosseResponse(string result)
        {
            if (result == PosseRequestResult.POSSE_NOT_MEMBER.ToString())
            {
                Debug.Log("Bad posse result for SetupFriendPosseResponse.");
                m_currentIndex++;
                GeneratePossesFromFriends();
                return;
            }
            if (result == PosseRequestResult.FAILED_ACCESS.ToString())
            {
                Debug.LogError("SetupFriendPosseResponse: FAILED_ACCESS");
                m_currentIndex++;
                GeneratePossesFromFriends();
                return;
            }
            if (string.IsNullOrEmpty(result))
            {
                m_currentIndex++;
                GeneratePossesFromFriends();
                return;
            }
            // Any reply other than the three status cases above is treated as a JSON PosseData
            // body.
            PosseManager.PosseData posseData = JsonConvert.DeserializeObject<PosseManager.PosseData>(result);
            // Returns without advancing the index, so the walk stops here and
            // m_getFriendPossesFinished is not invoked.
            if (posseData == null)
            {
                Debug.LogError("currentPosseData returned from StringToPosseData is null!");
                return;
            }
            // De-duplicates by posse name; e.g. two friends in the same posse add one entry, the
            // first friend's copy.
            bool alreadyListed = false;
            using (List<PosseManager.PosseData>.Enumerator enumerator = m_currentPosseList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.name == posseData.name)
                    {
                        alreadyListed = true;
                        break;
                    }
                }
            }
            // The index advances whether or not the posse was new, so every friend is visited
            // exactly once.
            if (!alreadyListed)
                m_currentPosseList.Add(posseData);
            m_currentIndex++;
            GeneratePossesFromFriends();
        }

        /// <summary>
        /// Converts a raw reply to a PosseRequestResult by exact, case-sensitive member name.
        /// </summary>
        public PosseRequestResult ParsePosseRequestResult(string result)
        {
            if (string.IsNullOrEmpty(result))
                return PosseRequestResult.PLAYER_NOT_CONNECTED;
            // Anything that is not a member name, such as a JSON body, a numeric string like "3"
            // or a lower-case name, maps to NONE rather than throwing in Enum.Parse.
            if (!Enum.IsDefined(typeof(PosseRequestResult), result))
                return PosseRequestResult.NONE;
            return (PosseRequestResult)Enum.Parse(typeof(PosseRequestResult), result);
        }
    }
}
