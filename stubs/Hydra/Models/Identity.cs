// Stand-in for the game-server SDK (AgoraGames.Hydra): an account's public identity.
using System.Text.Json.Nodes;

namespace AgoraGames.Hydra.Models
{
	public class Identity
	{
		public Identity()
		{
			UserName = string.Empty;
			Avatar = string.Empty;
		}

		internal Identity(JsonObject json) : this()
		{
			Update(json);
		}

		internal void Update(JsonObject json)
		{
			if (json == null)
				return;
			UserName = (string)json["username"] ?? string.Empty;
			Avatar = (string)json["avatar"] ?? string.Empty;
		}

		internal JsonObject ToJson()
		{
			return new JsonObject { ["username"] = UserName, ["avatar"] = Avatar };
		}

		public string UserName { get; set; }
		public string Avatar { get; set; }
	}
}
