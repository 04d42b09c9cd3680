// Stand-in for the game-server SDK (AgoraGames.Hydra): an account. For my account (MyAccount) it
// also loads the friend list, changes identity, username, password and email, issues a recovery
// code, and adds or removes friends.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Core;

namespace AgoraGames.Hydra.Models
{
	public delegate void RecoveryCodeCallback(string recoveryCode, Request request);

	public class Account
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;
		List<Friend> m_friends = new List<Friend>();

		internal Account(global::AgoraGames.Hydra.Models.Client client, JsonObject json)
		{
			m_client = client;
			Id = (string)json["id"];
			Identity = new Identity(json["identity"] as JsonObject);
			Email = string.Empty;
		}

		public string Id { get; private set; }
		public Identity Identity { get; private set; }

		/// <summary>My username as the server has it (empty until set); Identity.UserName may be edited locally.</summary>
		public string UserName { get { return userName ?? Identity.UserName; } }
		internal string userName;
		/// <summary>My email (empty until set).</summary>
		public string Email { get; internal set; }
		/// <summary>Whether my account has a password.</summary>
		public bool HasPassword { get; internal set; }

		/// <summary>Fetches my friend list; GetFriends returns it afterwards.</summary>
		public void LoadFriends(HydraRequestHandler handler)
		{
			m_client.Call("friends.load", null, reply => { Friends(reply); Complete(handler, reply); });
		}

		/// <summary>The friend list the last LoadFriends, AddFriendByUsername or RemoveFriend fetched.</summary>
		public List<Friend> GetFriends()
		{
			return new List<Friend>(m_friends);
		}

		public void UpdateIdentity(Identity identity, HydraRequestHandler handler)
		{
			JsonObject body = new JsonObject { ["identity"] = (identity ?? Identity).ToJson() };
			m_client.Call("account.update_identity", body, reply => { Update(reply); Complete(handler, reply); });
		}

		/// <summary>Sets my username; an error "The username is already taken" (code TAKEN) if another account has it.</summary>
		public void SetUsername(string username, HydraRequestHandler handler)
		{
			m_client.Call("account.set_username", new JsonObject { ["username"] = username }, reply => { Update(reply); Complete(handler, reply); });
		}

		public void SetPassword(string password, HydraRequestHandler handler)
		{
			m_client.Call("account.set_password", new JsonObject { ["password"] = password }, reply =>
			{
				if (!reply.Request.HasError())
					HasPassword = true;
				Complete(handler, reply);
			});
		}

		/// <summary>Sets my email; an error "The email is already in use" (code TAKEN) or "The email is invalid" (INVALID).</summary>
		public void SetEmail(string email, HydraRequestHandler handler)
		{
			m_client.Call("account.set_email", new JsonObject { ["email"] = email }, reply =>
			{
				if (!reply.Request.HasError())
					Email = email.Trim();
				Complete(handler, reply);
			});
		}

		/// <summary>Issues a new recovery code for my account (the previous one stops working); HydraAuth.FromRecoveryCode redeems it once.</summary>
		public void RequestRecoveryCode(RecoveryCodeCallback callback)
		{
			m_client.Call("account.recovery_code", null, reply =>
			{
				if (callback != null)
					callback(reply.Request.HasError() ? null : (string)reply.Json["code"], reply.Request);
			});
		}

		/// <summary>Adds a friend by username (error NOT_FOUND if none); the other side gets AccountsService.FriendRequested.</summary>
		public void AddFriendByUsername(string username, HydraRequestHandler handler)
		{
			m_client.Call("friends.add", new JsonObject { ["username"] = username }, reply => { Friends(reply); Complete(handler, reply); });
		}

		public void RemoveFriend(string accountId, HydraRequestHandler handler)
		{
			m_client.Call("friends.remove", new JsonObject { ["accountId"] = accountId }, reply => { Friends(reply); Complete(handler, reply); });
		}

		void Friends(Reply reply)
		{
			JsonArray list = reply.Json["friends"] as JsonArray;
			if (reply.Request.HasError() || list == null)
				return;
			List<Friend> friends = new List<Friend>();
			foreach (JsonNode node in list)
				friends.Add(new Friend((JsonObject)node));
			m_friends = friends;
		}

		void Update(Reply reply)
		{
			JsonObject account = reply.Json["account"] as JsonObject;
			if (reply.Request.HasError() || account == null)
				return;
			Identity.Update(account["identity"] as JsonObject);
			userName = Identity.UserName;
		}

		static void Complete(HydraRequestHandler handler, Reply reply)
		{
			if (handler != null)
				handler(reply.Request);
		}
	}
}
