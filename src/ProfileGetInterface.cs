/*
 * Reads a profile's stats by ProfileEnum: the player's own profile (ProfileManager) or another
 * player's as a leaderboard entry carries it (LeaderboardItem).
 */
using System;


public interface ProfileGetInterface
{
	bool GetBool(ProfileEnum key);
	int GetInt(ProfileEnum key);
	float GetFloat(ProfileEnum key);
	string GetString(ProfileEnum key);
	DateTime GetUtcTime(ProfileEnum key);

	int GetBadgeCount();				// lives left to play with
}
