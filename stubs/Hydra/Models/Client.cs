// Stand-in for the game-server SDK (AgoraGames.Hydra): the client session (one per process,
// Client.Instance). It logs in, holds my account, my profile and the achievement definitions, owns
// the services, and routes the server's events to the objects the game holds (matches, realtime
// sessions, matchmaking requests). Events and callbacks run on the main thread, from the queue.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Core;
using AgoraGames.Hydra.Services;

namespace AgoraGames.Hydra.Models
{
	public class Client
	{
		static Client s_instance;

		public static Client Instance
		{
			get
			{
				if (s_instance == null)
					s_instance = new Client();
				return s_instance;
			}
		}

		internal readonly Connection connection;
		readonly Dictionary<string, Match> m_matches = new Dictionary<string, Match>();
		readonly Dictionary<string, MatchMakingRequest> m_requests = new Dictionary<string, MatchMakingRequest>();

		Client()
		{
			connection = new Connection(OnEvent);
			Account = new AccountsService(this);
			Profile = new ProfilesService(this);
			MatchMaking = new MatchMakingService(this);
			Match = new MatchesService(this);
			Leaderboards = new LeaderboardsService(this);
			Achievements = new AchievementsService(this);
			AllAchievements = new Dictionary<string, Achievement>();
		}

		public Account MyAccount { get; private set; }
		public Profile MyProfile { get; private set; }
		public bool IsLoggedIn { get { return MyAccount != null; } }
		public AccountsService Account { get; private set; }
		public ProfilesService Profile { get; private set; }
		public MatchMakingService MatchMaking { get; private set; }
		public MatchesService Match { get; private set; }
		public LeaderboardsService Leaderboards { get; private set; }
		public AchievementsService Achievements { get; private set; }
		/// <summary>Achievement definitions by id, as the server defines them.</summary>
		public Dictionary<string, Achievement> AllAchievements { get; private set; }

		/// <summary>Logs in (ending any session this client had) and loads the account, its profile and what data asks for.</summary>
		public void Startup(HydraAuth auth, StartupData data, HydraRequestHandler handler)
		{
			JsonObject credentials = new JsonObject();
			if (auth != null)
			{
				if (auth.Username != null) credentials["username"] = auth.Username;
				if (auth.Password != null) credentials["password"] = auth.Password;
				if (auth.DeviceId != null) credentials["device"] = auth.DeviceId;
				if (auth.RecoveryCode != null) credentials["recoveryCode"] = auth.RecoveryCode;
			}
			if (!connection.hasSession)
				connection.ResolveServer();
			connection.Send("startup", new JsonObject { ["auth"] = credentials }, reply =>
			{
				if (reply.Request.HasError())
				{
					Complete(handler, reply.Request);
					return;
				}
				ForgetSession();
				MyAccount = new Account(this, reply.Json["account"] as JsonObject);
				MyProfile = new Profile(this, reply.Json["profile"] as JsonObject);
				MyAccount.userName = (string)reply.Json["username"] ?? string.Empty;
				MyAccount.Email = (string)reply.Json["email"] ?? string.Empty;
				MyAccount.HasPassword = reply.Json["hasPassword"] != null && (bool)reply.Json["hasPassword"];

				Request startup = reply.Request;
				Action loadFriends = () =>
				{
					if ((data & StartupData.FRIENDS) != 0)
						MyAccount.LoadFriends(r => Complete(handler, startup));
					else
						Complete(handler, startup);
				};
				if ((data & StartupData.ACHIEVEMENTS) != 0)
					Achievements.Load(r => loadFriends());
				else
					loadFriends();
			});
		}

		/// <summary>Ends the session on the server; my account is gone at once.</summary>
		public void Shutdown(HydraRequestHandler handler = null)
		{
			bool had = MyAccount != null;
			ForgetSession();
			if (!had)
			{
				Fail(handler, "shutdown", "Not logged in", HydraErrorCode.UNAUTHORIZED);
				return;
			}
			connection.Send("shutdown", null, reply => Complete(handler, reply.Request));
		}

