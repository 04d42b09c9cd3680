/*
 * AchievementUser holds one account's achievements, reached by position through GetItemIndex or by
 * id through GetItemId. AchievementItem carries one entry's texts, icons, threshold, tier,
 * progress, completion flag and update time.
 */
using UnityEngine;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Exceptions;
using AgoraGames.Hydra.Models;

// single achievement - either one achievement progress of same or updated achievements
public interface AchievementItem
{
	string id { get; }
	string title { get; }
	string unearnedText { get; }
	string earnedText { get; }
	Texture2D icon { get; }
	Texture2D iconHidden { get; }
	bool hidden { get; }
	int threshold { get; }			// total value to complete
	int objectiveTier { get; }		// tier for unlocking multiple archievements
	float progress { get; }
	bool complete { get; }
	System.DateTime updated { get; }
}

// one user's achievements
public interface AchievementUser
{
	string accountId { get; }
	int itemCount { get; }
	
	AchievementItem GetItemIndex(int index);  // throws Exception;
	AchievementItem GetItemId(string id);

	// latest earned achievement
	AchievementItem GetLatestUnlockedAchievement();
}
