/*
 * Declares the leaderboard manager's status values; LOADING is zero and so the value of an
 * unassigned status field.
 */
using UnityEngine;
using BellesWar;

using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Exceptions;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Parameters;
using AgoraGames.Hydra.Resources;


// leaderboard status to the system
public enum LeaderboardManagerState
{
	LOADING,			// loading leaders
	OFFLINE,			// no network access
	READY,				// loaded and ready
}
