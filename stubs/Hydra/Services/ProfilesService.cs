// Stand-in for the game-server SDK (AgoraGames.Hydra): the profiles service (Client.Profile).
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public delegate void ProfileCallback(Profile profile, Request request);

	public class ProfilesService
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal ProfilesService(global::AgoraGames.Hydra.Models.Client client)
		{
			m_client = client;
		}

		/// <summary>Loads any account's profile (read only).</summary>
		public void Load(string accountId, ProfileCallback callback)
		{
			m_client.Call("profile.load", new JsonObject { ["accountId"] = accountId }, reply =>
			{
				Profile profile = reply.Request.HasError() ? null : new Profile(m_client, (JsonObject)reply.Json["profile"]);
				if (callback != null)
					callback(profile, reply.Request);
			});
		}
	}
}
