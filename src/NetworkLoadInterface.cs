using UnityEngine;


/** @class NetworkLoadInterface
 * 
 * Hides all of the networking message activity from the load manager 
 * so that it doesn't have to understand the complexities of the network
 * state synchronization
 */
public interface NetworkLoadInterface
{
	/** @fn AddLoadObserver(NetworkLoadObserver observer)
	 * 
	 * Add a new load manager observer for network load messages
	 * 
	 * @param observer The new observer to add
	 * @return None
	 */
	void AddLoadObserver(NetworkLoadObserver observer);
	
	
	/** @fn RemoveLoadObserver(NetworkLoadObserver observer)
	 * 
	 * Remove a load manager observer from the network manager
	 * 
	 * @param observer The observer instance to remove
	 * @return None
	 */
	void RemoveLoadObserver(NetworkLoadObserver observer);
	
	
	/** @fn SendSyncLoad(Parameters parameters)
	 * 
	 * From any observer, send the load message
	 * 
	 * @param parameters The parameter set to send, which would contain
	 * 		the name of the scene to load
	 * @return None
	 */
	void SendSyncLoad(Parameters parameters);
	
	
	/** @fn SendSyncLoadAck(Parameters parameters)
	 * 
	 * From any observer, send the load ack message
	 * 
	 * @param parameters The parameter set to send
	 * @return None
	 */
	void SendSyncLoadAck(Parameters parameters);
}
