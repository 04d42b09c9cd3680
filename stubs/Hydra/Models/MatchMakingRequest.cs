// Stand-in for the game-server SDK (AgoraGames.Hydra): a matchmaking request; when the server pairs
// it, IsCompleted is true and Match is the new match.
namespace AgoraGames.Hydra.Models
{
	public class MatchMakingRequest
	{
		internal MatchMakingRequest(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
		public bool IsCompleted { get; internal set; }
		public Match Match { get; internal set; }
	}
}
