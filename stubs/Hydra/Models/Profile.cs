// Stand-in for the game-server SDK (AgoraGames.Hydra): an account's profile, a tree whose "data"
// subtree holds the game's values ({section: {stat: value}}) as Dictionary<object,object> with
// bool, Int64, UInt64, double and string leaves. My profile (Client.MyProfile) saves values by key
// path ("data.<section>.<stat>") and reloads from the server.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Core;

namespace AgoraGames.Hydra.Models
{
	public class Profile
	{
		readonly global::AgoraGames.Hydra.Models.Client m_client;

		internal Profile(global::AgoraGames.Hydra.Models.Client client, JsonObject json)
		{
			m_client = client;
			Update(json);
		}

		void Update(JsonObject json)
		{
			AccountId = (string)json["accountId"];
			Account = new Account(m_client, json["account"] as JsonObject);
			RawRoot = Values.Map(json["root"]);
		}

		public string AccountId { get; private set; }
		public Account Account { get; private set; }
		/// <summary>The whole tree: {"data": {...}}.</summary>
		public Dictionary<object, object> RawRoot { get; private set; }

		/// <summary>The "data" subtree (never null).</summary>
		public Dictionary<object, object> Data
		{
			get
			{
				object data;
				Dictionary<object, object> map = RawRoot.TryGetValue("data", out data) ? data as Dictionary<object, object> : null;
				if (map == null)
				{
					map = new Dictionary<object, object>();
					RawRoot["data"] = map;
				}
				return map;
			}
		}

		/// <summary>Writes each value at its key path ("data.<section>.<stat>") on the server, then holds the server's copy.</summary>
		public void Save(Dictionary<string, object> values, HydraRequestHandler handler)
		{
			JsonObject body = new JsonObject();
			JsonObject map = new JsonObject();
			foreach (KeyValuePair<string, object> pair in values)
				map[pair.Key] = Values.ToJson(pair.Value);
			body["values"] = map;
			m_client.Call("profile.save", body, reply => Done(reply, handler));
		}

		/// <summary>Reads the server's copy of my profile again.</summary>
		public void Reload(HydraRequestHandler handler)
		{
			m_client.Call("profile.load", new JsonObject { ["accountId"] = AccountId }, reply => Done(reply, handler));
		}

		void Done(Reply reply, HydraRequestHandler handler)
		{
			if (!reply.Request.HasError() && reply.Json["profile"] is JsonObject)
				Update((JsonObject)reply.Json["profile"]);
			if (handler != null)
				handler(reply.Request);
		}
	}
}
