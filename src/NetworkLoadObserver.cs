using UnityEngine;


/** @class NetworkLoadObserver
 * 
 * An observer of the NetworkLoadInterface object, which handles events
 * from the network manager
 */
public interface NetworkLoadObserver
{
	/** @fn NetworkLoadReply(Parameters parameters)
	 * 
	 * Receive a load message from the remote 
	 * 
	 * @param parameters The parameter set that was sent from remote (name 
	 * 		of scene to load, and go or wait state
	 * @return None
	 */
	void NetworkLoadReply(Parameters parameters);
	
	
	/** @fn NetworkLoadAckReply(Parameters parameters)
	 * 
	 * Receive the load ack from the remote, letting them know that both 
	 * systems are loaded and ready to go (or the load failed...)
	 * 
	 * @param parameters The ack parameter set from the remote
	 * @return None
	 */
	void NetworkLoadAckReply(Parameters parameters);
}
