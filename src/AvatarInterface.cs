/*
 * AvatarItem describes one avatar. Its AvatarLocking value sets how it unlocks: freely, through
 * the achievement in achievementId, or through the single or bundle purchase ids.
 */
using UnityEngine;

// how an avatar becomes available
public enum AvatarLocking
{
	NONE,
	ACHIEVEMENT,
	PURCHASE,
}

// single avatar entry
public interface AvatarItem
{
	string id { get; }
	int index { get; }
	string name { get; }
	Texture2D image { get; }
	AvatarLocking locking { get; }
	bool unlocked { get; }
	bool hidden { get; }
	string achievementId { get; }		// achievement that unlocks it
	string buySingleID { get; }		// single purchase id
	string buyBundleID { get; }		// bundle purchase id
}
