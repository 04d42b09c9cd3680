// Stand-in for the game-server SDK (AgoraGames.Hydra): the realtime session of a match. The server
// relays what one player sends to the others, in order; players joining, leaving or dropping out
// come as events. Event names keep the SDK's spelling ("Recieved").
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Core;

namespace AgoraGames.Hydra.Models
{
	public delegate void RealtimeJoinedHandler(bool joined);
	public delegate void RealtimePlayerHandler(RealtimePlayer player);
	public delegate void RealtimeObjectHandler(object message);
	public delegate void RealtimeBytesHandler(byte[] message);
	public delegate void RealtimeStringHandler(string message);

	public class RealtimePlayer
	{
		internal RealtimePlayer(JsonObject json)
		{
			AccountId = (string)json["accountId"];
			Identity = new Identity(json["identity"] as JsonObject);
		}

		public string AccountId { get; private set; }
		public Identity Identity { get; private set; }
	}

	public class RealtimeSession
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;
		readonly Match m_match;
		internal bool left;

		internal RealtimeSession(global::AgoraGames.Hydra.Models.Client client, Match match)
		{
			m_client = client;
			m_match = match;
			Players = new Dictionary<string, RealtimePlayer>();
			Account me = client.MyAccount;
			if (me != null)
				Players[me.Id] = new RealtimePlayer(new JsonObject { ["accountId"] = me.Id, ["identity"] = me.Identity.ToJson() });
		}

		/// <summary>The players in the session, by account id.</summary>
		public Dictionary<string, RealtimePlayer> Players { get; private set; }

		public event RealtimeJoinedHandler Joined;
		public event RealtimePlayerHandler PlayerConnected;
		public event RealtimePlayerHandler PlayerDisconnected;
		public event RealtimePlayerHandler PlayerLeft;
		/// <summary>The server does not resume dropped players in this stand-in.</summary>
		public event RealtimePlayerHandler PlayerReconnected;
		/// <summary>Only text messages are relayed in this stand-in.</summary>
		public event RealtimeObjectHandler MessageObjectRecieved;
		/// <summary>Only text messages are relayed in this stand-in.</summary>
		public event RealtimeBytesHandler MessageRecieved;
		public event RealtimeStringHandler MessageStringRecieved;

		internal void Join()
		{
			left = false;
			m_client.Call("realtime.join", new JsonObject { ["matchId"] = m_match.Id }, reply =>
			{
				if (reply.Request.HasError())
				{
					if (Joined != null && !left)
						Joined(false);
					return;
				}
				if (!left)
					SetPlayers(reply.Json["players"] as JsonArray);
			});
		}

		/// <summary>Sends text to the other players; false once the session is left.</summary>
		public bool SendOther(string message, bool reliable)
		{
			if (left || m_client.MyAccount == null)
				return false;
			m_client.Call("realtime.send", new JsonObject { ["matchId"] = m_match.Id, ["data"] = message }, null);
			return true;
		}

		public void LeaveSession()
		{
			if (left)
				return;
			left = true;
			m_client.Call("realtime.leave", new JsonObject { ["matchId"] = m_match.Id }, reply => { });
		}

		void SetPlayers(JsonArray players)
		{
			if (players == null)
				return;
			Dictionary<string, RealtimePlayer> map = new Dictionary<string, RealtimePlayer>();
			foreach (JsonNode node in players)
			{
				RealtimePlayer player = new RealtimePlayer((JsonObject)node);
				map[player.AccountId] = player;
			}
			Players = map;
		}

		internal void OnEvent(string type, JsonObject e)
		{
			if (left)
				return;
			if (type == "rt.message")
			{
				if (MessageStringRecieved != null)
					MessageStringRecieved((string)e["data"] ?? string.Empty);
				return;
			}

			SetPlayers(e["players"] as JsonArray);
			if (type == "rt.joined")
			{
				if (Joined != null)
					Joined(true);
				return;
			}

			RealtimePlayer player = new RealtimePlayer((JsonObject)e["player"]);
			RealtimePlayerHandler handler = type == "rt.player_connected" ? PlayerConnected : type == "rt.player_disconnected" ? PlayerDisconnected : PlayerLeft;
			if (handler != null)
				handler(player);
		}
	}
}
