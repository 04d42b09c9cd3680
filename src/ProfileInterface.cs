/*
 * The player's profile as ProfileManager.instance hands it out: its stats to read and write, their
 * key paths in the server's profile data, setup from that data, copies of another profile's data,
 * saving (locally and to the account) and the device name.
 */
using System;
using System.Collections.Generic;


public interface ProfileInterface : ProfileGetInterface, ProfileSetInterface
{
	string GetKeyString(ProfileEnum key);

	bool Initialize();		// true when a stat changed and the profile should be saved
	Dictionary<ProfileEnum, ProfileEntry> ExtractProfileData(Dictionary<object, object> hashData);

	void Save();
	void Save(Action<bool> callback);

	string FormatDeviceName(string name);
	string GetSystemDeviceName();
}
