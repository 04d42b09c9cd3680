/*
 * Controls scene loading. LoadNextScene takes a scene index, Parameters and a LoadSyncMode that
 * decides whether to sync with the network peer. RunUpdate takes a float deltaTime. Registered
 * LoadObservers receive LoadManagerDone with the Parameters.
 */
using UnityEngine;

public enum LoadSyncMode
{
	NET_SYNC,	// game play do network sync as well (client ready)
	SKIP_SYNC,	// initial boot skip net sync, no one is listening yet
}

// scene load control
public interface LoadInterface
{
	bool isLoading			{ get; }
	
	void LoadNextScene(int index, Parameters parameters, LoadSyncMode mode);
	void ShutdownLoad();
	
	void AddObserver(LoadObserver observer);
	void RemoveObserver(LoadObserver observer);
	
	void RunUpdate(float deltaTime);
}

// notified when a load has finished
public interface LoadObserver
{
	void LoadManagerDone(Parameters parameters);
}
