/*
 * Writes the player's profile stats by ProfileEnum; the int forms return the new value.
 */
using System;


public interface ProfileSetInterface
{
	void SetBool(ProfileEnum key, bool val);
	void SetInt(ProfileEnum key, int val);
	int IncrementInt(ProfileEnum key);
	int AddInt(ProfileEnum key, int value);
	void LargerInt(ProfileEnum key, int value);	// keeps the larger of the stored and given value
	void SetFloat(ProfileEnum key, float val);
	void SetString(ProfileEnum key, string val);
	void SetUtcTime(ProfileEnum key, DateTime val);
}
