// peer connection control
public interface NetworkConnectInterface
{
	// connection availability
	bool disabled			{ get; }
	/// <summary>
	/// Connection reports this peer's role, one of NONE, LISTEN, CONNECT, SERVER or CLIENT.
	/// </summary>
	Connection connection		{ get; }
	bool isInitialized		{ get; }
	
	// matching
	void JoinMatch();
	/// <summary>
	/// RequestMatch returns a bool, while JoinMatch returns nothing.
	/// </summary>
	bool RequestMatch();
	
	// disconnect handling
	void Disconnect(DisconnectType type);
	/// <summary>
	/// This flag sits next to Disconnect, whose DisconnectType argument picks DISCONNECT, IMMEDIATE
	/// or NORMAL.
	/// </summary>
	bool wasDisconnected		{ get; }
	void IgnoreDisconnects();
	
	// invitations
	void HandleGameInvite();
}
