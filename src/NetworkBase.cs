/*
 * Serves as the base component for network backends. It keeps lists of state and load observers
 * and fans replies out to them through the Broadcast helpers. It also exposes static connect
 * events shared by all instances. Unity's Start, Update and OnGUI reset connection state and
 * forward to the virtual Startup, RunUpdate and RunGui hooks. Subclasses supply the connect, state
 * and load interfaces and the transport through DoDisconnect and SendPeerMessage. Disconnect holds
 * the rules for when the peer is told, when the transport is closed and when a PEER_DISCONNECT
 * event is posted.
 */
using UnityEngine;
using Pelsatia;

using System.Collections.Generic;

public abstract class NetworkBase : MonoBehaviour
{
	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

	/// <summary>
	/// Shared by all instances, so only the first InitializeInvites call in the process returns
	/// true.
	/// </summary>
	static private bool m_invitesInitialized = false;
	// can only handle one global event handler; ~100 lines of change to do other way
	static public event ConnectEventAction s_connectEvent;
	static public event ConnectEventAction s_connectEventUnhandled;

	private GlobalManager m_globalManager;
	private List<NetworkStateObserver> m_stateObservers = new List<NetworkStateObserver>();
	private List<NetworkLoadObserver> m_loadObservers = new List<NetworkLoadObserver>();

	protected DebugFilter m_debug;
	protected Connection m_connection;
	protected bool m_peerConnected;
	protected bool m_peerDisconnected;
	protected bool m_ignoreDisconnect;
	protected bool m_initialized;

	public NetworkBase()
	{
		// Created in the constructor, so logging works before Start runs.
		m_debug = new DebugFilter(this, DebugFilter.Level.WARNINGS, DebugFilter.Detail.FUNCTION, DebugFilter.Output.UI_LOG);
	}

	public void LinkInterfaces( GlobalManager globalManager )
	{
		m_globalManager = globalManager;
	}

	/// <summary>
	/// Connection flags are reset before the subclass Startup hook runs, so overrides see a clean
	/// state.
	/// </summary>
	void Start()
	{
        m_debug.LogVerbose("Init");
		m_connection = Connection.NONE;
		m_peerConnected = false;
		m_peerDisconnected = false;
		m_ignoreDisconnect = false;
		Startup();
	}
	
	protected GlobalManager globalManager
	{
		get { return m_globalManager; }
	}
	
	public void AddStateObserver( NetworkStateObserver observer )
	{
		if( !m_stateObservers.Contains( observer ) )
		{
			m_stateObservers.Add( observer );
		}
		else 
		{
			// Duplicate or missing state observers are only logged as warnings; the list keeps at
			// most one entry per observer.
			m_debug.LogWarning( "Already registered!" );
		}
	}
	
	public void RemoveStateObserver( NetworkStateObserver observer )
	{
		if( m_stateObservers.Contains( observer ) )
		{
			m_stateObservers.Remove( observer );
		}
		else 
		{
			m_debug.LogWarning( "Not registered!" );
		}
	}

	public void AddLoadObserver( NetworkLoadObserver observer )
	{
		if( !m_loadObservers.Contains( observer ) )
		{
			m_loadObservers.Add( observer );
		}
		else 
		{
			// Load observer mismatches are logged as errors, unlike the warnings used for state
			// observers.
			m_debug.LogError( "Already registered!" );
		}
	}
	
	public void RemoveLoadObserver( NetworkLoadObserver observer )
	{
		if( m_loadObservers.Contains( observer ) )
		{
			m_loadObservers.Remove( observer );
		}
		else 
		{
			m_debug.LogError( "Not registered!" );
		}
	}

	public virtual bool disabled
	{
		get { return false; }
	}
	
	// Is there a connection or not.
	public Connection connection
	{
		get { return m_connection; }
	}
	
	// If this network has been initialized.
	public bool isInitialized
	{
		get { return m_initialized; }
	}

    public abstract NetworkConnectInterface connectNetwork
    {
        get;
    }
    public abstract NetworkStateInterface stateNetwork
    {
        get;
    }
    public abstract NetworkLoadInterface loadNetwork
    {
        get;
    }

	public virtual void Disconnect( DisconnectType type )
	{
		m_debug.Log ("Disconnect(" + type + "): " + m_connection);
		// Tell peer, if we are connected
		if( m_peerConnected )
		{
			m_peerDisconnected = true;
			if( type == DisconnectType.IMMEDIATE )
			{
				SendPeerMessage ("PeerDisconnectMessage", string.Empty);
			}
		}
		else 
		{
			m_debug.LogWarning ("No peer connection: " + m_connection);
			m_peerDisconnected = false;
		}
		// Actually disconnect, if not still waiting for peer to see disconnect
		if( type != DisconnectType.NORMAL )
		{
			DoDisconnect();
			// if disconnect is still ignored, don't sent disconnect event
			if( !m_ignoreDisconnect )
			{
				PostConnectionAction( ConnectEvent.PEER_DISCONNECT, null );
			}
		}
		// Set internal vars
		m_peerConnected = false;
		m_connection = Connection.NONE;
	}
	
