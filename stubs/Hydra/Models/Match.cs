// Stand-in for the game-server SDK (AgoraGames.Hydra): a match (from matchmaking, or created and
// joined by invitation), its players, its events and its realtime session.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Core;

namespace AgoraGames.Hydra.Models
{
	public delegate bool MatchPlayerNotificationHandler(MatchPlayerNotificationArgs args);
	public delegate bool MatchUpdateNotificationHandler(MatchUpdateNotificationArgs args);
	public delegate bool MatchCompleteNotificationHandler(MatchCompleteNotificationArgs args);

	public class MatchPlayer
	{
		internal MatchPlayer(JsonObject json)
		{
			AccountId = (string)json["accountId"];
			Identity = new Identity(json["identity"] as JsonObject);
		}

		public string AccountId { get; private set; }
		public Identity Identity { get; private set; }
	}

	public class MatchPlayerNotificationArgs
	{
		internal MatchPlayerNotificationArgs(Match match, MatchPlayer player) { Match = match; Player = player; }
		public Match Match { get; private set; }
		public MatchPlayer Player { get; private set; }
	}

	public class MatchUpdateNotificationArgs
	{
		internal MatchUpdateNotificationArgs(Match match, MatchPlayer player, string notification) { Match = match; Player = player; Notification = notification; }
		public Match Match { get; private set; }
		public MatchPlayer Player { get; private set; }
		public string Notification { get; private set; }
	}

	public class MatchCompleteNotificationArgs
	{
		internal MatchCompleteNotificationArgs(Match match, MatchPlayer player, string notification) { Match = match; Player = player; Notification = notification; }
		public Match Match { get; private set; }
		public MatchPlayer Player { get; private set; }
		public string Notification { get; private set; }
	}

	public class MatchInviteNotificationArgs
	{
		internal MatchInviteNotificationArgs(Match match, MatchPlayer player) { Match = match; Player = player; }
		public Match Match { get; private set; }
		/// <summary>The player who invites.</summary>
		public MatchPlayer Player { get; private set; }
	}

	public class Match
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal Match(global::AgoraGames.Hydra.Models.Client client, string id)
		{
			m_client = client;
			Id = id;
			Name = string.Empty;
			Players = new List<MatchPlayer>();
		}

		public string Id { get; private set; }
		public string Name { get; private set; }
		/// <summary>The players who have joined (not those only invited).</summary>
		public List<MatchPlayer> Players { get; private set; }
		/// <summary>Set by JoinSession.</summary>
		public RealtimeSession RealtimeSession { get; private set; }

		public event MatchPlayerNotificationHandler PlayerJoined;
		public event MatchPlayerNotificationHandler PlayerLeft;
		/// <summary>The server sends no match updates in this stand-in.</summary>
		public event MatchUpdateNotificationHandler Updated;
		/// <summary>The server sends no match completion in this stand-in.</summary>
		public event MatchCompleteNotificationHandler Completed;

		internal void Update(JsonObject json)
		{
			Name = (string)json["name"] ?? Name;
			JsonArray players = json["players"] as JsonArray;
			if (players != null)
			{
				List<MatchPlayer> list = new List<MatchPlayer>();
				foreach (JsonNode node in players)
					list.Add(new MatchPlayer((JsonObject)node));
				Players = list;
			}
		}

		internal void Raise(string type, MatchPlayerNotificationArgs args)
		{
			MatchPlayerNotificationHandler handler = type == "match.player_joined" ? PlayerJoined : PlayerLeft;
			if (handler == null)
				return;
			foreach (MatchPlayerNotificationHandler h in handler.GetInvocationList())
				h(args);
		}

		public void Load(HydraRequestHandler handler)
		{
			m_client.Call("match.load", new JsonObject { ["matchId"] = Id }, reply =>
			{
				if (!reply.Request.HasError())
					Update((JsonObject)reply.Json["match"]);
				if (handler != null)
					handler(reply.Request);
			});
		}

		/// <summary>Joins the realtime session of the match; RealtimeSession is set at once, its players follow.</summary>
		public void JoinSession()
		{
			if (RealtimeSession == null || RealtimeSession.left)
				RealtimeSession = new RealtimeSession(m_client, this);
			RealtimeSession.Join();
		}

		public void Leave(HydraRequestHandler handler)
		{
			if (RealtimeSession != null)
				RealtimeSession.left = true;
			m_client.Call("match.leave", new JsonObject { ["matchId"] = Id }, reply =>
			{
				if (handler != null)
					handler(reply.Request);
			});
		}

		public void Invite(string accountId, HydraRequestHandler handler)
		{
			m_client.Call("match.invite", new JsonObject { ["matchId"] = Id, ["accountId"] = accountId }, reply =>
			{
				if (!reply.Request.HasError())
					Update((JsonObject)reply.Json["match"]);
				if (handler != null)
					handler(reply.Request);
			});
		}
	}
}
