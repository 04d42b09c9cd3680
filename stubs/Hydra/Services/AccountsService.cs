// Stand-in for the game-server SDK (AgoraGames.Hydra): the accounts service (Client.Account).
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Models;

namespace AgoraGames.Hydra.Services
{
	public delegate void AccountCallback(Account account, Request request);
	public delegate void FriendRequestHandler(string accountId);

	public class AccountsService
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal AccountsService(global::AgoraGames.Hydra.Models.Client client)
		{
			m_client = client;
		}

		/// <summary>Another account added me as a friend (its id); raised while I am online, or after my next startup.</summary>
		public event FriendRequestHandler FriendRequested;

		internal void RaiseFriendRequested(string accountId)
		{
			if (FriendRequested != null)
				FriendRequested(accountId);
		}

		public void Load(string accountId, AccountCallback callback)
		{
			m_client.Call("account.load", new JsonObject { ["id"] = accountId }, reply =>
			{
				Account account = reply.Request.HasError() ? null : new Account(m_client, (JsonObject)reply.Json["account"]);
				if (callback != null)
					callback(account, reply.Request);
			});
		}

		/// <summary>Creates an account with a username and password (no login); a taken name fails with "The username is already taken" and Param["username"].</summary>
		public void CreateAccount(string username, string password, AccountCallback callback)
		{
			m_client.connection.Send("account.create", new JsonObject { ["username"] = username, ["password"] = password }, reply =>
			{
				Account account = reply.Request.HasError() ? null : new Account(m_client, (JsonObject)reply.Json["account"]);
				if (callback != null)
					callback(account, reply.Request);
			});
		}
	}
}