	/// <summary>
	/// The handler named by the IMMEDIATE message. It uses DISCONNECT so that the receiving side
	/// closes its transport without messaging back.
	/// </summary>
	protected void PeerDisconnectMessage( string stringData )
	{
		m_debug.Log ("Disconnect received");
		Disconnect( DisconnectType.DISCONNECT );
	}
	
	// If the this network was disconnected by peer.
	public bool wasDisconnected
	{
		// IgnoreDisconnects suppresses this flag as well as the PEER_DISCONNECT event.
		get { return m_peerDisconnected && !m_ignoreDisconnect; }
	}
	
	public void IgnoreDisconnects()
	{
		m_debug.LogVerbose ("Ignore disconnects");
		m_ignoreDisconnect = true;
	}
	
	public abstract void SaveOpponentRematchData( string avatarId );

	public abstract void SaveOpponentMatchData( string uniqueName, string avatarId, string opponentScore, string playerScore );

	public abstract void CancelInvitation();

	/// <summary>
	/// Returns true only on the first call. A warning is logged if no connect handler is subscribed
	/// yet, since an invite posted then would go unhandled.
	/// </summary>
	static public bool InitializeInvites()
	{
		if (!m_invitesInitialized)
		{
			m_invitesInitialized = true;
			if (s_connectEvent == null && s_connectEventUnhandled == null)
			{
				Debug.LogError("Initializing invites without connect observer will lose auto-launch invite!");
			}
			return true;
		}
		return false;
	}

	// Helper function to log call to all observers
    protected void BroadcastStateReply(Parameters parameters)
	{
		m_stateObservers.ForEach( observer => observer.NetworkStateReply( parameters ) );
	}

	protected void BroadcastStateAckReply(Parameters parameters)
	{
		m_stateObservers.ForEach( observer => observer.NetworkStateAckReply( parameters ) );
	}

	// Helper function for static connect event
	protected static void PostConnectionAction( ConnectEvent action, Parameters parameters )
    {
		// Handlers are tried in order: the main event first, then the fallback. A handler claims
		// the action by returning true, and an action neither claims is logged as a warning.
		if (s_connectEvent != null && s_connectEvent(action, parameters))
		{
			return;
		}
		if (s_connectEventUnhandled != null && s_connectEventUnhandled(action, parameters))
		{
			return;
		}
		// Something going unhandled is hard to debug...
		Debug.LogWarning("Action unhandled: " + action);
    }
	
	protected void BroadcastStateMessage(string message, Parameters parameters)
	{
		m_stateObservers.ForEach( observer => observer.NetworkStateMessage( message, parameters ) );
	}

	protected void BroadcastLoadReply(Parameters parameters)
	{
		m_loadObservers.ForEach( observer => observer.NetworkLoadReply( parameters ) );
	}
	
	protected void BroadcastLoadAckReply(Parameters parameters)
	{
		m_loadObservers.ForEach( observer => observer.NetworkLoadAckReply( parameters ) );
	}

	protected void BroadcastStateError(string errorString)
	{
		m_stateObservers.ForEach( observer => observer.NetworkStateError( errorString ) );
	}

	// maybe this should be done as messsage passing...
	protected void BroadcastAsyncMessage(string message, Parameters parameters)
	{
		m_stateObservers.ForEach( observer => observer.NetworkAsyncMessage( message, parameters ) );
	}

	protected void BaseStateUpdate()
	{
	}
	
	protected virtual void RunGui()
	{
	}

	void OnGUI()
	{
		RunGui();
	}
	
	protected virtual void RunUpdate( float deltatime )
	{
	}
	/// <summary>
	/// Overrides that replace this method must set m_initialized themselves, or isInitialized stays
	/// false.
	/// </summary>
	protected virtual void Startup()
	{
		m_initialized = true;
	}
	
	public void Shutdown()
	{
		// Closes the transport before the subclass shutdown hook runs. It does not reset
		// m_connection or the peer flags.
		DoDisconnect();
		RunShutdown();
	}
	
	// Called from Unitys Update Loop
	void Update()
	{
		RunUpdate( Time.deltaTime );
	}
	protected virtual void RunShutdown()
	{
	}
	protected virtual void DoDisconnect()
	{
	}
	
	protected virtual void SendPeerMessage( string callMethod, string methodParams )
	{
	}
}
