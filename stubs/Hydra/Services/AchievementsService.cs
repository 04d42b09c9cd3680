// Stand-in for the game-server SDK (AgoraGames.Hydra): achievements (Client.Achievements). The
// server keeps the definitions (slug, profile key path, threshold) and computes an account's
// progress from its saved profile: min(1, value / threshold).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public delegate void AchievementProgressCallback(List<AchievementProgress> progress, Request request);

	public class AchievementsService
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal AchievementsService(global::AgoraGames.Hydra.Models.Client client)
		{
			m_client = client;
		}

		/// <summary>Defines (or redefines, by slug) achievements on the server; Client.AllAchievements follows.</summary>
		public void Define(List<Achievement> achievements, HydraRequestHandler handler)
		{
			JsonArray list = new JsonArray();
			foreach (Achievement a in achievements)
				list.Add(a.ToJson());
			m_client.Call("achievements.define", new JsonObject { ["achievements"] = list }, reply => Loaded(reply, handler));
		}

		/// <summary>Fetches the definitions into Client.AllAchievements.</summary>
		public void Load(HydraRequestHandler handler)
		{
			m_client.Call("achievements.list", null, reply => Loaded(reply, handler));
		}

		/// <summary>An account's progress on every defined achievement (null accountId: mine).</summary>
		public void Progress(string accountId, AchievementProgressCallback callback)
		{
			JsonObject body = new JsonObject();
			if (accountId != null)
				body["accountId"] = accountId;
			m_client.Call("achievements.progress", body, reply =>
			{
				List<AchievementProgress> result = new List<AchievementProgress>();
				JsonArray list = reply.Json["achievements"] as JsonArray;
				if (!reply.Request.HasError() && list != null)
				{
					foreach (JsonNode node in list)
						result.Add(new AchievementProgress(new Achievement((JsonObject)node), (JsonObject)node));
				}
				if (callback != null)
					callback(result, reply.Request);
			});
		}

		void Loaded(Core.Reply reply, HydraRequestHandler handler)
		{
			if (!reply.Request.HasError())
				m_client.SetAchievements(reply.Json["achievements"] as JsonArray);
			if (handler != null)
				handler(reply.Request);
		}
	}
}
