/*
 * Coordinates a set of state scripts keyed by T so that two peers switch states together. SetState
 * shuts down the running script, records the target in the sync fields and sends it to the
 * network. Replies arrive through the NetworkStateObserver callbacks, and RunUpdate starts the
 * target script only once both acknowledgement flags are true. States whose script reports
 * SkipSync, and ForceState, switch at once. When the connection is disabled, SetStateAi must first
 * record the expected state and parameters, which each transition checks. An error replaces normal
 * update and drawing until the next state change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//A framework for organizing reliabile multiplayer games.
//
//SyncState / Ack protocol for chaning states:
//1. Mark current state and sync state as different (to pause manager)
//2. Replace current state script with new state.
//3. Notify other side of new sync state.
//4. Startup new state script and all parameters. 
//[Messages can be handled by all sides with current state scripts]
//5. Replace sync state script with new state.
//6. Notify all sides of new sync state. 
//7. Startup new state script and reply parameters. 
//8. Once new sync state Ack recieved, clear pause.

public class StateManager<T> : NetworkStateObserver, StateInterface<T> where T : struct
{
    private SceneControllerBase<T> m_controller;
    private NetworkStateInterface m_network;

    /// <summary>
    /// Holds one script per identifier, filled by Add. A lookup that misses returns null, and a
    /// transition to that state then runs with no script.
    /// </summary>
    private Dictionary<T, StateBase<T>> m_states;
    /// <summary>
    /// While this is non-null, RunUpdate and RunGui drive it instead of the state script. Only
    /// SetState and ForceState clear it.
    /// </summary>
    private StateError m_errorState;

	/// <summary>
	/// The state whose script is running. It lags m_syncState while a synced change waits for
	/// acknowledgements, and the two being equal is what allows updates, drawing and messages.
	/// </summary>
	private T m_state;
    private StateBase<T> m_stateScript;

	/// <summary>
	/// The target state sent to the peer, with the parameters this side passes to the new script's
	/// Startup.
	/// </summary>
	private T m_syncState;
	private Parameters m_syncParameters;
	/// <summary>
	/// True once the peer has acknowledged m_syncState. The peer's parameters are then kept in
	/// m_syncAckParameters and become Startup's second argument.
	/// </summary>
	private bool m_syncAck;
	private Parameters m_syncAckParameters;

	/// <summary>
	/// The last state the peer announced. m_syncPeerAck turns true once this side has sent its
	/// acknowledgement for it.
	/// </summary>
	private T m_syncPeerState;
	private bool m_syncPeerAck;

	/// <summary>
	/// True while a synced change waits for RunUpdate to start the target script, even when the
	/// target equals the current state.
	/// </summary>
	private bool m_syncPending;

	private bool m_isPaused;

	/// <summary>
	/// The expected state and parameters recorded by SetStateAi while offline. Transitions compare
	/// against them and then clear them.
	/// </summary>
	private T m_aiState;
	private Parameters m_aiParameters;

    public StateManager(SceneControllerBase<T> controller, NetworkStateInterface network)
    {
        m_controller = controller;
        m_network = network;
        m_network.AddStateObserver(this);

        m_states = new Dictionary<T, StateBase<T>>();

		m_state = default(T);
        m_stateScript = null;

		m_syncState = default(T);
		m_syncParameters = null;
		// Both flags start true so that the first SetState is not rejected as waiting for an
		// acknowledgement.
		m_syncAck = true;
		m_syncAckParameters = null;

		m_syncPeerState = default(T);
		m_syncPeerAck = true;

		m_aiState = default(T);
		m_aiParameters = null;

		Debug.Log ("Creating StateManager<" + typeof(T).ToString () + ">");
    }
    ~StateManager()
    {
    }

	public bool isPaused { get { return m_isPaused; } }

    public void LinkNetworkInterface(NetworkStateInterface network)
    {
        // Unsubscribes from the previous network first, so callbacks from it no longer reach this
        // manager.
        if (m_network != null)
        {
            m_network.RemoveStateObserver(this);
        }

        m_network = network;
        m_network.AddStateObserver(this);
    }

    public SceneControllerBase<T> controller
    {
        get
        {
            return m_controller;
        }
    }

    //StateInterface
    public StateBase<T> GetBaseScript(T identifier)
    {
        if (m_states.ContainsKey(identifier))
        {
            return m_states[identifier];
        }

        Debug.LogWarning("Missing state script: " + identifier.ToString());
        return null;
    }

	public T CurrentState()
	{
		return m_state;
	}

    public StateBase<T> CurrentScript()
    {
        return m_stateScript;
    }

    public void SetError(String errorString)
    {
		// Captures the current state's name for the error display. A later error simply replaces
		// an earlier one.
		m_errorState = new StateError(m_controller.interfaces, errorString, m_state.ToString ());
    }

    public void SetStateAi(T state, Parameters parameters)
    {
        //Functionally identical when network disconnected.
        //Only used for validity checking.
		if (controller.interfaces.connect.disabled)
		{
			m_aiState = state;
			m_aiParameters = parameters;
		}
		else
			SetError("SetStateAi unexpected: " + m_state + "=>" + state);
    }

    public void ForceState(T identifier)
    {
        // Sets both acknowledgement flags so that RunUpdate sees no pending sync. The state is
        // switched and started here directly.
        m_errorState = null;

        //Forcing breaks net onto AI.
		m_syncAck = true;
		m_syncPeerAck = true;
		m_syncPending = false;

		m_syncState = identifier;
		m_syncParameters = null;
		m_syncAckParameters = null;

		StateBase<T> scriptState = GetBaseScript (m_syncState);

        // A missing script is treated as a synced state, so offline it still needs matching AI
        // values.
        if (scriptState == null || scriptState.SkipSync() == false)
        {
            //Require AI values for bot validity checking.
            if (controller.interfaces.connect.disabled)
            {
                if (m_aiParameters == null)
                {
                    SetError("ForceState missing AI: " + m_state + "=>" + m_syncState);
                    return;
                }
                else if (m_syncState.Equals(m_aiState) == false)
                {
                    SetError("ForceState wrong AI: " + m_state + "=>" + m_syncState + " [" + m_aiState + "]");
                    return;
                }
            }
        }
        else if (m_aiParameters != null)
        {
            SetError("ForceState unexpected AI: " + m_state + "=>" + m_syncState);
            return;
        }

		StateError.SetStateText ("ForceState: " + m_state + "=>" + m_syncState);

		m_state = m_syncState;

        if (m_stateScript != null)
        {
            m_stateScript.Shutdown ();
        }

		m_stateScript = scriptState;

        if (m_stateScript != null)
        {
			// The script starts with empty parameters of its own and the AI parameters in place of
			// a peer acknowledgement, which are null online.
			m_stateScript.Startup (new Parameters(), m_aiParameters);
        }
        //If no script is given, then the scripts startup method is skipped.

		//Used automatically by skip tags. Duplicate code a code smell.
		m_aiState = identifier;
		m_aiParameters = null;
    }



    public void SetState(T state, Parameters parameters)
    {
		//New error cleared on state change
        m_errorState = null;

		//Wait for other connections to ack.
		if(m_syncAck == false || m_syncPeerAck == false)
		{
			SetError("SetState Ack: Loc=" + m_syncState + "/" + m_syncAck + " Rem=" + m_syncPeerState + "/" + m_syncPeerAck);
			return;
		}

        m_syncPending = false;

        //Left pending ShutdownState pending removal
        if (m_stateScript != null)
        {
            StateBase<T> updatedState = m_stateScript;
            // The field is nulled before Shutdown is called, so calls made during Shutdown see no
            // current script.
            m_stateScript = null;
            updatedState.Shutdown();
        }

        //New values to sync across network
        m_syncState = state;
        m_syncParameters = parameters;
        m_syncAckParameters = null;

        //Prevent syncing on issues like boot and preloading
        StateBase<T> scriptState = GetBaseScript(m_syncState);
        if (scriptState == null || scriptState.SkipSync() == false)
        {
			StateError.SetStateText ("SetState (sync): " + m_state + "=>" + m_syncState);

            //Require AI values for bot validity checking.
            if (controller.interfaces.connect.disabled)
            {
                if (m_aiParameters == null)
                {
                    SetError("SetState (sync) missing AI: " + m_state + "=>" + m_syncState);
                    return;
                }
                else if (m_syncState.Equals(m_aiState) == false)
                {
                    SetError("SetState (sync) wrong AI: " + m_state + "=>" + m_syncState + " [" + m_aiState + "]");
                    return;
                }
            }

			//Wait for reply before making change from new remote state.
			m_syncAck = false;
			m_syncPeerAck = false;
			m_syncPending = true;

			Parameters serializeState = new Parameters ();
			serializeState.Add<T>("state", m_syncState);

			m_network.SendSyncState (serializeState);

			//If a match was already found (odd cases with FF double connections), start new state.
			AckState ();
        }
        //If a scriptState and can be skipped (e.g. bootup and loading)
        else
        {
			StateError.SetStateText ("SetState (force): " + m_state + "=>" + m_syncState);

            //AI parameters for forced states are an error
            if(m_aiParameters != null)
            {
                SetError("SetState (force) unexpected AI: " + m_state + "=>" + m_syncState);
                return;
            }

            // The skip path switches at once with no acknowledgement, so Startup gets null as its
            // second argument.
            m_state = m_syncState;
			m_stateScript = scriptState;

            //If a script was backed for the old state.
            if (m_stateScript != null)
            {
                m_stateScript.Startup(m_syncParameters, null);
            }
        }
    }

    public void ShutdownState()
    {
		//Error unless already synced
		if(m_syncAck == false || m_syncPeerAck == false)
		{
			SetError("Error ShutdownState Ack: Loc=" + m_syncState + "/" + m_syncAck + " Rem=" + m_syncPeerState + "/" + m_syncPeerAck);
			return;
		}

		//Shutdown state, which can be immeditely replaced by a SetState call

        if (m_stateScript != null)
        {
            //Force Shutdown so calls to PendingShutdown will be false
            m_stateScript.Shutdown();
            m_stateScript = null;
        }

		m_state = default(T);
		m_stateScript = null;

		// Everything returns to the constructor's idle values, so a SetState call can follow
		// straight away.
		m_syncState = default(T);
		m_syncParameters = null;
		m_syncAck = true;
		m_syncAckParameters = null;
		m_syncPending = false;

		m_syncPeerState = default(T);
		m_syncPeerAck = true;

		//Used automatically by skip tags. Duplicate code a code smell.
		m_aiState = default(T);
		m_aiParameters = null;
    }

    public void SendMessage(String message, Parameters parameters = null)
    {
		String dataStr = parameters != null ? parameters.ToData() : string.Empty;

		//If we are the state server, and fully synced with peers
		if(m_state.Equals(m_syncState) && (m_stateScript != null) && !m_isPaused)
		{		
			//By default, gameplay messages will be serialized and sent to the network, where they
			//will requed back across the network before calling NetworkKeyStateReply.
			if(m_stateScript.StateMessage(message, parameters) == false)
			{
				Debug.Log ("StateManager|SendMessage:: Unhamdled Message |State: " + m_state.ToString() + " Msg: "  + message + " params: " + dataStr);
			}
		}
		else
		{
			StateError.SetStateText ("StateManager|SendMessage|Error state not synced or null state found [?]: " + message + " (" + dataStr + ")");
		}
    }

    //SendPeerMessage => NetworkStateMessage => NetworkAsyncMessage
	public void SendPeerMessage(String message, Parameters parameters)
    {
        m_network.SendStateMessage(message, parameters);
    }

    public void RunUpdate( float deltaTime )
    {
        //Only stop character and game state automatic updates.
        if ( m_isPaused ) { return; }

		//Start pending state pending shutdown and state sync
		if ((m_state.Equals(m_syncState) == false || m_syncPending) && (m_syncAck == true) && (m_syncPeerAck == true))
		{
            m_state = m_syncState;
            m_syncPending = false;

			StateError.SetStateText("StateWait: " + m_state);
			StateBase<T> updatedState = GetBaseScript(m_state);

			m_stateScript = updatedState;

			if (m_stateScript != null)
			{
				m_stateScript.Startup(m_syncParameters, m_syncAckParameters);
			}
		}

		if ( m_errorState != null )
        {
            m_errorState.RunUpdate( deltaTime );
        }
        else if ( m_state.Equals( m_syncState ) && (m_stateScript != null) )
        {
            m_stateScript.StateUpdate( deltaTime );
        }
    }

    public void RunGui()
    {
        if ( m_errorState != null )
        {
            m_errorState.RunGui();
        }
        else if ( m_state.Equals(m_syncState) && (m_stateScript != null) )
        {
            m_stateScript.RunGui();
        }
    }

    public void Add(StateBase<T> state)
    {
        // Dictionary.Add throws if two scripts report the same identifier.
        m_states.Add(state.GetIdentifier(), state );
    }

    public void ShutdownManager()
    {
		Debug.Log ("Unsubscribing from Network: StateManager<" + typeof(T).ToString () + ">");
        m_network.RemoveStateObserver(this);
    }

    //NetworkStateObserver

    //Interface required to make logic thread safe.
    public void NetworkStateError(String errorString)
    {
        SetError(errorString);
    }

	public void NetworkStateReply(Parameters parameters)
	{
		//Valid state required
		T state;	
		// Announcements must carry a valid "state" entry. An invalid one becomes an error, and the
		// peer state is left unchanged.
		if(parameters.GetEnum<T>("state", out state, default(T)) == false)
		{
			SetError("SyncState: invalid data [" + parameters.ToData () + "]");
			return;
		}

		m_syncPeerState = state;
		StateError.SetStateText ("Recieved Remote SyncState: " + m_syncPeerState);

		//Acknowledge state with the network.
		AckState ();
	}

	public void NetworkStateAckReply( Parameters parameters )
    {
		//Valid state required
		T curState;	
		if(parameters.GetEnum<T>("state", out curState, default(T)) == false)
		{
			SetError("SyncStateAck: invalid data [" + parameters.ToData () + "]");
			return;
		}

		//Error if the Ack is not for the most recent sync state.
		if (m_syncState.Equals (curState) == false)
		{
			SetError("SyncStateAck: Ack=" + curState + " Loc=" + m_syncState + "/" + m_syncAck + " Rem=" + m_syncPeerState + "/" + m_syncPeerAck);
			return;
		}

		//Start syncing [If robot mode, vailidate]
		m_syncAck = true;
		m_syncAckParameters = parameters;
		if (controller.interfaces.connect.disabled)
		{
			if (m_aiParameters == null)
			{
				SetError("SyncStateAck missing AI: " + curState + "=>" + m_syncState);
				return;
			}
			else if (m_syncState.Equals (m_aiState) == false)
			{
				SetError("SyncStateAck wrong AI: " + curState + "=>" + m_syncState + " [" + m_aiState + "]");
				return;
			}
			//Use AI parameters instead of null Ack parameters
			else
			{
				// Offline, the recorded AI parameters stand in for the peer's reply, and the AI
				// record is then cleared for the next transition.
				m_syncAckParameters = m_aiParameters;
				m_aiState = default(T);
				m_aiParameters = null;
			}
		}

		StateError.SetStateText ("RPC SyncStateAck: " + m_syncState + " [" + m_syncAckParameters.ToData() + "]");
    }

	public void NetworkStateMessage(String message, Parameters parameters)
	{
		SendMessage (message, parameters);
	}


	//Note: This message may be recieved even after a Shutdown message has been sent / recieved
	//This is because messages are queued and can not be canceled outside of Photon's API.
	public void NetworkAsyncMessage(String message, Parameters parameters)
	{
		//Send message to peer handling all gameplay play logic		
		if ((m_stateScript == null) || ((m_stateScript != null) && (m_stateScript.StateMessage(message, parameters) == false)))
		{
			String errorStr = (m_stateScript == null) ? "StateScript found Null" : "Message not handled in state";
			Debug.Log ("StateManager|NetworkAsyncMessage::" + errorStr + "| Message:" + message);
		}
	}

	private void AckState()
	{
		//Only unique Acks count.
		if((m_syncPeerAck == false) && (m_syncPeerState.Equals(m_syncState)))
		{
			// The acknowledgement carries this side's sync parameters, which the peer receives as
			// its m_syncAckParameters.
			Parameters serializeAck = new Parameters (m_syncParameters);
			serializeAck.Add<T>("state", m_syncState );

			m_network.SendSyncStateAck (serializeAck);
			m_syncPeerAck = true;
			StateError.SetStateText ("AckState: " + m_syncState + " [" + serializeAck.ToData() + "]");
		}
	}

	//"pauses" running states.
	public void PauseState(bool toPause)
	{
		// Pausing blocks RunUpdate and SendMessage but not RunGui, the network callbacks or
		// NetworkAsyncMessage.
		m_isPaused = toPause;
	}

}
