/*
 * Sends state sync messages, sync acks and named state messages to the peer; replies reach the
 * registered NetworkStateObservers.
 */
using UnityEngine;


public interface NetworkStateInterface
{
	void AddStateObserver(NetworkStateObserver observer);
	void RemoveStateObserver(NetworkStateObserver observer);
	
	void SendSyncState(Parameters parameters);
	void SendSyncStateAck(Parameters parameters);
	void SendStateMessage(string message, Parameters parameters);
}
