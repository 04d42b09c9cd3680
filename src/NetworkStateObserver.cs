using UnityEngine;


/** @class NetworkStateObserver
 * 
 * An observer for specific Network state events, which are typically 
 * requested or sent from the network state manager.  These events
 * are typically proxies of the UNET or other network systems.
 */
public interface NetworkStateObserver
{
	/** @fn NetworkStateError(string errorString)
	 * 
	 * An error event happens when there has been a system error with the
	 * connectivity of the game, in this case UNET server drops.  This is
	 * a special callback, in that it may not have an associated request
	 * or may not occur pre the game going back to initial state.
	 * 
	 * For example, in the case of a server disconnect which is only used 
	 * in the case of rematch, do not want to go back to initial connect
	 * state since we're using a simple bot AI.
	 * 
	 * @param errorString Human readable error string about the event
	 * @return None
	 */
	void NetworkStateError(string errorString);
	
	
	/** @fn NetworkStateReply(Parameters parameters)
	 * 
	 * Receive a sync state event from the remote
	 * 
	 * @param parameters The parameter set that was sent in the sync state event
	 * @return None
	 */
	void NetworkStateReply(Parameters parameters);
	
	
	/** @fn NetworkStateAckReply(Parameters parameters)
	 * 
	 * Receive a sync state acknowledgment from the remote
	 * 
	 * @param parameters The parameters that were sent in the sync state ack event
	 * @return None
	 */
	void NetworkStateAckReply(Parameters parameters);
	
	
	/** @fn NetworkStateMessage(string message, Parameters parameters)
	 * 
	 * Receive a arbitrary host specified state message
	 * 
	 * @param message Host specified game message
	 * @param parameters The parameters that were sent in the sync state ack event
	 * @return None
	 */
	void NetworkStateMessage(string message, Parameters parameters);
	
	
	/** @fn NetworkAsyncMessage(string message, Parameters parameters)
	 * 
	 * Same as non-asynch version, except used in async callbacks where
	 * the application has no knowledge of which manager it came from
	 * 
	 * @param message Host specified game message
	 * @param parameters The parameters that were sent in the sync state ack event
	 * @return None
	 */
	void NetworkAsyncMessage(string message, Parameters parameters);
}
