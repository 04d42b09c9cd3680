// Stand-in for the game-server SDK (AgoraGames.Hydra): an entry of my friend list. Visibility is
// NONE until the friend has added me too; Presence is ONLINE while the friend has a live session.
using System;
using System.Text.Json.Nodes;

namespace AgoraGames.Hydra.Models
{
	public enum Visibility
	{
		NONE,
		FRIENDS,
	}

	public enum Presence
	{
		OFFLINE,
		ONLINE,
	}

	public class Friend
	{
		internal Friend(JsonObject json)
		{
			AccountId = (string)json["accountId"];
			Identity = new Identity(json["identity"] as JsonObject);
			Visibility visibility;
			Enum.TryParse((string)json["visibility"], out visibility);
			Visibility = visibility;
			Presence presence;
			Enum.TryParse((string)json["presence"], out presence);
			Presence = presence;
		}

		public string AccountId { get; private set; }
		public Identity Identity { get; private set; }
		public Visibility Visibility { get; private set; }
		public Presence Presence { get; private set; }
	}
}
