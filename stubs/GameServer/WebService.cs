// Stand-in for the studio's web endpoints and its CDN: posses (bw_385_posse.php), the contest
// (bw_839_ticket.php), the worldwide games-played counter (gp_941_get.php, gp_941_process.php) and
// the CDN files (the AppVersion text). Requests are routed by file name, whatever folder the
// game's address puts them in. Everything is kept in memory and every reply is computed from the
// request and that state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Web;

namespace GameServer
{
	public class WebService
	{
		public const int MAX_POSSE_MEMBERS = 10;
		const int LEADERBOARD_SIZE = 13;

		class PosseMember
		{
			public string Name;
			public string Account;
			public int Win, Tie, Loss, Disconnects;
		}

		class PosseRecord
		{
			public string Name;
			public string Leader;
			public List<PosseMember> Members = new List<PosseMember>();
			public int Win, Tie, Loss;
			public int Points { get { return Win * 2 + Tie; } }
		}

		class ContestEntry
		{
			public string Name;
			public string Account;
			public string Avatar = string.Empty;
			public string Email = string.Empty;
			public int Score;
			public int Games;
		}

		readonly ServerOptions m_options;
		readonly List<PosseRecord> m_posses = new List<PosseRecord>();
		readonly List<ContestEntry> m_contest = new List<ContestEntry>();
		readonly DateTime m_contestStart;
		readonly DateTime m_contestEnd;
		long m_gamesPlayed;

		public WebService(ServerOptions options)
		{
			m_options = options;
			m_contestStart = DateTime.UtcNow;
			m_contestEnd = m_contestStart.AddHours(options.ContestHours);
		}

		/// <summary>Count of games reported to gp_941_process.php.</summary>
		public long GamesPlayed { get { return m_gamesPlayed; } }

		public WebReply Handle(string path, string query, string body, string contentType)
		{
			string file = path.Substring(path.LastIndexOf('/') + 1);
			NameValueCollection args = HttpUtility.ParseQueryString(query ?? string.Empty);
			if (!string.IsNullOrEmpty(body) && (contentType ?? string.Empty).Contains("form-urlencoded"))
				args.Add(HttpUtility.ParseQueryString(body));

			switch (file)
			{
			case "bw_385_posse.php": return WebReply.Text(Posse(args));
			case "bw_839_ticket.php": return WebReply.Text(Contest(args));
			case "gp_941_get.php": return WebReply.Text(m_gamesPlayed.ToString());
			case "gp_941_process.php":
				if (string.IsNullOrEmpty(args["key"]))
					return WebReply.Text("MISSING_KEY");
				m_gamesPlayed++;
				return WebReply.Text(m_gamesPlayed.ToString());
			default: return Cdn(file);
			}
		}

