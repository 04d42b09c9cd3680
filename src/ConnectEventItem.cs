/// <summary>
/// Lists connection events, from invites through connect failures and peer readiness to disconnect.
/// A ConnectEventAction handler receives one event with its Parameters and returns a bool.
/// </summary>
public enum ConnectEvent
{
	NONE,
	
	// general states
	UNAUTHORIZED,
	
	// hydra or responder / requester issues
	INVITE_RECEIVED,
	INVITE_FAILED,
	
	// connect attempt failed in some way
	CONNECT_CANCELLED,
	CONNECT_FAILED,
	CONNECT_TIMEOUT,
	
	// connect states successful
	PEER_CONNECT,
	PEER_READY,
	
	// peer managed disconnect
	PEER_DISCONNECT,
}

public delegate bool ConnectEventAction(ConnectEvent action, Parameters parameters);
