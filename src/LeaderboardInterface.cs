/*
 * Lists the leaderboard kinds and the query contract. The two GetMy calls return rank with rating
 * or score through out parameters, and GetLeaderboard returns one cache per LeaderboardType.
 */
using UnityEngine;


public enum LeaderboardType
{
	HIGH_SCORE_ALL_TIME,
	TOP_13_MARSHALS,
	
	USER_HIGH_SCORE,
	USER_MARSHAL_RATING,
	
	TOP_13_POSSES,
	TOP_13_CONTEST,
}


// leaderboard fetch and query
public interface LeaderboardInterface
{
	// current user's associated data
	void GetMyMarshalData(out int rank, out int rating);
	void GetMyOverallData(out int rank, out int score);
	
	// remote access
	LeaderboardCache GetLeaderboard(LeaderboardType leaderboard);
	
	// manual update
	void UpdateLeaderboards();
}
