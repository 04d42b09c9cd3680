// Stand-in for the game-server SDK (AgoraGames.Hydra): matches (Client.Match): create one from a
// template and hear of invitations. An invitation goes to Invited's handlers; when none returns
// true, to UnhandledInvited.
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public delegate void MatchCallback(Match match, Request request);
	public delegate bool MatchInviteNotificationHandler(MatchInviteNotificationArgs args);
	public delegate void MatchUnhandledInviteHandler(MatchInviteNotificationArgs args);

	public class MatchesService
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal MatchesService(global::AgoraGames.Hydra.Models.Client client)
		{
			m_client = client;
		}

		public event MatchInviteNotificationHandler Invited;
		public event MatchUnhandledInviteHandler UnhandledInvited;

		internal void RaiseInvited(MatchInviteNotificationArgs args)
		{
			bool handled = false;
			if (Invited != null)
			{
				foreach (MatchInviteNotificationHandler h in Invited.GetInvocationList())
					handled |= h(args);
			}
			if (!handled && UnhandledInvited != null)
				UnhandledInvited(args);
		}

		/// <summary>A new match with me as its only player.</summary>
		public void CreateNew(string templateSlug, MatchCallback callback)
		{
			m_client.Call("match.create", new JsonObject { ["template"] = templateSlug }, reply =>
			{
				Match match = reply.Request.HasError() ? null : m_client.MatchFor((JsonObject)reply.Json["match"]);
				if (callback != null)
					callback(match, reply.Request);
			});
		}
	}
}
