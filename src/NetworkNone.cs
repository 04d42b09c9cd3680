/*
 * Stands in for a network connection with no remote peer: each send on the state, load and connect
 * interfaces becomes a queued Response, which is later delivered back to the local observers as if
 * a server had replied. RunUpdate pumps that queue and releases at most one response per call, and
 * only once the head's delay has run down. So replies arrive in send order, and each one's
 * countdown starts only after the ones ahead of it are delivered. Sync state and sync state ack
 * replies get a random delay between the shared static latency bounds; every other response is
 * queued with zero delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BellesWar;
using Object = System.Object;

//----------------------------------------------
//  Description: NetworkNone
//----------------------------------------------
public class NetworkNone : NetworkBase, NetworkConnectInterface, NetworkStateInterface, NetworkLoadInterface
{
	/// <summary>
	/// Static, so the bounds set through SetLatencyEmulation are shared by every instance; both
	/// start at zero, which makes every emulated delay zero until they are set.
	/// </summary>
	private static float m_emulatedLatencyMin = 0.0f;
	private static float m_emulatedLatencyMax = 0.0f;

	// built in Response Queue because we want to emulate Server Roundtrip delays
	private class Response
	{
		public enum Method
		{
			STATE_REPLY,
			STATE_ACK_REPLY,
			STATE_MESSAGE,
			CONNECT_ACTION,
			LOAD_REPLY,
			LOAD_ACK_REPLY,
			REQUEST_MATCH,
		}
		private Method m_method;
		private string m_message;
		private ConnectEvent m_action;
		private Parameters m_parameters;
		private float m_delay;
		
		/// <summary>
		/// Draws the delay once, at construction, in [minDelay, maxDelay); for example min 0.1, max
		/// 0.5 and NextDouble 0.5 give 0.1 + 0.5 × 0.4 = 0.3 seconds. The generator is seeded from
		/// the current clock ticks, so responses built within the same tick count draw the same
		/// delay.
		/// </summary>
		public Response(float minDelay, float maxDelay, Method method, string message, Parameters parameters)
		{
			m_method = method;
			m_message = message;
			m_action = ConnectEvent.NONE;
			m_parameters = parameters;
            System.Random rand = new System.Random((int)DateTime.Now.Ticks);
            m_delay = (float)rand.NextDouble() * (maxDelay - minDelay) + minDelay;
		}


		/// <summary>
		/// Used for connection events: the message is empty, and the delay is drawn the same way as
		/// in the other constructor.
		/// </summary>
		public Response(float minDelay, float maxDelay, Method method, ConnectEvent action, Parameters parameters)
		{
			m_method = method;
			m_message = string.Empty;
			m_action = action;

			m_parameters = parameters;
            System.Random rand = new System.Random((int)DateTime.Now.Ticks);
            m_delay = (float)rand.NextDouble() * (maxDelay - minDelay) + minDelay;

        }
		
		/// <summary>
		/// Counts the delay down as a side effect, so it must be called once per frame and only for
		/// the response being waited on; a 0.25 s delay with 0.1 s frames goes 0.15, 0.05, then
		/// -0.05, and is ready on the third call.
		/// </summary>
		public bool isReady(float deltaTime)
		{
			return (m_delay -= deltaTime) <= 0.0f;
		}
		
		public Method method { get { return m_method;}}
		public string message { get { return m_message;}}
		public ConnectEvent action { get { return m_action;}}
		public Parameters parameters { get { return m_parameters;}}
	}
	
	/// <summary>
	/// Pending responses in send order; RunUpdate ages only the head.
	/// </summary>
	private Queue<Response> m_responses = new Queue<Response>();
	
	public override NetworkConnectInterface	connectNetwork	{get { return this;}}
	public override NetworkStateInterface	stateNetwork	{get { return this;}}
	public override NetworkLoadInterface    loadNetwork     { get { return this; } }
	
	
	/// <summary>
	/// Reports itself as a connected server and initialized at once, since there is no handshake to
	/// wait for.
	/// </summary>
	protected override void			Startup()
	{
		m_debug.Log("Starting NetworkNone");
		m_connection = Connection.SERVER;
		m_initialized = true;
	}

	/// <summary>
	/// Affects only responses queued afterwards, because each Response fixes its delay when it is
	/// built.
	/// </summary>
	public void SetLatencyEmulation(float minLatency, float maxLatency)
	{
		m_emulatedLatencyMin = minLatency;
		m_emulatedLatencyMax = maxLatency;
	}
	
	public override void SaveOpponentRematchData(string avatarId)
	{
		// When the opponent reports isMultiplayer, its name and AI are stored as bot invitation
		// data; any other opponent clears both stored invitation records and resets the invitation
		// state.
		if (globalManager.opponent.isMultiplayer)
		{
			RematchManager.SaveBotOpponentInvitationData(globalManager.opponent.name, avatarId, globalManager.opponent.ai);
		}
		else
		{
			RematchManager.ClearInvitationData();
		}
	}

	public override void SaveOpponentMatchData(string uniqueName, string avatarId, string opponentScore, string playerScore)
	{
		var opponentInfo = new FriendManager.OpponentInfo(uniqueName, globalManager.opponent.name, avatarId, opponentScore, playerScore);
		FriendManager.instance.AddOpponent(opponentInfo);
	}

	public override void CancelInvitation()
	{
	}
	
	protected override void				RunShutdown()
	{
		m_debug.Log("Shutting down NetworkNone");
	}
	
	public override bool				disabled 	{get{return true;}}
	
	/// <summary>
	/// Queues a zero-delay REQUEST_MATCH carrying PEER_READY, so the match is reported ready on a
	/// later RunUpdate rather than during this call; the return value is always true.
	/// </summary>
	public bool RequestMatch()
	{
		m_responses.Enqueue(new Response(0.0f, 0.0f, Response.Method.REQUEST_MATCH, ConnectEvent.PEER_READY, null));
		return true;
	}

	public void JoinMatch()
	{}
	
	public void HandleGameInvite()
	{
		m_debug.LogError("NetworkNone is not expected to handle Invitations. Something went wrong");
	}

	public void RegisterHandledRematchInvite()
	{}

	public void UnregisterHandledRematchInvite()
	{}
	
	protected override void				RunUpdate(float deltaTime)
	{
		// pump sync response queue
		if (m_responses.Count > 0)
		{
			Response response = m_responses.Peek();
			// Only the head is checked and aged, so at most one response is delivered per frame
			// even when several are already due.
			if (response != null && response.isReady(deltaTime))
			{
				response = m_responses.Dequeue();
				switch (response.method)
				{
				case Response.Method.STATE_REPLY:
					// The connection is checked at delivery time, so state replies queued before
					// the connection fell to NONE are dropped rather than delivered.
					if (m_connection != Connection.NONE)
					{
						BroadcastStateReply(response.parameters);
					}
					break;
				case Response.Method.STATE_ACK_REPLY:
					if (m_connection != Connection.NONE)
					{
						BroadcastStateAckReply(response.parameters);
					}
					break;
				case Response.Method.STATE_MESSAGE:
					if (m_connection != Connection.NONE)
					{
						BroadcastStateMessage(response.message, response.parameters);
					}
					break;
				case Response.Method.CONNECT_ACTION:
						PostConnectionAction(response.action, response.parameters);
					break;
				// Load replies and connect actions are delivered whatever the connection state.
				case Response.Method.LOAD_REPLY:
						BroadcastLoadReply(response.parameters);
					break;
				case Response.Method.LOAD_ACK_REPLY:
						BroadcastLoadAckReply(response.parameters);
					break;
				case Response.Method.REQUEST_MATCH:
					// The connection is set to SERVER before the PEER_READY action is posted.
					m_connection = Connection.SERVER;
					PostConnectionAction(response.action, response.parameters);
					break;
				}
			}
		}
	}
	
	// interface NetworkConnectInterface
	void			NetworkConnectInterface.IgnoreDisconnects()									{IgnoreDisconnects();}
	Connection		NetworkConnectInterface.connection											{get{return connection;}}
	bool			NetworkConnectInterface.isInitialized										{get{return isInitialized;}}
	bool			NetworkConnectInterface.wasDisconnected										{get{return wasDisconnected;}}
	
	// interface NetworkStateInterface
	void 			NetworkStateInterface.AddStateObserver(NetworkStateObserver observer)		{AddStateObserver(observer);}
	void 			NetworkStateInterface.RemoveStateObserver(NetworkStateObserver observer)	{RemoveStateObserver(observer);}

    /// <summary>
    /// The outgoing state is echoed back unchanged as a STATE_REPLY after the emulated latency.
    /// </summary>
    void NetworkStateInterface.SendSyncState(Parameters parameters)
	{
		m_responses.Enqueue(new Response(m_emulatedLatencyMin, m_emulatedLatencyMax, 
			Response.Method.STATE_REPLY, string.Empty, parameters));
	}
	
	void NetworkStateInterface.SendSyncStateAck(Parameters parameters)
	{
		m_responses.Enqueue(new Response(m_emulatedLatencyMin, m_emulatedLatencyMax, 
			Response.Method.STATE_ACK_REPLY, string.Empty, parameters));
	}

	/// <summary>
	/// Messages skip the latency emulation but still wait behind any pending responses.
	/// </summary>
	void NetworkStateInterface.SendStateMessage(string message, Parameters parameters)
	{
		m_responses.Enqueue(new Response(0.0f, 0.0f, 
			Response.Method.STATE_MESSAGE, message, parameters));
	}
	
	void NetworkLoadInterface.AddLoadObserver(NetworkLoadObserver observer)
	{
		AddLoadObserver(observer);
	}
	
	void NetworkLoadInterface.RemoveLoadObserver(NetworkLoadObserver observer)
	{
		RemoveLoadObserver(observer);
	}
	
	/// <summary>
	/// Load sync is echoed back as LOAD_REPLY with no delay beyond waiting its turn in the queue.
	/// </summary>
	void NetworkLoadInterface.SendSyncLoad(Parameters parameters)
	{
		m_responses.Enqueue(new Response(0.0f, 0.0f, Response.Method.LOAD_REPLY, string.Empty, parameters));
	}
	
	void NetworkLoadInterface.SendSyncLoadAck(Parameters parameters)
	{
		m_responses.Enqueue(new Response(0.0f, 0.0f, Response.Method.LOAD_ACK_REPLY, string.Empty, parameters));
	}
}