		#region CDN
		WebReply Cdn(string file)
		{
			if (file.StartsWith("AppVersion", StringComparison.OrdinalIgnoreCase))
				return WebReply.Text(m_options.AppVersion);

			if (!string.IsNullOrEmpty(m_options.CdnFolder) && file.Length > 0 && file.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
			{
				string full = Path.Combine(m_options.CdnFolder, file);
				if (File.Exists(full))
					return new WebReply { Body = File.ReadAllBytes(full), ContentType = "application/octet-stream" };
			}
			return WebReply.Text("404 Not Found", 404);
		}
		#endregion

		#region Posse
		string Posse(NameValueCollection args)
		{
			string action = args["action"];
			string member = args["HydraName"];
			string account = args["HydraAcct"];
			string name = (args["Name"] ?? string.Empty).Trim();

			if (action == "GetLeaderboard")
				return PosseLeaderboard();

			if (string.IsNullOrEmpty(action) || string.IsNullOrEmpty(member) || string.IsNullOrEmpty(account))
				return "FAILED_ACCESS";

			PosseRecord mine = PosseOf(account);
			PosseRecord named = string.IsNullOrEmpty(name) ? null : m_posses.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

			switch (action)
			{
			case "CheckPosse":
				if (mine == null)
					return "POSSE_NOT_MEMBER";
				PosseMemberOf(mine, account).Name = member;
				return PosseJson(mine).ToJsonString();

			case "CreatePosse":
				if (string.IsNullOrEmpty(name))
					return "FAILED_ACCESS";
				if (mine != null)
					return "POSSE_ALREADY_MEMBER";
				if (named != null)
					return "POSSE_NAME_TAKEN";
				PosseRecord created = new PosseRecord { Name = name, Leader = account };
				created.Members.Add(new PosseMember { Name = member, Account = account });
				m_posses.Add(created);
				return "POSSE_CREATED";

			case "JoinPosse":
				if (named == null)
					return "POSSE_NOT_FOUND";
				if (mine != null)
					return "POSSE_ALREADY_MEMBER";
				if (named.Members.Count >= MAX_POSSE_MEMBERS)
					return "POSSE_FULL";
				named.Members.Add(new PosseMember { Name = member, Account = account });
				return "POSSE_JOINED";

			case "LeavePosse":
				if (named == null)
					return "POSSE_NOT_FOUND";
				if (named != mine)
					return "POSSE_NOT_MEMBER";
				RemoveFromPosse(named, account);
				return "POSSE_LEFT";

			case "DestroyPosse":
				if (named == null)
					return "POSSE_NOT_FOUND";
				if (named != mine)
					return "POSSE_NOT_MEMBER";
				if (named.Leader != account)
					return "POSSE_NOT_CREATOR";
				m_posses.Remove(named);
				return "POSSE_DESTROYED";

			case "RemoveMember":
				if (named == null)
					return "POSSE_NOT_FOUND";
				if (named != mine || named.Leader != account)
					return "POSSE_NOT_CREATOR";
				PosseMember removed = named.Members.FirstOrDefault(m => string.Equals(m.Name, args["removeName"], StringComparison.OrdinalIgnoreCase));
				if (removed == null)
					return "POSSE_NOT_MEMBER";
				RemoveFromPosse(named, removed.Account);
				return "POSSE_MEMBER_REMOVED";

			case "AddGame":
				if (mine == null || (named != null && named != mine))
					return "NO_GAME_ADDED";
				PosseMember me = PosseMemberOf(mine, account);
				bool disconnect = args["Disconnect"] == "true";
				switch (args["gameResult"])
				{
				case "Win": me.Win++; mine.Win++; break;
				case "Tie": me.Tie++; mine.Tie++; break;
				case "Loss": me.Loss++; mine.Loss++; break;
				default:
					if (!disconnect)
						return "NO_GAME_ADDED";
					break;
				}
				if (disconnect)
				{
					me.Disconnects++;
					return "DISCONNECT_ADDED";
				}
				return "GAME_ADDED";
			}
			return "FAILED_ACCESS";
		}

		PosseRecord PosseOf(string account)
		{
			return m_posses.FirstOrDefault(p => p.Members.Any(m => m.Account == account));
		}

		static PosseMember PosseMemberOf(PosseRecord posse, string account)
		{
			return posse.Members.First(m => m.Account == account);
		}

		void RemoveFromPosse(PosseRecord posse, string account)
		{
			posse.Members.RemoveAll(m => m.Account == account);
			if (posse.Members.Count == 0)
				m_posses.Remove(posse);
			else if (posse.Leader == account)
				posse.Leader = posse.Members[0].Account;
		}

		List<PosseRecord> RankedPosses()
		{
			return m_posses.OrderByDescending(p => p.Points).ThenBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList();
		}

		JsonObject PosseJson(PosseRecord posse)
		{
			JsonArray members = new JsonArray();
			foreach (PosseMember m in posse.Members)
			{
				members.Add(new JsonObject
				{
					["name"] = m.Name, ["posseName"] = posse.Name, ["account"] = m.Account,
					["disconnects"] = m.Disconnects, ["win"] = m.Win, ["tie"] = m.Tie, ["loss"] = m.Loss,
				});
			}
			return new JsonObject
			{
				["name"] = posse.Name,
				["leadername"] = PosseMemberOf(posse, posse.Leader).Name,
				["win"] = posse.Win, ["tie"] = posse.Tie, ["loss"] = posse.Loss,
				["rank"] = RankedPosses().IndexOf(posse) + 1,
				["type"] = "posse",
				["count"] = posse.Members.Count,
				["members"] = members,
			};
		}

		string PosseLeaderboard()
		{
			JsonArray posses = new JsonArray();
			List<PosseRecord> ranked = RankedPosses();
			for (int i = 0; i < ranked.Count && i < LEADERBOARD_SIZE; i++)
			{
				PosseRecord p = ranked[i];
				posses.Add(new JsonObject
				{
					["type"] = "posse", ["rank"] = i + 1, ["count"] = p.Members.Count, ["name"] = p.Name,
					["win"] = p.Win, ["tie"] = p.Tie, ["loss"] = p.Loss,
				});
			}
			return new JsonObject { ["posses"] = posses }.ToJsonString();
		}
		#endregion

		#region Contest
		bool ContestActive { get { return DateTime.UtcNow < m_contestEnd; } }

		string Contest(NameValueCollection args)
		{
			string action = args["action"];
			string name = args["HydraName"] ?? string.Empty;
			string account = args["HydraAcct"];
			ContestEntry entry = m_contest.FirstOrDefault(e => e.Name == name || (account != null && e.Account == account));

			switch (action)
			{
			case "GetLeaderboard":
				return ContestLeaderboard(name, entry);

			case "CheckStatus":
				return entry != null ? "ALREADY_ADDED" : "NOT_ADDED";

			case "JoinLeaderboard":
				if (entry != null)
					return "ALREADY_ADDED";
				if (string.IsNullOrEmpty(args["HydraEmail"]))
					return "NO_EMAIL";
				m_contest.Add(new ContestEntry { Name = name, Account = account, Avatar = args["Avatar"] ?? string.Empty, Email = args["HydraEmail"] });
				return "USER_ADDED";

			case "AddGame":
				if (entry == null || !ContestActive)
					return "NO_GAME_ADDED";
				int score;
				int.TryParse(args["matchScore"], out score);
				entry.Name = name;
				entry.Games++;
				entry.Score = Math.Max(entry.Score, score);
				if (!string.IsNullOrEmpty(args["Avatar"]))
					entry.Avatar = args["Avatar"];
				return "GAME_ADDED";
			}
			return "FAILED_ACCESS";
		}

		string ContestLeaderboard(string name, ContestEntry entry)
		{
			List<ContestEntry> ranked = m_contest.OrderByDescending(e => e.Score).ThenBy(e => e.Name, StringComparer.Ordinal).ToList();
			JsonArray leaders = new JsonArray();
			for (int i = 0; i < ranked.Count && i < LEADERBOARD_SIZE; i++)
			{
				ContestEntry e = ranked[i];
				leaders.Add(new JsonObject
				{
					["leadername"] = e.Name, ["avatar"] = e.Avatar, ["rank"] = i + 1, ["score"] = e.Score,
					["type"] = "player", ["count"] = e.Games,
				});
			}
			TimeSpan left = m_contestEnd - DateTime.UtcNow;
			return new JsonObject
			{
				["rank"] = entry != null ? ranked.IndexOf(entry) + 1 : 0,
				["count"] = entry != null ? entry.Games : 0,
				["avatar"] = entry != null ? entry.Avatar : string.Empty,
				["score"] = entry != null ? entry.Score : 0,
				["name"] = name,
				["type"] = "player",
				["lbname"] = "Contest",
				["lbslug"] = "contest-" + m_contestStart.ToString("yyyyMMdd"),
				["active"] = ContestActive,
				["hours"] = Math.Max(0, (int)Math.Ceiling(left.TotalHours)),
				["contestEnd"] = m_contestEnd.ToString("yyyy-MM-dd HH:mm:ss"),
				["contestDescription"] = "Best single match score until " + m_contestEnd.ToString("yyyy-MM-dd HH:mm") + " UTC; " + ranked.Count + " entered.",
				["leaders"] = leaders,
			}.ToJsonString();
		}
		#endregion
	}
}
