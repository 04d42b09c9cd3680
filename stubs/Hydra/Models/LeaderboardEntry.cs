// Stand-in for the game-server SDK (AgoraGames.Hydra): one row of a leaderboard. Profile carries
// the account and, in RawRoot["data"], the fields the query asked for.
using System.Text.Json.Nodes;

namespace AgoraGames.Hydra.Models
{
	public class LeaderboardEntry
	{
		internal LeaderboardEntry(global::AgoraGames.Hydra.Models.Client client, JsonObject json)
		{
			Rank = (int)json["rank"];
			Score = (double)json["score"];
			Profile = new Profile(client, (JsonObject)json["profile"]);
		}

		public Profile Profile { get; private set; }
		public int Rank { get; private set; }
		public double Score { get; private set; }
	}
}
