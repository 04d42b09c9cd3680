/*
 * A LeaderboardCache holds one leaderboard's entries, reached by position through GetItemIndex or
 * by account through GetItemByAccountId. Each LeaderboardItem carries an account id, name, avatar
 * id, integer rank and float score, plus the ProfileGetInterface members.
 */
using UnityEngine;

using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Exceptions;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Parameters;


public interface LeaderboardItem : ProfileGetInterface
{
	string accountId 	{ get; }
	string name 		{ get; }
	string avatarId		{ get; }

	int rank 		{ get; }				// this is the current rank
	float score 		{ get; }
}


public interface LeaderboardCache
{
	LeaderboardType id		{ get; }		// the leaderboard type
	
	// item count
	int itemCount			{ get; }
	
	// array approach
	LeaderboardItem GetItemIndex(int index);	// throws Exception;

	// accessor approach
	LeaderboardItem GetItemByAccountId(string acountId);
}
