// connection type for this peer
public enum Connection
{
	NONE,
	LISTEN,
	CONNECT,
	SERVER,
	CLIENT,
}

// type of disconnect to perform
public enum DisconnectType
{
	/// <summary>
	/// DISCONNECT is explicitly zero, so it is the default DisconnectType.
	/// </summary>
	DISCONNECT = 0,
	IMMEDIATE,
	NORMAL,
}

// invitation custom message type via hydra
public enum InvitationState
{
	/// <summary>
	/// NONE is zero, the value of an unset InvitationState.
	/// </summary>
	NONE = 0,
	INVITE,
	RESPOND,
}
