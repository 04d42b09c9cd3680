/*
 * Loads a scene by index and, in network-sync mode, exchanges sync and acknowledgement messages
 * with a peer, so that observers are told the load is done only after both sides have reported the
 * same scene index. LoadNextScene starts the async load. RunUpdate, driven from the Update loop,
 * waits for progress to reach 1.0 and then calls StartNetSync once. The NetworkLoadReply and
 * NetworkLoadAckReply callbacks, together with AckLoad, clear the two ack flags. Once both flags
 * are set, RunUpdate broadcasts LoadManagerDone to the observers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadManager : LoadInterface, NetworkLoadObserver
{
    NetworkLoadInterface m_network;
    GlobalManager m_globalManager;
    List<LoadObserver> m_observers = new List<LoadObserver>();
    /// <summary>
    /// Index of the scene last reported as completely loaded, or -1 if none is.
    /// </summary>
    int m_index;
    /// <summary>
    /// Index being synchronized with the peer; it is copied from m_nextIndex when the sync starts.
    /// </summary>
    int m_loadIndex;
    int m_nextIndex;
    /// <summary>
    /// True once the peer has acknowledged m_loadIndex. It is false between sending the sync
    /// message and receiving the peer's ack.
    /// </summary>
    bool m_loadAck;
    /// <summary>
    /// Index the peer last announced, used by AckLoad to decide whether to acknowledge.
    /// </summary>
    int m_loadPeerIndex;
    /// <summary>
    /// True once this side has sent its ack for m_loadIndex. StartNetSync clears it, and AckLoad
    /// sets it again.
    /// </summary>
    bool m_loadPeerAck;
    AsyncOperation m_loadAsyncOp;
    /// <summary>
    /// Together with m_netLoadSyncDone, this flag forms the load state machine. Both are true when
    /// idle. The flags go false/false while the scene loads, true/false while waiting for acks, and
    /// true/true when done.
    /// </summary>
    bool m_netLoadSyncStarted;
    bool m_netLoadSyncDone;
    LoadSyncMode m_mode;

    // Create this Observer
    public LoadManager( NetworkLoadInterface network, GlobalManager globalManager )
    {
        m_network = network;
        // Registers for the peer's load sync and ack replies, which arrive as the
        // NetworkLoadObserver callbacks below.
        m_network.AddLoadObserver( this );
        m_globalManager = globalManager;
        m_index = -1;
        m_loadIndex = -1;
        m_nextIndex = -1;
        m_loadAck = true;
        m_loadPeerIndex = -1;
        m_loadPeerAck = true;
        m_loadAsyncOp = null;
        // Starting with both sync flags true makes isLoading false until LoadNextScene is called.
        m_netLoadSyncStarted = true;
        m_netLoadSyncDone = true;
    }

    // LoadInterface
    // Remove any pending
    void LoadInterface.ShutdownLoad()
    {
        // Reset is refused while either side's ack is still outstanding, so that a sync in
        // progress is not dropped.
        if (!m_loadAck || !m_loadPeerAck)
        {
            Debug.Log ("ShutdownLoad Ack: Loc=" + m_loadAck + " Rem="+m_loadPeerAck);
            return;
        }
        if (m_observers.Count > 0)
        {
            Debug.Log("ShutdownLoad: observer still set");
            return;
        }
        Debug.Log("ShutdownLoad");
        m_index = -1;
        m_nextIndex = -1;
        m_loadIndex = -1;
        m_loadAck = true;
        m_loadPeerIndex = -1;
        m_loadPeerAck = true;
        m_netLoadSyncStarted = false;
        m_netLoadSyncDone = true;
        m_loadAsyncOp = null;
    }

    // LoadInterface
    void LoadInterface.AddObserver (LoadObserver observer)
    {
        if( !m_observers.Contains( observer ) )
        {
            m_observers.Add( observer );
        }
        else 
        {
            Debug.Log( "LoadObserver already registered!" );
        }
    }

    // LoadInterface
    void LoadInterface.RemoveObserver( LoadObserver observer )
    {
        if( m_observers.Contains( observer ) )
        {
            m_observers.Remove( observer );
        }
        else 
        {
            Debug.Log( "LoadObserver already registered!" );
        }
    }

    // Release this observer
    ~LoadManager()
    {
        m_network.RemoveLoadObserver( this );
    }

    public void LinkNetworkInterface( NetworkLoadInterface network )
    {
        if( m_network != null )
        {
            m_network.RemoveLoadObserver( this );
        }
        // Unregisters from any previous network before registering with the new one, so replies
        // come from one source only.
        m_network = network;
        m_network.AddLoadObserver( this );
    }
    public bool isLoading
    {
        // Loading lasts from LoadNextScene until RunUpdate sets both flags at completion.
        get{ return !(m_netLoadSyncStarted && m_netLoadSyncDone); }
    }

    // Based on mode, attempt to synchronize or force load of scene (easy to boot peer :()
    public void LoadNextScene(int index, Parameters parameters, LoadSyncMode mode)
    {
        // Sync does not start here. It begins in RunUpdate once this operation's progress reaches
        // 1.0.
        m_loadAsyncOp = Application.LoadLevelAsync( index );
        m_globalManager.StartGlobalCoroutine( LoadLevelCoroutine( m_loadAsyncOp ) );
        m_nextIndex = index;
        m_netLoadSyncStarted = false;
        m_netLoadSyncDone = false;
        m_mode = mode;
        Debug.Log( "Loading Next scene id: " + index );
    }

    // Starts a network-through synchronization of loaded scene
    private void StartNetSync()
    {
        if( m_mode == LoadSyncMode.NET_SYNC )
        {
            if (!m_loadAck || !m_loadPeerAck)
            {
                Debug.Log ("LoadNextScene Ack: Loc=" + m_loadAck + " Rem="+m_loadPeerAck);
                return;
            }
            if (m_observers.Count > 0)
            {
                Debug.Log("LoadNextScene: observer not set");
                return;
            }
            Debug.Log("LoadNextScene (sync)");
            Debug.Log( "Network Load Sync Starting" );

            // Both acks are cleared before the send, so RunUpdate cannot complete until the peer's
            // ack arrives through NetworkLoadAckReply and AckLoad has answered the peer.
            m_loadAck = false;
            m_loadPeerAck = false;
            m_loadIndex = m_nextIndex;
            Parameters parameters = new Parameters();
            parameters.AddInt( "index", m_loadIndex );
            m_network.SendSyncLoad( parameters );
            // Handles a peer sync message that arrived before this side finished loading. For
            // example, the peer announces index 3 while m_loadPeerAck is still true, so nothing is
            // sent then. Here m_loadPeerAck has just become false and m_loadIndex is 3, so the ack
            // goes out immediately.
            AckLoad ();
        }
        else
        {
            StateError.SetStateText( "LoadNextScene (force); mode :" + m_mode );
            // Non-sync mode adopts the index without messaging. RunUpdate sets m_netLoadSyncDone
            // back to false right after this call. Both acks are still true, so the completion
            // branch fires on the next update.
            m_loadIndex = m_nextIndex;
            m_index = m_loadIndex;
            m_netLoadSyncStarted = true;
            m_netLoadSyncDone = true;
            m_loadPeerIndex = -1;
        }
    }

    // NetworkLoadInterface
    // Received peer's synchronized load
    public void NetworkLoadReply( Parameters parameters )
    {
        int index; 
        if( !parameters.GetInt( "index", out index, -1 ) )
        {
            Debug.Log ("SyncLoad: invalid data [" + parameters.ToData() + "]" );
        }
        // Records the peer's index even if parsing reported a failure, then tries to acknowledge
        // it.
        m_loadPeerIndex = index;
        StateError.SetStateText( "RPC SyncLoad: " + m_loadPeerIndex );
        AckLoad();
    }

    // Received peer's acknowledement
    public void NetworkLoadAckReply( Parameters parameters )
    {
        int index; 
        if( !parameters.GetInt( "index", out index, -1 ) )
        {
            Debug.Log ("SyncLoadAck: invalid data [" + parameters.ToData() + "]" );
        }
        // An ack for a different index than the one being synchronized is logged and ignored, so
        // stale acks cannot finish the current load.
        if (m_loadIndex != index)
        {
            Debug.Log("SyncLoadAck: Ack=" + index + " Loc=" + m_loadIndex +"/"+ m_loadAck + " Rem=" + m_loadPeerIndex + "/" + m_loadPeerAck);
            return;
        }
        m_loadAck = true;
        StateError.SetStateText( "RPC SyncLoadAck: " + m_loadIndex );
    }

    // Sends Ack of scene load to peer
    void AckLoad()
    {
        // Only one ack is sent per sync: it requires the ack to still be pending and the peer's
        // index to match the local one.
        if( !m_loadPeerAck && m_loadPeerIndex.Equals( m_loadIndex ) )
        {
            Parameters parameters = new Parameters();
            parameters.AddInt( "index", m_loadIndex );
            m_network.SendSyncLoadAck( parameters );
            m_loadPeerAck = true;
            StateError.SetStateText( "AckLoad: " + m_loadIndex );
        }
    }

    // Population observers of Load Done
    void BroadcastDone(Parameters parameters)
    {
        m_observers.ForEach( observer => observer.LoadManagerDone( parameters ) );
    }

    // Unity's OnGUI
    public void RunGui()
    {
        if( m_loadAsyncOp != null && m_loadAsyncOp.progress < 1.0f )
        {
        }
    }

    // Called from Unitys Update Loop
    public void RunUpdate( float deltaTime )
    {
        // The first branch runs once per load because it sets m_netLoadSyncStarted. The second
        // branch waits for both acks and then clears m_loadAsyncOp, so completion is broadcast
        // only once.
        if( m_loadAsyncOp != null && m_loadAsyncOp.progress >= 1.0f && !m_netLoadSyncStarted )
        {
            StartNetSync();
            m_netLoadSyncStarted = true;
            m_netLoadSyncDone = false;
            Debug.Log( "Network Load Sync Started" );
        }
        else if( m_loadAsyncOp != null && m_loadAsyncOp.progress >= 1.0f && !m_netLoadSyncDone && m_loadAck && m_loadPeerAck )
        {
            m_index = m_loadIndex;
            m_netLoadSyncDone = true;
            m_loadAsyncOp = null;
            Debug.Log( "Loaded Level: " + m_index );
            StateError.SetStateText( "LoadUpdate: load complete" );
            BroadcastDone (new Parameters());
        }
    }

    // Waits until the load operation is complete
    IEnumerator LoadLevelCoroutine( AsyncOperation async )
    {
        // Wait until the asynchronous scene fully loads
        while (!async.isDone)
        {
            yield return null;
        }
    }
}
