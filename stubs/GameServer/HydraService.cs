// Stand-in for the game server behind the SDK (stubs/Hydra): accounts (device login, username,
// password, email, recovery code), profile trees, friends and presence, leaderboards computed from
// saved profile fields, achievement progress from profile fields, matchmaking, matches (invite,
// join, leave) and realtime sessions that relay messages between the players of a match.
//
// Protocol: POST /hydra/<operation> with a JSON object; the reply is a JSON object
// {"ok":bool,"status":int,"code":string,"error":string,"param":{...}, ...result..., "events":[...]}.
// Calls after startup carry "session"; the reply carries the events waiting for that session, and
// "poll" fetches them alone. A session that makes no call for SESSION_TIMEOUT is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class HydraService
	{
		static readonly TimeSpan SESSION_TIMEOUT = TimeSpan.FromSeconds(20);
		static readonly TimeSpan MATCHMAKING_TIMEOUT = TimeSpan.FromSeconds(60);
		const int PAGE_SIZE = 20;
		const int AROUND_ME = 5;

		class Account
		{
			public string Id;
			public string UserName = string.Empty;
			public string Password = string.Empty;
			public string Email = string.Empty;
			public string Avatar = string.Empty;
			public string RecoveryCode;
			public JsonObject Root = new JsonObject { ["data"] = new JsonObject() };
			public List<string> Friends = new List<string>();
			public List<JsonObject> Pending = new List<JsonObject>();
		}

		class Session
		{
			public string Token;
			public Account Account;
			public List<JsonNode> Events = new List<JsonNode>();
			public DateTime LastSeen;
		}

		class MatchMakingRequest
		{
			public string Id;
			public string Criteria;
			public Session Session;
			public bool Completed;
			public string MatchId;
			public DateTime Submitted;
		}

		class Member
		{
			public string AccountId;
			public bool Joined;          // a player of the match (else only invited)
			public Session Realtime;     // in the realtime session through this session
		}

		class Match
		{
			public string Id;
			public string Name;
			public List<Member> Members = new List<Member>();
		}

		class Leaderboard
		{
			public string Slug;
			public string KeyPath;
		}

		class AchievementDefinition
		{
			public string Id;
			public string Slug;
			public string Name;
			public string KeyPath;
			public long Threshold;
		}

		class Failure : Exception
		{
			public string Code;
			public int Status;
			public JsonObject Param;
			public Failure(string code, int status, string message, JsonObject param = null) : base(message)
			{
				Code = code;
				Status = status;
				Param = param;
			}
		}

		readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> m_devices = new Dictionary<string, Account>();
		readonly Dictionary<string, Session> m_sessions = new Dictionary<string, Session>();
		readonly List<MatchMakingRequest> m_requests = new List<MatchMakingRequest>();
		readonly Dictionary<string, Match> m_matches = new Dictionary<string, Match>();
		readonly Dictionary<string, Leaderboard> m_leaderboards = new Dictionary<string, Leaderboard>();
		readonly List<AchievementDefinition> m_achievements = new List<AchievementDefinition>();

		public string Handle(string operation, string body)
		{
			JsonObject reply;
			Session session = null;
			try
			{
				JsonObject request = (string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body) as JsonObject) ?? new JsonObject();
				Sweep();
				string token = (string)request["session"];
				if (token != null && m_sessions.TryGetValue(token, out session))
					session.LastSeen = DateTime.UtcNow;
				reply = Run(operation, request, ref session);
				reply["ok"] = true;
				reply["status"] = 200;
			}
			catch (Failure f)
			{
				reply = new JsonObject { ["ok"] = false, ["status"] = f.Status, ["code"] = f.Code, ["error"] = f.Message };
				if (f.Param != null)
					reply["param"] = f.Param;
			}
			catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is System.Text.Json.JsonException)
			{
				reply = new JsonObject { ["ok"] = false, ["status"] = 400, ["code"] = "INVALID", ["error"] = e.Message };
			}

			if (session != null && m_sessions.ContainsKey(session.Token))
			{
				reply["events"] = new JsonArray(session.Events.ToArray());
				session.Events.Clear();
			}
			return reply.ToJsonString();
		}

		JsonObject Run(string operation, JsonObject q, ref Session session)
		{
			if (operation == "startup")
				return Startup(q, ref session);
			if (operation == "account.create")
				return CreateAccount(q);

			if (session == null)
				throw new Failure("UNAUTHORIZED", 401, "Not logged in");
			Account me = session.Account;

			switch (operation)
			{
			case "poll":
				return new JsonObject();
			case "shutdown":
				EndSession(session, false);
				return new JsonObject();

			// accounts
			case "account.load":
				return new JsonObject { ["account"] = AccountJson(Find((string)q["id"])) };
			case "account.update_identity":
				{
					JsonObject identity = q["identity"] as JsonObject ?? new JsonObject();
					string username = (string)identity["username"];
					if (username != null && username != me.UserName)
						SetUserName(me, username);
					if (identity["avatar"] != null)
						me.Avatar = (string)identity["avatar"] ?? string.Empty;
					return new JsonObject { ["account"] = AccountJson(me) };
				}
			case "account.set_username":
				SetUserName(me, (string)q["username"]);
				return new JsonObject { ["account"] = AccountJson(me) };
			case "account.set_password":
				{
					string password = (string)q["password"];
					if (string.IsNullOrEmpty(password))
						throw new Failure("INVALID", 400, "The password is blank");
					me.Password = password;
					return new JsonObject { ["account"] = AccountJson(me) };
				}
			case "account.set_email":
				{
					string email = ((string)q["email"] ?? string.Empty).Trim();
					if (email.Length == 0 || email.IndexOf('@') <= 0)
						throw new Failure("INVALID", 400, "The email is invalid", new JsonObject { ["email"] = email });
					if (m_accounts.Values.Any(a => a != me && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase)))
						throw new Failure("TAKEN", 409, "The email is already in use", new JsonObject { ["email"] = email });
					me.Email = email;
					return new JsonObject { ["account"] = AccountJson(me) };
				}
			case "account.recovery_code":
				me.RecoveryCode = NewRecoveryCode();
				return new JsonObject { ["code"] = me.RecoveryCode };

			// profiles
			case "profile.load":
				{
					Account owner = q["accountId"] != null ? Find((string)q["accountId"]) : me;
					return new JsonObject { ["profile"] = ProfileJson(owner, null) };
				}
			case "profile.save":
				{
					JsonObject values = q["values"] as JsonObject ?? new JsonObject();
					foreach (KeyValuePair<string, JsonNode> pair in values)
						SetPath(me.Root, pair.Key, pair.Value == null ? null : pair.Value.DeepClone());
					return new JsonObject { ["profile"] = ProfileJson(me, null) };
				}

			// friends
			case "friends.load":
				return new JsonObject { ["friends"] = FriendsJson(me) };
			case "friends.add":
				{
					string username = (string)q["username"] ?? string.Empty;
					Account friend = m_accounts.Values.FirstOrDefault(a => a.UserName.Length > 0 && string.Equals(a.UserName, username, StringComparison.OrdinalIgnoreCase));
					if (friend == null)
						throw new Failure("NOT_FOUND", 404, "No user named " + username, new JsonObject { ["username"] = username });
					if (friend == me)
						throw new Failure("INVALID", 400, "You cannot add yourself", new JsonObject { ["username"] = username });
					if (!me.Friends.Contains(friend.Id))
					{
						me.Friends.Add(friend.Id);
						if (!friend.Friends.Contains(me.Id))
							Notify(friend, new JsonObject { ["type"] = "friend.request", ["accountId"] = me.Id }, true);
					}
					return new JsonObject { ["friends"] = FriendsJson(me) };
				}
			case "friends.remove":
				{
					string id = (string)q["accountId"];
					if (!me.Friends.Remove(id))
						throw new Failure("NOT_FOUND", 404, "Not a friend: " + id, new JsonObject { ["accountId"] = id });
					return new JsonObject { ["friends"] = FriendsJson(me) };
				}

			// leaderboards
			case "leaderboards.define":
				{
					string slug = (string)q["slug"], keyPath = (string)q["keyPath"];
					if (string.IsNullOrEmpty(slug) || string.IsNullOrEmpty(keyPath))
						throw new Failure("INVALID", 400, "A leaderboard needs a slug and a key path");
					m_leaderboards[slug] = new Leaderboard { Slug = slug, KeyPath = keyPath };
					return new JsonObject();
				}
			case "leaderboards.show":
			case "leaderboards.around":
				return new JsonObject { ["entries"] = LeaderboardEntries(me, q, operation == "leaderboards.around") };

			// achievements
			case "achievements.define":
				foreach (JsonNode node in q["achievements"] as JsonArray ?? new JsonArray())
				{
					AchievementDefinition def = new AchievementDefinition
					{
						Slug = (string)node["slug"], Name = (string)node["name"] ?? (string)node["slug"],
						KeyPath = (string)node["keyPath"], Threshold = node["threshold"] != null ? (long)node["threshold"] : 1,
					};
					if (string.IsNullOrEmpty(def.Slug) || string.IsNullOrEmpty(def.KeyPath))
						throw new Failure("INVALID", 400, "An achievement needs a slug and a key path");
					AchievementDefinition old = m_achievements.FirstOrDefault(a => a.Slug == def.Slug);
					def.Id = old != null ? old.Id : NewId();
					if (old != null)
						m_achievements[m_achievements.IndexOf(old)] = def;
					else
						m_achievements.Add(def);
				}
				return new JsonObject { ["achievements"] = AchievementsJson(null) };
			case "achievements.list":
				return new JsonObject { ["achievements"] = AchievementsJson(null) };
			case "achievements.progress":
				{
					Account owner = q["accountId"] != null ? Find((string)q["accountId"]) : me;
					return new JsonObject { ["accountId"] = owner.Id, ["achievements"] = AchievementsJson(owner) };
				}

			// matchmaking
			case "matchmaking.submit":
				return new JsonObject { ["request"] = Submit(session, (string)q["criteria"] ?? string.Empty) };
			case "matchmaking.cancel":
				{
					MatchMakingRequest r = m_requests.FirstOrDefault(x => x.Id == (string)q["id"] && x.Session.Account == me);
					if (r == null)
						throw new Failure("NOT_FOUND", 404, "No such matchmaking request");
					m_requests.Remove(r);
					Send(r.Session, new JsonObject { ["type"] = "mm.cancel", ["request"] = RequestJson(r) });
					return new JsonObject();
				}

			// matches
			case "match.create":
				{
					Match match = new Match { Id = NewId(), Name = (string)q["template"] ?? string.Empty };
					match.Members.Add(new Member { AccountId = me.Id, Joined = true });
					m_matches[match.Id] = match;
					return new JsonObject { ["match"] = MatchJson(match) };
				}
			case "match.load":
				return new JsonObject { ["match"] = MatchJson(FindMatch(q, me)) };
			case "match.invite":
				{
					Match match = FindMatch(q, me);
					Account target = Find((string)q["accountId"]);
					if (target == me)
						throw new Failure("INVALID", 400, "You cannot invite yourself");
					if (!match.Members.Any(m => m.AccountId == target.Id))
						match.Members.Add(new Member { AccountId = target.Id });
					Notify(target, new JsonObject { ["type"] = "match.invited", ["match"] = MatchJson(match), ["player"] = PlayerJson(me) }, true);
					return new JsonObject { ["match"] = MatchJson(match) };
				}
			case "match.leave":
				LeaveMatch(FindMatch(q, me), me, "rt.player_left");
				return new JsonObject();

			// realtime sessions
			case "realtime.join":
				{
					Match match = FindMatch(q, me);
					Member member = match.Members.First(m => m.AccountId == me.Id);
					if (!member.Joined)
					{
						member.Joined = true;
						foreach (Member other in match.Members.Where(m => m != member))
							Notify(Find(other.AccountId), new JsonObject { ["type"] = "match.player_joined", ["match"] = MatchJson(match), ["player"] = PlayerJson(me) }, false);
					}
					member.Realtime = session;
					JsonArray players = RealtimePlayers(match);
					foreach (Member other in match.Members.Where(m => m != member && m.Realtime != null))
						Send(other.Realtime, new JsonObject { ["type"] = "rt.player_connected", ["matchId"] = match.Id, ["player"] = PlayerJson(me), ["players"] = players.DeepClone() });
					Send(session, new JsonObject { ["type"] = "rt.joined", ["matchId"] = match.Id, ["players"] = players.DeepClone() });
					return new JsonObject { ["players"] = players };
				}
			case "realtime.leave":
				{
					Match match = FindMatch(q, me);
					LeaveRealtime(match, match.Members.First(m => m.AccountId == me.Id), "rt.player_left");
					return new JsonObject();
				}
			case "realtime.send":
				{
					Match match = FindMatch(q, me);
					Member member = match.Members.First(m => m.AccountId == me.Id);
					if (member.Realtime == null)
						throw new Failure("INVALID", 400, "Not in the realtime session");
					foreach (Member other in match.Members.Where(m => m != member && m.Realtime != null))
						Send(other.Realtime, new JsonObject { ["type"] = "rt.message", ["matchId"] = match.Id, ["from"] = me.Id, ["data"] = (string)q["data"] });
					return new JsonObject();
				}
			}
			throw new Failure("INVALID", 404, "Unknown operation: " + operation);
		}

		#region accounts and sessions
		JsonObject Startup(JsonObject q, ref Session session)
		{
			JsonObject auth = q["auth"] as JsonObject ?? new JsonObject();
			string device = (string)auth["device"];
			string username = (string)auth["username"];
			string password = (string)auth["password"];
			string recovery = (string)auth["recoveryCode"];
			Account account;

			if (!string.IsNullOrEmpty(recovery))
			{
				account = m_accounts.Values.FirstOrDefault(a => a.RecoveryCode != null && string.Equals(a.RecoveryCode, recovery.Trim(), StringComparison.OrdinalIgnoreCase));
				if (account == null)
					throw new Failure("NOT_FOUND", 404, "The recovery code is not valid", new JsonObject { ["recoveryCode"] = recovery });
				account.RecoveryCode = null;
			}
			else if (!string.IsNullOrEmpty(username))
			{
				account = m_accounts.Values.FirstOrDefault(a => string.Equals(a.UserName, username, StringComparison.OrdinalIgnoreCase));
				if (account == null || account.Password.Length == 0 || account.Password != password)
					throw new Failure("BAD_CREDENTIALS", 401, "The username or password is incorrect", new JsonObject { ["username"] = username });
			}
			else if (!string.IsNullOrEmpty(device))
			{
				if (!m_devices.TryGetValue(device, out account))
					account = NewAccount();
			}
			else
			{
				throw new Failure("INVALID", 400, "No credentials");
			}
			if (!string.IsNullOrEmpty(device))
				m_devices[device] = account;

			if (session != null)
				EndSession(session, false);
			session = new Session { Token = NewId() + NewId(), Account = account, LastSeen = DateTime.UtcNow };
			m_sessions[session.Token] = session;

			// invitations and requests that waited for the account to come online
			List<JsonObject> pending = account.Pending;
			account.Pending = new List<JsonObject>();
			foreach (JsonObject e in pending)
			{
				if ((string)e["type"] == "match.invited")
				{
					Match match;
					if (!m_matches.TryGetValue((string)e["match"]["id"], out match) || !match.Members.Any(m => m.AccountId == account.Id))
						continue;
					e["match"] = MatchJson(match);
				}
				session.Events.Add(e);
			}

			return new JsonObject
			{
				["session"] = session.Token,
				["account"] = AccountJson(account),
				["profile"] = ProfileJson(account, null),
				["username"] = account.UserName,
				["email"] = account.Email,
				["hasPassword"] = account.Password.Length > 0,
			};
		}

		JsonObject CreateAccount(JsonObject q)
		{
			string username = (string)q["username"];
			string password = (string)q["password"];
			CheckUserName(null, username);
			if (string.IsNullOrEmpty(password))
				throw new Failure("INVALID", 400, "The password is blank", new JsonObject { ["username"] = username });
			Account account = NewAccount();
			account.UserName = username;
			account.Password = password;
			return new JsonObject { ["account"] = AccountJson(account) };
		}

		Account NewAccount()
		{
			Account account = new Account { Id = NewId() };
			m_accounts[account.Id] = account;
			return account;
		}

		void CheckUserName(Account me, string username)
		{
			if (string.IsNullOrWhiteSpace(username))
				throw new Failure("INVALID", 400, "The username is blank", new JsonObject { ["username"] = username ?? string.Empty });
			if (m_accounts.Values.Any(a => a != me && string.Equals(a.UserName, username, StringComparison.OrdinalIgnoreCase)))
				throw new Failure("TAKEN", 409, "The username is already taken", new JsonObject { ["username"] = username });
		}

		void SetUserName(Account me, string username)
		{
			CheckUserName(me, username);
			me.UserName = username;
		}

		Account Find(string id)
		{
			Account account;
			if (id == null || !m_accounts.TryGetValue(id, out account))
				throw new Failure("NOT_FOUND", 404, "No account " + id, new JsonObject { ["accountId"] = id });
			return account;
		}

		bool Online(Account account)
		{
			return m_sessions.Values.Any(s => s.Account == account);
		}

		void Send(Session session, JsonObject e)
		{
			session.Events.Add(e);
		}

		/// <summary>An event to every live session of the account, or kept until it logs in.</summary>
		void Notify(Account account, JsonObject e, bool keepIfOffline)
		{
			List<Session> live = m_sessions.Values.Where(s => s.Account == account).ToList();
			foreach (Session s in live)
				s.Events.Add((JsonObject)e.DeepClone());
			if (live.Count == 0 && keepIfOffline)
				account.Pending.Add(e);
		}

		void Sweep()
		{
			DateTime now = DateTime.UtcNow;
			foreach (Session s in m_sessions.Values.Where(s => now - s.LastSeen > SESSION_TIMEOUT).ToList())
				EndSession(s, true);
			foreach (MatchMakingRequest r in m_requests.Where(r => !r.Completed && now - r.Submitted > MATCHMAKING_TIMEOUT).ToList())
			{
				m_requests.Remove(r);
				Send(r.Session, new JsonObject { ["type"] = "mm.timeout", ["request"] = RequestJson(r) });
			}
		}

		void EndSession(Session session, bool lost)
		{
			m_sessions.Remove(session.Token);
			m_requests.RemoveAll(r => r.Session == session);
			foreach (Match match in m_matches.Values.ToList())
			{
				Member member = match.Members.FirstOrDefault(m => m.Realtime == session);
				if (member != null)
				{
					if (lost)
						LeaveRealtime(match, member, "rt.player_disconnected");
					else
						LeaveMatch(match, session.Account, "rt.player_left");
				}
			}
		}

		static string NewId()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
		}

		static string NewRecoveryCode()
		{
			const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			char[] code = new char[8];
			for (int i = 0; i < code.Length; i++)
				code[i] = letters[RandomNumberGenerator.GetInt32(letters.Length)];
			return new string(code);
		}
		#endregion

		#region JSON views
		JsonObject IdentityJson(Account a)
		{
			return new JsonObject { ["username"] = a.UserName, ["avatar"] = a.Avatar };
		}

		JsonObject AccountJson(Account a)
		{
			return new JsonObject { ["id"] = a.Id, ["identity"] = IdentityJson(a) };
		}

		JsonObject PlayerJson(Account a)
		{
			return new JsonObject { ["accountId"] = a.Id, ["identity"] = IdentityJson(a) };
		}

		/// <summary>The profile; with keyPaths, only those fields of its tree.</summary>
		JsonObject ProfileJson(Account a, IEnumerable<string> keyPaths)
		{
			JsonObject root;
			if (keyPaths == null)
			{
				root = (JsonObject)a.Root.DeepClone();
			}
			else
			{
				root = new JsonObject { ["data"] = new JsonObject() };
				foreach (string path in keyPaths)
				{
					JsonNode value = GetPath(a.Root, path);
					if (value != null)
						SetPath(root, path, value.DeepClone());
				}
			}
			return new JsonObject { ["accountId"] = a.Id, ["account"] = AccountJson(a), ["root"] = root };
		}

		JsonArray FriendsJson(Account me)
		{
			JsonArray list = new JsonArray();
			foreach (string id in me.Friends)
			{
				Account f;
				if (!m_accounts.TryGetValue(id, out f))
					continue;
				list.Add(new JsonObject
				{
					["accountId"] = f.Id,
					["identity"] = IdentityJson(f),
					["visibility"] = f.Friends.Contains(me.Id) ? "FRIENDS" : "NONE",
					["presence"] = Online(f) ? "ONLINE" : "OFFLINE",
				});
			}
			return list;
		}

		JsonObject MatchJson(Match match)
		{
			JsonArray players = new JsonArray();
			foreach (Member m in match.Members.Where(m => m.Joined))
				players.Add(PlayerJson(Find(m.AccountId)));
			return new JsonObject { ["id"] = match.Id, ["name"] = match.Name, ["players"] = players };
		}

		JsonArray RealtimePlayers(Match match)
		{
			JsonArray players = new JsonArray();
			foreach (Member m in match.Members.Where(m => m.Realtime != null))
				players.Add(PlayerJson(Find(m.AccountId)));
			return players;
		}

		JsonObject RequestJson(MatchMakingRequest r)
		{
			JsonObject json = new JsonObject { ["id"] = r.Id, ["criteria"] = r.Criteria, ["completed"] = r.Completed };
			Match match;
			if (r.MatchId != null && m_matches.TryGetValue(r.MatchId, out match))
				json["match"] = MatchJson(match);
			return json;
		}

		JsonArray AchievementsJson(Account owner)
		{
			JsonArray list = new JsonArray();
			foreach (AchievementDefinition def in m_achievements)
			{
				JsonObject item = new JsonObject { ["id"] = def.Id, ["slug"] = def.Slug, ["name"] = def.Name, ["keyPath"] = def.KeyPath, ["threshold"] = def.Threshold };
				if (owner != null)
				{
					double value;
					if (!Numeric(GetPath(owner.Root, def.KeyPath), out value))
						value = 0;
					double threshold = Math.Max(1, def.Threshold);
					item["value"] = value;
					item["progress"] = Math.Max(0, Math.Min(1.0, value / threshold));
					item["complete"] = value >= threshold;
				}
				list.Add(item);
			}
			return list;
		}
		#endregion

		#region profile trees
		static JsonNode GetPath(JsonObject root, string keyPath)
		{
			JsonNode node = root;
			foreach (string key in keyPath.Split('.'))
			{
				JsonObject obj = node as JsonObject;
				if (obj == null || !obj.TryGetPropertyValue(key, out node))
					return null;
			}
			return node;
		}

		static void SetPath(JsonObject root, string keyPath, JsonNode value)
		{
			string[] keys = keyPath.Split('.');
			if (keys.Length < 2 || keys[0] != "data" || keys.Any(k => k.Length == 0))
				throw new Failure("INVALID", 400, "Profile key paths start with data.: " + keyPath);
			JsonObject node = root;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				JsonObject child = node[keys[i]] as JsonObject;
				if (child == null)
				{
					child = new JsonObject();
					node[keys[i]] = child;
				}
				node = child;
			}
			node[keys[keys.Length - 1]] = value;
		}

		static bool Numeric(JsonNode node, out double value)
		{
			value = 0;
			JsonValue v = node as JsonValue;
			return v != null && v.GetValueKind() == System.Text.Json.JsonValueKind.Number && v.TryGetValue(out value);
		}
		#endregion

		#region leaderboards
		JsonArray LeaderboardEntries(Account me, JsonObject q, bool aroundMe)
		{
			string slug = (string)q["slug"] ?? string.Empty;
			Leaderboard board;
			if (!m_leaderboards.TryGetValue(slug, out board))
				throw new Failure("NOT_FOUND", 404, "No leaderboard " + slug, new JsonObject { ["slug"] = slug });

			List<string> fields = new List<string>();
			foreach (JsonNode f in q["fields"] as JsonArray ?? new JsonArray())
				fields.Add((string)f);
			if (!fields.Contains(board.KeyPath))
				fields.Add(board.KeyPath);

			// rank every account that has the field; ties keep a fixed order by account id
			var ranked = new List<KeyValuePair<Account, double>>();
			foreach (Account a in m_accounts.Values)
			{
				double value;
				if (Numeric(GetPath(a.Root, board.KeyPath), out value))
					ranked.Add(new KeyValuePair<Account, double>(a, value));
			}
			ranked = ranked.OrderByDescending(p => p.Value).ThenBy(p => p.Key.Id, StringComparer.Ordinal).ToList();

			int first, count;
			if (aroundMe)
			{
				int mine = ranked.FindIndex(p => p.Key == me);
				if (mine < 0)
					return new JsonArray();
				first = Math.Max(0, mine - AROUND_ME);
				count = Math.Min(ranked.Count, mine + AROUND_ME + 1) - first;
			}
			else
			{
				int page = q["page"] != null ? (int)q["page"] : 1;
				if (page < 0)
				{
					first = 0;
					count = ranked.Count;
				}
				else
				{
					first = Math.Max(0, page - 1) * PAGE_SIZE;
					count = Math.Max(0, Math.Min(PAGE_SIZE, ranked.Count - first));
				}
			}

			JsonArray entries = new JsonArray();
			for (int i = first; i < first + count; i++)
			{
				entries.Add(new JsonObject
				{
					["rank"] = i + 1,
					["score"] = ranked[i].Value,
					["profile"] = ProfileJson(ranked[i].Key, fields),
				});
			}
			return entries;
		}
		#endregion

		#region matchmaking and matches
		JsonObject Submit(Session session, string criteria)
		{
			MatchMakingRequest mine = new MatchMakingRequest { Id = NewId(), Criteria = criteria, Session = session, Submitted = DateTime.UtcNow };
			MatchMakingRequest other = m_requests.FirstOrDefault(r => !r.Completed && r.Criteria == criteria && r.Session.Account != session.Account);
			if (other == null)
			{
				m_requests.Add(mine);
				return RequestJson(mine);
			}

			Match match = new Match { Id = NewId(), Name = criteria };
			match.Members.Add(new Member { AccountId = other.Session.Account.Id, Joined = true });
			match.Members.Add(new Member { AccountId = session.Account.Id, Joined = true });
			m_matches[match.Id] = match;
			m_requests.Remove(other);
			foreach (MatchMakingRequest r in new[] { other, mine })
			{
				r.Completed = true;
				r.MatchId = match.Id;
			}
			// the submitter's reply comes first, then its completion event
			Send(other.Session, new JsonObject { ["type"] = "mm.complete", ["request"] = RequestJson(other) });
			Send(session, new JsonObject { ["type"] = "mm.complete", ["request"] = RequestJson(mine) });
			return RequestJson(mine);
		}

		Match FindMatch(JsonObject q, Account me)
		{
			Match match;
			string id = (string)q["matchId"];
			if (id == null || !m_matches.TryGetValue(id, out match))
				throw new Failure("NOT_FOUND", 404, "No match " + id, new JsonObject { ["matchId"] = id });
			if (!match.Members.Any(m => m.AccountId == me.Id))
				throw new Failure("NOT_FOUND", 404, "Not a member of match " + id, new JsonObject { ["matchId"] = id });
			return match;
		}

		void LeaveRealtime(Match match, Member member, string eventType)
		{
			if (member.Realtime == null)
				return;
			member.Realtime = null;
			Account leaver = Find(member.AccountId);
			JsonArray players = RealtimePlayers(match);
			foreach (Member other in match.Members.Where(m => m.Realtime != null))
				Send(other.Realtime, new JsonObject { ["type"] = eventType, ["matchId"] = match.Id, ["player"] = PlayerJson(leaver), ["players"] = players.DeepClone() });
		}

		void LeaveMatch(Match match, Account leaver, string realtimeEvent)
		{
			Member member = match.Members.FirstOrDefault(m => m.AccountId == leaver.Id);
			if (member == null)
				return;
			LeaveRealtime(match, member, realtimeEvent);
			match.Members.Remove(member);
			// invited players count as members: they hear of the leave too
			foreach (Member other in match.Members)
				Notify(Find(other.AccountId), new JsonObject { ["type"] = "match.player_left", ["match"] = MatchJson(match), ["player"] = PlayerJson(leaver) }, false);
			if (match.Members.Count == 0)
				m_matches.Remove(match.Id);
		}
		#endregion
	}
}
