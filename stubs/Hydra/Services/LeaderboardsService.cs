// Stand-in for the game-server SDK (AgoraGames.Hydra): leaderboards (Client.Leaderboards). A
// leaderboard ranks every account by the number at its profile key path (highest first, ranks from
// 1); Show gives a page (20 rows) of it, AroundMe the rows around mine (empty when I have no value).
// The callback always gets a list (empty on error).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public delegate void LeaderboardCallback(List<LeaderboardEntry> entries, Request request);

	public class LeaderboardOptions
	{
		internal int page = 1;
		internal List<string> fields = new List<string>();

		/// <summary>Page from 1; -1 means every row.</summary>
		public void SetPage(int page)
		{
			this.page = page;
		}

		/// <summary>Profile key paths ("data.<section>.<stat>") each row carries in Profile.RawRoot.</summary>
		public void SetFields(List<string> fields)
		{
			this.fields = fields != null ? new List<string>(fields) : new List<string>();
		}
	}

	public class LeaderboardsService
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal LeaderboardsService(global::AgoraGames.Hydra.Models.Client client)
		{
			m_client = client;
		}

		/// <summary>Defines (or redefines) the leaderboard slug as a ranking by the number at keyPath.</summary>
		public void Define(string slug, string keyPath, HydraRequestHandler handler)
		{
			m_client.Call("leaderboards.define", new JsonObject { ["slug"] = slug, ["keyPath"] = keyPath }, reply =>
			{
				if (handler != null)
					handler(reply.Request);
			});
		}

		public void Show(string slug, LeaderboardOptions options, LeaderboardCallback callback)
		{
			Query("leaderboards.show", slug, options, callback);
		}

		public void AroundMe(string slug, LeaderboardOptions options, LeaderboardCallback callback)
		{
			Query("leaderboards.around", slug, options, callback);
		}

		void Query(string operation, string slug, LeaderboardOptions options, LeaderboardCallback callback)
		{
			options = options ?? new LeaderboardOptions();
			JsonArray fields = new JsonArray();
			foreach (string field in options.fields)
				fields.Add(field);
			JsonObject body = new JsonObject { ["slug"] = slug, ["page"] = options.page, ["fields"] = fields };
			m_client.Call(operation, body, reply =>
			{
				List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
				JsonArray list = reply.Json["entries"] as JsonArray;
				if (!reply.Request.HasError() && list != null)
				{
					foreach (JsonNode node in list)
						entries.Add(new LeaderboardEntry(m_client, (JsonObject)node));
				}
				if (callback != null)
					callback(entries, reply.Request);
			});
		}
	}
}