		/// <summary>The same as Shutdown: the next Startup chooses the account.</summary>
		public void Logout(HydraRequestHandler handler = null)
		{
			Shutdown(handler);
		}

		void ForgetSession()
		{
			MyAccount = null;
			MyProfile = null;
			m_matches.Clear();
			m_requests.Clear();
		}

		#region plumbing for the models and services
		/// <summary>Sends a call that needs a login; without one the callback gets an error (later, from the queue).</summary>
		internal void Call(string operation, JsonObject body, Action<Reply> onReply)
		{
			if (MyAccount == null)
			{
				Request request = new Request(operation, "Not logged in", HydraErrorCode.UNAUTHORIZED);
				Dispatcher.Post(() => onReply(new Reply { Json = new JsonObject(), Request = request }));
				return;
			}
			connection.Send(operation, body, onReply);
		}

		internal static void Complete(HydraRequestHandler handler, Request request)
		{
			if (handler != null)
				handler(request);
		}

		internal static void Fail(HydraRequestHandler handler, string operation, string error, HydraErrorCode code)
		{
			Request request = new Request(operation, error, code);
			Dispatcher.Post(() => Complete(handler, request));
		}

		internal void SetAchievements(JsonArray list)
		{
			Dictionary<string, Achievement> all = new Dictionary<string, Achievement>();
			foreach (JsonNode node in list ?? new JsonArray())
			{
				Achievement a = new Achievement(node as JsonObject);
				all[a.Id] = a;
			}
			AllAchievements = all;
		}

		internal Match MatchFor(JsonObject json)
		{
			if (json == null)
				return null;
			string id = (string)json["id"];
			Match match;
			if (!m_matches.TryGetValue(id, out match))
			{
				match = new Match(this, id);
				m_matches[id] = match;
			}
			match.Update(json);
			return match;
		}

		internal MatchMakingRequest RequestFor(JsonObject json)
		{
			string id = (string)json["id"];
			MatchMakingRequest request;
			if (!m_requests.TryGetValue(id, out request))
			{
				request = new MatchMakingRequest(id);
				m_requests[id] = request;
			}
			request.IsCompleted = json["completed"] != null && (bool)json["completed"];
			if (json["match"] is JsonObject)
				request.Match = MatchFor((JsonObject)json["match"]);
			return request;
		}

		void OnEvent(JsonObject e)
		{
			if (MyAccount == null)
				return;
			string type = (string)e["type"];
			Match match;
			switch (type)
			{
			case "mm.complete":
				MatchMaking.Raise(type, RequestFor((JsonObject)e["request"]));
				break;
			case "mm.timeout":
			case "mm.cancel":
				{
					MatchMakingRequest request = RequestFor((JsonObject)e["request"]);
					m_requests.Remove(request.Id);
					MatchMaking.Raise(type, request);
					break;
				}
			case "match.invited":
				Match.RaiseInvited(new MatchInviteNotificationArgs(MatchFor((JsonObject)e["match"]), new MatchPlayer((JsonObject)e["player"])));
				break;
			case "match.player_joined":
			case "match.player_left":
				match = MatchFor((JsonObject)e["match"]);
				match.Raise(type, new MatchPlayerNotificationArgs(match, new MatchPlayer((JsonObject)e["player"])));
				break;
			case "rt.joined":
			case "rt.player_connected":
			case "rt.player_disconnected":
			case "rt.player_left":
			case "rt.message":
				if (m_matches.TryGetValue((string)e["matchId"], out match) && match.RealtimeSession != null)
					match.RealtimeSession.OnEvent(type, e);
				break;
			case "friend.request":
				Account.RaiseFriendRequested((string)e["accountId"]);
				break;
			}
		}
		#endregion
	}
}
