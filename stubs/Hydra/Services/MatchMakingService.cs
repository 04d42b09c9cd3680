// Stand-in for the game-server SDK (AgoraGames.Hydra): matchmaking (Client.MatchMaking). Requests
// with the same criteria from two accounts are paired into a new match; each side then gets
// MatchmakingComplete. The server gives up on a request after a minute (MatchmakingTimeout).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Core;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public delegate void MatchMakingRequestCallback(MatchMakingRequest request, Request result);
	public delegate void MatchMakingRequestHandler(MatchMakingRequest request);

	public class MatchMakingService
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal MatchMakingService(global::AgoraGames.Hydra.Models.Client client)
		{
			m_client = client;
		}

		/// <summary>The server sends no ticks in this stand-in.</summary>
		public event MatchMakingRequestHandler MatchmakingTick;
		public event MatchMakingRequestHandler MatchmakingComplete;
		public event MatchMakingRequestHandler MatchmakingTimeout;
		public event MatchMakingRequestHandler MatchmakingCancel;

		internal void Raise(string type, MatchMakingRequest request)
		{
			MatchMakingRequestHandler handler = type == "mm.complete" ? MatchmakingComplete : type == "mm.timeout" ? MatchmakingTimeout : MatchmakingCancel;
			if (handler != null)
				handler(request);
		}

		public void Submit(string criteria, Dictionary<string, object> data, MatchMakingRequestCallback callback)
		{
			JsonObject body = new JsonObject { ["criteria"] = criteria };
			if (data != null)
				body["data"] = Values.ToJson(data);
			m_client.Call("matchmaking.submit", body, reply =>
			{
				MatchMakingRequest request = reply.Request.HasError() ? null : m_client.RequestFor((JsonObject)reply.Json["request"]);
				if (callback != null)
					callback(request, reply.Request);
			});
		}

		public void Cancel(string requestId, HydraRequestHandler handler = null)
		{
			m_client.Call("matchmaking.cancel", new JsonObject { ["id"] = requestId }, reply =>
			{
				if (handler != null)
					handler(reply.Request);
			});
		}
	}
}
