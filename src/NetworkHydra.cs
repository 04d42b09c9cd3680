/*
 * Connects two players through the Hydra service and relays the game's state and load
 * synchronisation messages between them over a realtime session. A match comes from one of three
 * places: an automatch submission, a newly created match for a rematch invite, or an accepted
 * invitation held in the static invited match. Each path subscribes the match events and calls
 * Load, whose callback joins the realtime session. Once the session holds two players, account IDs
 * are compared to pick host and client, and a HydraClientSetup / HydraServerSetup exchange posts
 * PEER_READY on both sides. Outgoing messages are "method@params" text, and incoming text is
 * dispatched by reflection to a whitelisted method of that name, while RunUpdate drives the
 * matchmaking timeout and a ping heartbeat.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Services;
using Pelsatia;
using BellesWar;

public class NetworkHydra : NetworkBase, NetworkConnectInterface, NetworkStateInterface, NetworkLoadInterface
{
	/// <summary>
	/// Separates a method name from its parameters in peer messages; receivers split only on its
	/// first occurrence, so any later '@' characters stay inside the parameters.
	/// </summary>
	private const char c_hierarchySeperator = '@';
	/// <summary>
	/// Seconds without a refreshed m_lastRecievedMessage (set by ConfirmConnection or
	/// HydraClientSetup, or by the host on choosing its role) before RunUpdate drops the
	/// connection.
	/// </summary>
	private const float PING_TIMEOUT = 10f;
	/// <summary>
	/// Minimum seconds between outgoing ConfirmConnection pings.
	/// </summary>
	private const float PING_INTERVAL = 1f;
	/// <summary>
	/// Seconds after a match request that RunUpdate waits for m_match to be set before posting
	/// CONNECT_TIMEOUT.
	/// </summary>
	private const float MATCH_TIMEOUT = 11f;

	/// <summary>
	/// Null until the first RunUpdate after the peer connects, then the time of the last ping sent.
	/// </summary>
	private DateTime? m_lastPing;
	/// <summary>
	/// Stays null until a host sets it on choosing its role or a client receives HydraClientSetup;
	/// while null, the subtraction in RunUpdate gives null and the silence timeout cannot fire.
	/// </summary>
	private DateTime? m_lastRecievedMessage;
	private bool m_matchRequested;
	private MatchMakingRequest m_matchRequest;
	private float m_matchRequestTimer;
	/// <summary>
	/// Set once the local match timeout has fired; afterwards late matchmaking completion or
	/// timeout callbacks are ignored, so no match or second timeout event arrives after the game
	/// has given up.
	/// </summary>
	private bool m_matchForcedTimeout;
	private Match m_match;
	/// <summary>
	/// Both players are filled in by CheckSessionFull from the realtime session; before that they
	/// are null, so userName and peerName give "NULL" and the Save methods cannot read the
	/// opponent.
	/// </summary>
	private RealtimePlayer m_player;
	private RealtimePlayer m_opponent;
	private float m_networkTimer;

	/// <summary>
	/// Static so the static invitation handlers can hand the invited match to JoinMatch or
	/// CancelInvitation on the instance that runs later.
	/// </summary>
	private static Match m_invitedMatch = null;

	/// <summary>
	/// Names that the reflection dispatcher in onRealTimeMessageRecieved may invoke; a new peer
	/// message needs both an entry here and a method of that name taking one string.
	/// </summary>
	private static readonly HashSet<string> s_peerMessageHandlers = new HashSet<string>
	{
		"ConfirmConnection",
		"HydraSyncState",
		"HydraSyncStateAck",
		"HydraStateMessage",
		"HydraSyncLoad",
		"HydraSyncLoadAck",
		"HydraClientSetup",
		"HydraServerSetup"
	};

	void NetworkStateInterface.SendSyncState(Parameters parameters)
	{
		m_debug.LogVerbose("Data(" + parameters.ToData() + ")", 0);
		SendPeerMessage("HydraSyncState", parameters.ToData());
	}

	void NetworkStateInterface.SendSyncStateAck(Parameters parameters)
	{
		m_debug.LogVerbose("Data(" + parameters.ToData() + ")", 0);
		SendPeerMessage("HydraSyncStateAck", parameters.ToData());
	}

	/// <summary>
	/// The wire text becomes "HydraStateMessage@message@params", because SendPeerMessage adds its
	/// own name and separator; HydraStateMessage splits it a second time on the receiving side.
	/// </summary>
	void NetworkStateInterface.SendStateMessage(string message, Parameters parameters)
	{
		StringBuilder data = new StringBuilder();
		data.Append(message);
		data.Append(c_hierarchySeperator);
		data.Append(parameters.ToData());
		m_debug.LogVerbose("Send(" + data.ToString() + ")", 0);
		SendPeerMessage("HydraStateMessage", data.ToString());
	}

	void NetworkLoadInterface.SendSyncLoad(Parameters parameters)
	{
		SendPeerMessage("HydraSyncLoad", parameters.ToData());
	}

	void NetworkLoadInterface.SendSyncLoadAck(Parameters parameters)
	{
		SendPeerMessage("HydraSyncLoadAck", parameters.ToData());
	}

	public static Match invitedMatch
	{
		get { return m_invitedMatch; }
	}

	private string userName
	{
		get { return m_player != null ? m_player.Identity.Avatar : "NULL"; }
	}

	private string peerName
	{
		get { return m_opponent != null ? m_opponent.Identity.Avatar : "NULL"; }
	}

	/// <summary>
	/// Only an AUTHORIZED account proceeds; otherwise UNAUTHORIZED is posted and the instance stays
	/// uninitialized. The four matchmaking handlers go on the shared Client.Instance, so
	/// RunShutdown removes exactly these four to avoid duplicate callbacks after a restart.
	/// </summary>
	protected override void Startup()
	{
		if (AccountManager.instance.state != AccountStateEnum.AUTHORIZED)
		{
			NetworkBase.PostConnectionAction(ConnectEvent.UNAUTHORIZED, null);
			m_initialized = false;
		}
		else
		{
			m_debug.Log("User: " + Client.Instance.MyAccount.Identity.Avatar, 0);
			m_matchRequested = false;
			m_matchRequest = null;
			m_matchRequestTimer = 0f;
			m_matchForcedTimeout = false;
			m_match = null;
			m_initialized = true;
			m_player = null;
			m_opponent = null;
			m_networkTimer = 0f;

			Client.Instance.MatchMaking.MatchmakingTick += onMatchRequestTick;
			Client.Instance.MatchMaking.MatchmakingComplete += onMatchRequestComplete;
			Client.Instance.MatchMaking.MatchmakingTimeout += onMatchRequestTimeOut;
			Client.Instance.MatchMaking.MatchmakingCancel += onMatchRequestCancelled;
		}
	}

	protected override void RunShutdown()
	{
		m_debug.Log("Shutting down Hydra", 0);
		Client.Instance.MatchMaking.MatchmakingTick -= onMatchRequestTick;
		Client.Instance.MatchMaking.MatchmakingComplete -= onMatchRequestComplete;
		Client.Instance.MatchMaking.MatchmakingTimeout -= onMatchRequestTimeOut;
		Client.Instance.MatchMaking.MatchmakingCancel -= onMatchRequestCancelled;
	}

	/// <summary>
	/// Each of the three interface accessors returns this instance, since the class implements all
	/// of them.
	/// </summary>
	public override NetworkConnectInterface connectNetwork
	{
		get { return this; }
	}

	public override NetworkStateInterface stateNetwork
	{
		get { return this; }
	}

	public override NetworkLoadInterface loadNetwork
	{
		get { return this; }
	}

	/// <summary>
	/// Needs m_opponent, which is set only once CheckSessionFull has seen both players.
	/// </summary>
	public override void SaveOpponentRematchData(string avatarId)
	{
		RematchManager.SavePlayerOpponentInvitationData(m_opponent.AccountId, avatarId);
	}

	public override void SaveOpponentMatchData(string uniqueName, string avatarId, string opponentScore, string playerScore)
	{
		FriendManager.OpponentInfo opponentInfo = new FriendManager.OpponentInfo(m_opponent.Identity.UserName, AccountManager.instance.DecodeIdentityDeviceName(m_opponent.Identity, string.Empty), avatarId, opponentScore, playerScore);
		FriendManager.instance.AddOpponent(opponentInfo);
	}

	/// <summary>
	/// m_networkTimer only feeds the matchmaking tick log; the connection decisions below use
	/// m_matchRequestTimer and wall-clock times.
	/// </summary>
	protected override void RunUpdate(float deltaTime)
	{
		m_networkTimer += deltaTime;

		if (m_matchRequested)
		{
			m_matchRequestTimer += deltaTime;
			// The forced flag lets the timeout post only once, while the return skips the ping
			// logic on every frame for as long as m_match stays null after the limit.
			if (m_matchRequestTimer >= MATCH_TIMEOUT && m_match == null)
			{
				if (!m_matchForcedTimeout)
				{
					m_debug.LogWarning("Hydra match not responding", 0);
					NetworkBase.PostConnectionAction(ConnectEvent.CONNECT_TIMEOUT, null);
					m_matchForcedTimeout = true;
				}
				return;
			}
		}

		if (m_peerConnected && !m_peerDisconnected)
		{
			// The first pass only starts the interval clock, so the first ping goes out a little
			// over one second after the peer connects.
			if (!m_lastPing.HasValue)
			{
				m_lastPing = DateTime.UtcNow;
			}

			TimeSpan? sincePing = DateTime.UtcNow - m_lastPing;
			if (sincePing.HasValue && sincePing.Value > TimeSpan.FromSeconds(PING_INTERVAL))
			{
				m_debug.LogVerbose("Connection ping sent", 0);
				m_lastPing = DateTime.UtcNow;
				SendPeerMessage("ConfirmConnection", string.Empty);
			}

			// Example: if the last ConfirmConnection arrived 10.5 s ago, 10.5 > 10, so the load
			// manager is created and the connection is dropped immediately.
			TimeSpan? sinceMessage = DateTime.UtcNow - m_lastRecievedMessage;
			if (sinceMessage.HasValue && sinceMessage.Value > TimeSpan.FromSeconds(PING_TIMEOUT))
			{
				m_debug.LogError("NO INTERNET ANYMORE", 0);
				AppMonoManagerBase<GlobalManager>.instance.CreateLoadManager();
				Disconnect(DisconnectType.IMMEDIATE);
			}
		}
	}

	/// <summary>
	/// Reached by reflection when the peer's ping arrives; refreshing the timestamp is what keeps
	/// RunUpdate from timing out.
	/// </summary>
	public void ConfirmConnection(string stringData)
	{
		m_debug.LogVerbose("Connection ping received", 0);
		m_lastRecievedMessage = DateTime.UtcNow;
	}

	/// <summary>
	/// Chooses the match by invitation role: a responder leaves the match it was invited to, after
	/// removing its host-cancel handler, and an inviter leaves the match it created. Stored matches
	/// and the invitation state are cleared only when the leave succeeds.
	/// </summary>
	public override void CancelInvitation()
	{
		InvitationState state = RematchManager.invitationState;
		Match match;

		if (state == InvitationState.RESPOND)
		{
			match = m_invitedMatch;
			if (m_invitedMatch != null)
			{
				m_invitedMatch.PlayerLeft -= onHostCanceledInvitation;
			}
		}
		else if (state == InvitationState.INVITE)
		{
			match = m_match;
		}
		else
		{
			UnityEngine.Debug.LogError("Cannot cancel invitation");
			return;
		}

		if (match != null)
		{
			match.Leave(delegate(Request leaveRequest) {
				if (leaveRequest.HasError())
				{
					UnityEngine.Debug.LogError("Leave request failure");
				}
				else
				{
					UnityEngine.Debug.Log("Leave request success");
					m_match = null;
					m_invitedMatch = null;
					RematchManager.invitationState = InvitationState.NONE;
				}
			});
		}
		else
		{
			UnityEngine.Debug.LogError("match is null!");
		}
	}

	/// <summary>
	/// Handlers are removed before leaving so no further session or match events reach this
	/// instance. m_match is cleared only in the success callback, so a failed leave keeps it set. A
	/// pending matchmaking request that has not completed is cancelled so it cannot deliver a match
	/// later.
	/// </summary>
	protected override void DoDisconnect()
	{
		m_debug.Log("DoDisconnect: " + m_connection, 0);

		if (m_match != null)
		{
			RealtimeSession session = m_match.RealtimeSession;
			if (session != null)
			{
				session.Joined -= onRealtimeSessionJoined;
				session.PlayerConnected -= onRealtimePlayerConnected;
				session.PlayerDisconnected -= onRealtimePlayerDisconnected;
				session.PlayerLeft -= onRealtimePlayerLeft;
				session.PlayerReconnected -= onRealtimePlayerReConnected;
				session.MessageObjectRecieved -= onRealTimeObjectRecieved;
				session.MessageRecieved -= onRealTimeBytesRecieved;
				session.MessageStringRecieved -= onRealTimeMessageRecieved;
				session.LeaveSession();
			}

			m_match.PlayerJoined -= onMatchPlayerJoined;
			m_match.PlayerLeft -= onMatchPlayerLeft;
			m_match.Updated -= onMatchUpdated;
			m_match.Completed -= onMatchCompleted;

			m_match.Leave(delegate(Request leaveRequest) {
				if (leaveRequest.HasError())
				{
					m_debug.LogError("Leave request failure", 0);
				}
				else
				{
					m_debug.Log("Leave request success", 0);
					m_match = null;
				}
			});
		}

		if (m_matchRequest != null && !m_matchRequest.IsCompleted)
		{
			Client.Instance.MatchMaking.Cancel(m_matchRequest.Id, null);
		}
	}

	/// <summary>
	/// Before onMatchLoad has attached a realtime session, messages are only logged and not sent.
	/// </summary>
	protected override void SendPeerMessage(string callMethod, string methodParams)
	{
		StringBuilder data = new StringBuilder();
		data.Append(callMethod);
		data.Append(c_hierarchySeperator);
		data.Append(methodParams);

		m_debug.Log("Send(" + data.ToString() + ")", 0);

		if (m_match != null && m_match.RealtimeSession != null)
		{
			// send OTHER message event with same caller(player) casts back to sender
			if (!m_match.RealtimeSession.SendOther(data.ToString(), true))
			{
				m_debug.LogError("Realtime send failed!", 0);
			}
		}
	}

	private void HydraSyncState(string stringData)
	{
		m_debug.LogVerbose("Data(" + stringData + ")", 0);
		BroadcastStateReply(new Parameters(stringData));
	}

	private void HydraSyncStateAck(string stringData)
	{
		m_debug.LogVerbose("Data(" + stringData + ")", 0);
		BroadcastStateAckReply(new Parameters(stringData));
	}

	/// <summary>
	/// The split limit of 2 keeps any '@' that the parameters themselves contain in messageParams.
	/// </summary>
	private void HydraStateMessage(string stringData)
	{
		m_debug.LogVerbose("Recieved(" + stringData + ")", 0);
		var parts = stringData.Split(new char[] { c_hierarchySeperator }, 2);
		var message = parts[0];
		var messageParams = parts[1];
		BroadcastStateMessage(message, new Parameters(messageParams));
	}

	private void HydraSyncLoad(string stringData)
	{
		BroadcastLoadReply(new Parameters(stringData));
	}

	private void HydraSyncLoadAck(string stringData)
	{
		BroadcastLoadAckReply(new Parameters(stringData));
	}

	/// <summary>
	/// Only valid with Connection.NONE and a stored invitation. The invited match becomes m_match,
	/// its host-cancel handler is swapped for the normal match handlers, and Load continues in
	/// onMatchLoad as on the other two paths.
	/// </summary>
	public void JoinMatch()
	{
		UnityEngine.Debug.Log("Joining Match!");
		m_debug.Log("Connection: " + m_connection, 0);

		if (m_connection == Connection.NONE)
		{
			m_peerConnected = false;
			m_peerDisconnected = false;
			m_ignoreDisconnect = false;
			m_matchRequest = null;
			m_matchRequestTimer = 0f;
			m_matchForcedTimeout = false;

			if (m_invitedMatch != null)
			{
				m_match = m_invitedMatch;
				m_invitedMatch.PlayerLeft -= onHostCanceledInvitation;
				m_invitedMatch = null;

				m_match.PlayerJoined += onMatchPlayerJoined;
				m_match.PlayerLeft -= onHostCanceledInvitation;
				m_match.PlayerLeft += onMatchPlayerLeft;
				m_match.Updated += onMatchUpdated;
				m_match.Completed += onMatchCompleted;
				m_match.Load(onMatchLoad);
			}
			else
			{
				UnityEngine.Debug.LogError("m_invitedMatch is null!  JoinMatch has failed.");
			}
		}
		else
		{
			m_debug.LogError("Already connecting: " + m_connection, 0);
		}
	}

	/// <summary>
	/// Picks how to get a match from the rematch state. INVITE against a person creates a match and
	/// continues in onMatchCreated. INVITE against AI and NONE both set m_matchRequested, but only
	/// NONE submits to matchmaking, so in the AI case nothing here sets m_match and RunUpdate posts
	/// CONNECT_TIMEOUT after MATCH_TIMEOUT seconds. RESPOND goes through JoinMatch instead, and
	/// true is returned in every branch.
	/// </summary>
	public bool RequestMatch()
	{
		m_debug.Log("Connection: " + m_connection, 0);

		if (m_connection == Connection.NONE)
		{
			ConfigManager config = AppManagerBase<ConfigManager>.instance;
			m_peerConnected = false;
			m_peerDisconnected = false;
			m_ignoreDisconnect = false;
			m_matchRequest = null;
			m_matchRequestTimer = 0f;
			m_matchForcedTimeout = false;
			m_match = null;

			if (RematchManager.invitationState == InvitationState.INVITE)
			{
				if (!RematchManager.isAi())
				{
					Client.Instance.Match.CreateNew(config.gameConfig.m_matchSlug, onMatchCreated);
				}
				else
				{
					m_matchRequested = true;
				}
			}
			else if (RematchManager.invitationState == InvitationState.NONE)
			{
				m_matchRequested = true;
				// A gold balance of 1 or more selects the coins queue; a balance of 0 selects the
				// no-coins queue.
				string slug = AppManagerBase<CurrencyManager>.instance.goldCoinBalance > 0 ? config.gameConfig.m_automatchCoins : config.gameConfig.m_automatchNoCoins;
				Client.Instance.MatchMaking.Submit(slug, null, onMatchRequestSubmitted);
			}
			else
			{
				m_debug.LogError("Cannot request match when RematchState.RESPOND", 0);
			}
		}
		else
		{
			m_debug.LogError("Already connecting: " + m_connection, 0);
		}

		return true;
	}

	public void HandleGameInvite()
	{
		m_debug.LogError("Unavailable in Hydra", 0);
	}

	/// <summary>
	/// Unhandled invitations are declined by leaving their match, while handled ones become the
	/// pending invitation. Each Register call adds another subscription, so calls should pair with
	/// the matching Unregister.
	/// </summary>
	public static void RegisterUnhandledRematchInvite()
	{
		UnityEngine.Debug.Log("RegisterUnhandledRematchInvite");
		Client.Instance.Match.UnhandledInvited += UnhandledRematchInvitation;
	}

	public static void UnregisterUnhandledRematchInvite()
	{
		UnityEngine.Debug.Log("UnregisterUnhandledRematchInvite");
		Client.Instance.Match.UnhandledInvited -= UnhandledRematchInvitation;
	}

	public static void RegisterHandledRematchInvite()
	{
		UnityEngine.Debug.Log("RegisterHandledRematchInvite");
		Client.Instance.Match.Invited += HandleMatchInvitation;
	}

	public static void UnregisterHandledRematchInvite()
	{
		UnityEngine.Debug.Log("UnregisterHandledRematchInvite");
		Client.Instance.Match.Invited -= HandleMatchInvitation;
	}

	/// <summary>
	/// Rematch creator path: switches to LISTEN and wires the match like the other paths; a null
	/// match is reported as UNAUTHORIZED.
	/// </summary>
	public void onMatchCreated(Match match, Request request)
	{
		if (match != null)
		{
			m_match = match;
			m_debug.Log("match id: " + m_match.Id, 0);
			m_connection = Connection.LISTEN;
			m_networkTimer = 0f;

			m_match.PlayerJoined += onMatchPlayerJoined;
			m_match.PlayerLeft += onMatchPlayerLeft;
			m_match.Updated += onMatchUpdated;
			m_match.Completed += onMatchCompleted;
			m_match.Load(onMatchLoad);
		}
		else
		{
			NetworkBase.PostConnectionAction(ConnectEvent.UNAUTHORIZED, null);
		}
	}

	/// <summary>
	/// Only records the request; the match itself arrives later through onMatchRequestComplete.
	/// </summary>
	public void onMatchRequestSubmitted(MatchMakingRequest matchRequest, Request request)
	{
		if (matchRequest != null)
		{
			m_matchRequest = matchRequest;
			m_debug.Log("RequestId: " + m_matchRequest.Id, 0);
			m_connection = Connection.LISTEN;
			m_networkTimer = 0f;
		}
		else
		{
			NetworkBase.PostConnectionAction(ConnectEvent.UNAUTHORIZED, null);
		}
	}

	private void onMatchRequestTick(MatchMakingRequest matchRequest)
	{
		m_debug.LogVerbose("Time: " + m_networkTimer, 0);
	}

	/// <summary>
	/// Wires the matched match the same way as onMatchCreated and JoinMatch, so all three paths end
	/// in onMatchLoad.
	/// </summary>
	private void onMatchRequestComplete(MatchMakingRequest matchRequest)
	{
		if (!m_matchForcedTimeout)
		{
			m_debug.Log("RequestId: " + matchRequest.Id, 0);
			m_match = matchRequest.Match;

			m_match.PlayerJoined += onMatchPlayerJoined;
			m_match.PlayerLeft += onMatchPlayerLeft;
			m_match.Updated += onMatchUpdated;
			m_match.Completed += onMatchCompleted;
			m_match.Load(onMatchLoad);
		}
		else
		{
			m_debug.Log("Ignore after forced timeout - RequestId: " + matchRequest.Id, 0);
		}
	}

	private void onMatchRequestTimeOut(MatchMakingRequest matchRequest)
	{
		if (!m_matchForcedTimeout)
		{
			m_debug.LogWarning("RequestId: " + matchRequest.Id, 0);
			NetworkBase.PostConnectionAction(ConnectEvent.CONNECT_TIMEOUT, null);
		}
		else
		{
			m_debug.Log("Ignore after forced timeout - RequestId: " + matchRequest.Id, 0);
		}
	}

	private void onMatchRequestCancelled(MatchMakingRequest matchRequest)
	{
		m_debug.LogWarning("RequestId: " + matchRequest.Id, 0);
	}

	/// <summary>
	/// RealtimeSession is read only after a successful Load and JoinSession. Connection becomes
	/// CONNECT before CheckSessionFull because that method assigns roles only in CONNECT. If the
	/// opponent is already present, roles are set at once; otherwise later session events call
	/// CheckSessionFull again. The inviter sends its invitation only once its own session is ready.
	/// </summary>
	private void onMatchLoad(Request loadRequest)
	{
		if (!loadRequest.HasError())
		{
			m_match.JoinSession();
			RealtimeSession session = m_match.RealtimeSession;
			if (session != null)
			{
				session.Joined += onRealtimeSessionJoined;
				session.PlayerConnected += onRealtimePlayerConnected;
				session.PlayerDisconnected += onRealtimePlayerDisconnected;
				session.PlayerLeft += onRealtimePlayerLeft;
				session.PlayerReconnected += onRealtimePlayerReConnected;
				session.MessageObjectRecieved += onRealTimeObjectRecieved;
				session.MessageRecieved += onRealTimeBytesRecieved;
				session.MessageStringRecieved += onRealTimeMessageRecieved;

				m_debug.Log("MatchName: " + m_match.Name + " Players M/R: " + m_match.Players.Count + "/" + session.Players.Count, 0);

				m_connection = Connection.CONNECT;
				NetworkBase.PostConnectionAction(ConnectEvent.PEER_CONNECT, null);
				CheckSessionFull();

				if (RematchManager.invitationState == InvitationState.INVITE)
				{
					m_match.Invite(RematchManager.playerOpponentInfo.accountId, OnInviteComplete);
				}
			}
			else
			{
				m_debug.LogError("No realtimesession", 0);
				NetworkBase.PostConnectionAction(ConnectEvent.CONNECT_FAILED, null);
			}
		}
		else
		{
			m_debug.LogError("Load session failed", 0);
			NetworkBase.PostConnectionAction(ConnectEvent.CONNECT_FAILED, null);
		}
	}

	private static void OnInviteComplete(Request request)
	{
		if (!request.HasError())
		{
			UnityEngine.Debug.Log("Invitation Succeed:" + request.ErrorMessage);
		}
		else
		{
			UnityEngine.Debug.Log("Invitation fail:" + request.ErrorMessage);
		}
	}

	/// <summary>
	/// Clears the stored invitation data and leaves the match, declining an invite that no handler
	/// took.
	/// </summary>
	private static void UnhandledRematchInvitation(MatchInviteNotificationArgs args)
	{
		Match match = args.Match;
		RematchManager.ClearInvitationData();

		if (match != null)
		{
			match.Leave(delegate(Request leaveRequest) {
				if (leaveRequest.HasError())
				{
					UnityEngine.Debug.LogError("Leave request failure");
				}
				else
				{
					UnityEngine.Debug.Log("Leave request success");
				}
			});
		}
		else
		{
			UnityEngine.Debug.LogError("The match passed into this call is null!");
		}
	}

	/// <summary>
	/// Stores the invitation for JoinMatch or CancelInvitation and watches PlayerLeft, so a host
	/// that leaves cancels it.
	/// </summary>
	private static bool HandleMatchInvitation(MatchInviteNotificationArgs args)
	{
		Match match = args.Match;
		MatchPlayer fromPlayer = args.Player;

		m_invitedMatch = match;
		m_invitedMatch.PlayerLeft += onHostCanceledInvitation;
		RematchManager.invitationState = InvitationState.RESPOND;
		RematchManager.ShowInvitePopDown(fromPlayer.Identity.UserName);
		return true;
	}

	/// <summary>
	/// On a successful leave the pending invitation is cleared, the state is reset to NONE and the
	/// host's name is shown.
	/// </summary>
	private static bool onHostCanceledInvitation(MatchPlayerNotificationArgs args)
	{
		Match match = args.Match;
		MatchPlayer fromPlayer = args.Player;

		if (match != null)
		{
			match.Leave(delegate(Request leaveRequest) {
				if (leaveRequest.HasError())
				{
					UnityEngine.Debug.LogError("Leave request failure");
				}
				else
				{
					UnityEngine.Debug.Log("Leave request success");
					m_invitedMatch = null;
					RematchManager.invitationState = InvitationState.NONE;
					RematchManager.ShowHostCancelPopDown(fromPlayer.Identity.UserName);
				}
			});
		}
		else
		{
			UnityEngine.Debug.LogError("match is null!");
		}
		return true;
	}

	private bool onMatchPlayerJoined(MatchPlayerNotificationArgs args)
	{
		Match match = args.Match;
		MatchPlayer player = args.Player;
		m_debug.LogVerbose("Players: " + match.Players.Count + " Player: " + player.Identity.Avatar, 0);
		return true;
	}

	/// <summary>
	/// The reaction depends on the rematch role: an inviter gets a decline popup and disconnects
	/// with disconnects ignored, a responder does nothing, and a normal match disconnects.
	/// </summary>
	private bool onMatchPlayerLeft(MatchPlayerNotificationArgs args)
	{
		Match match = args.Match;
		MatchPlayer player = args.Player;
		m_debug.Log("Players: " + match.Players.Count + " Player: " + player.Identity.Avatar, 0);

		switch (RematchManager.invitationState)
		{
		case InvitationState.INVITE:
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Rematch Canceled", "Opponent has declined the rematch!", PopupButtonType.OK, delegate(PopupActionButton button) {
				RematchManager.invitationState = InvitationState.NONE;
				AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MPLobbyPanel", UIAnchor.Side.Center);
			});
			IgnoreDisconnects();
			Disconnect(DisconnectType.DISCONNECT);
			break;
		case InvitationState.RESPOND:
			break;
		case InvitationState.NONE:
			Disconnect(DisconnectType.DISCONNECT);
			break;
		default:
			UnityEngine.Debug.LogError("Unrecognized RematchState value");
			break;
		}
		return true;
	}

	private bool onMatchUpdated(MatchUpdateNotificationArgs args)
	{
		Match match = args.Match;
		MatchPlayer player = args.Player;
		string notification = args.Notification;
		m_debug.LogVerbose("Players: " + match.Players.Count + " Player: " + player.Identity.Avatar + " Notification: " + notification, 0);
		return true;
	}

	private bool onMatchCompleted(MatchCompleteNotificationArgs args)
	{
		Match match = args.Match;
		MatchPlayer player = args.Player;
		string notification = args.Notification;
		m_debug.Log("Players: " + match.Players.Count + " Player: " + player.Identity.Avatar + " Notification: " + notification, 0);
		return true;
	}

	/// <summary>
	/// Session events re-run CheckSessionFull, so roles get assigned whichever of the local join or
	/// the peer's connect comes last.
	/// </summary>
	private void onRealtimeSessionJoined(bool isJoined)
	{
		m_debug.Log("Players: " + m_match.RealtimeSession.Players.Count + " isJoined: " + isJoined, 0);

		foreach (RealtimePlayer player in m_match.RealtimeSession.Players.Values)
		{
			m_debug.LogWarning("Player: " + player.Identity.Avatar, 0);
		}

		CheckSessionFull();
	}

	private void onRealtimePlayerConnected(RealtimePlayer peer)
	{
		m_debug.Log("Players: " + m_match.RealtimeSession.Players.Count + " Peer: " + peer.Identity.Avatar, 0);
		CheckSessionFull();
	}

	/// <summary>
	/// Either a disconnect or a leave by the peer ends the connection, while a reconnect is only
	/// logged.
	/// </summary>
	private void onRealtimePlayerDisconnected(RealtimePlayer peer)
	{
		m_debug.Log("Players: " + m_match.RealtimeSession.Players.Count + " Peer: " + peer.Identity.Avatar, 0);
		Disconnect(DisconnectType.DISCONNECT);
	}

	private void onRealtimePlayerLeft(RealtimePlayer peer)
	{
		m_debug.Log("Players: " + m_match.RealtimeSession.Players.Count + " Peer: " + peer.Identity.Avatar, 0);
		Disconnect(DisconnectType.DISCONNECT);
	}

	private void onRealtimePlayerReConnected(RealtimePlayer peer)
	{
		m_debug.LogVerbose("Players: " + m_match.RealtimeSession.Players.Count + " Peer: " + peer.Identity.Avatar, 0);
	}

	private void onRealTimeObjectRecieved(object obj)
	{
		m_debug.LogVerbose("Data(" + obj.ToString() + ")", 0);
	}

	private void onRealTimeBytesRecieved(byte[] bytes)
	{
		m_debug.LogVerbose("Data(" + bytes.ToString() + ")", 0);
	}

	/// <summary>
	/// Only string messages reach game code, as object and byte messages are only logged. Text
	/// without '@', or with a name not in the whitelist, is rejected before reflection. Example:
	/// "HydraSyncLoad@abc" invokes HydraSyncLoad("abc").
	/// </summary>
	private void onRealTimeMessageRecieved(string data)
	{
		m_debug.LogVerbose("Data(" + data + ")", 0);

		// split into the call method and its parameters and invoke the handler by name
		var parts = data.Split(new char[] { c_hierarchySeperator }, 2);
		var methodName = parts[0];
		if (parts.Length < 2 || !s_peerMessageHandlers.Contains(methodName))
		{
			m_debug.LogError("Invalid method: " + methodName, 0);
			return;
		}
		var methodParams = parts[1];

		// The lookup needs an instance method taking exactly one string; public and private
		// handlers both match, and both kinds are used here.
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
		if (method != null)
		{
			method.Invoke(this, new object[] { methodParams });
		}
		else
		{
			m_debug.LogError("Invalid method: " + methodName, 0);
		}
	}

	/// <summary>
	/// Requires m_match with a realtime session attached, which onMatchLoad ensures before any
	/// caller runs.
	/// </summary>
	private void CheckSessionFull()
	{
		RealtimeSession session = m_match.RealtimeSession;

		if (m_connection == Connection.CONNECT && session.Players.Count == 2)
		{
			// The player whose account ID matches the local account becomes m_player, the other
			// becomes the opponent, and any further player is only logged.
			foreach (RealtimePlayer player in session.Players.Values)
			{
				if (m_player == null && player.AccountId == Client.Instance.MyAccount.Id)
				{
					m_player = player;
				}
				else if (m_opponent == null)
				{
					m_opponent = player;
				}
				else
				{
					m_debug.LogError("Unmatched player: " + player.AccountId, 0);
				}
			}

			// Both peers run the same comparison with the arguments swapped, so they land in
			// opposite roles. Example: local ID "b" against opponent "a" gives a result above 0,
			// so this side is SERVER, while the other side compares "a" with "b", gets below 0 and
			// becomes CLIENT.
			if (string.Compare(m_player.AccountId, m_opponent.AccountId) > 0)
			{
				m_connection = Connection.SERVER;
				m_debug.Log("HOST request CLIENT setup", 0);
				// Starting the silence clock here lets RunUpdate time out a client that never
				// answers.
				m_lastRecievedMessage = DateTime.UtcNow;
				m_peerConnected = true;
				SendPeerMessage("HydraClientSetup", string.Empty);
			}
			else if (string.Compare(m_player.AccountId, m_opponent.AccountId) < 0)
			{
				m_connection = Connection.CLIENT;
				// If HydraClientSetup arrived before this side knew its role, m_peerConnected is
				// already true and the reply goes out now; otherwise HydraClientSetup sends it
				// when it arrives.
				if (m_peerConnected)
				{
					HydraClientResponse(string.Empty);
				}
				else
				{
					m_debug.Log("CLIENT wait for HOST request", 0);
				}
			}
			else
			{
				m_debug.LogError("Player Ids Identical!", 0);
				NetworkBase.PostConnectionAction(ConnectEvent.CONNECT_FAILED, null);
			}
		}
		else if (m_connection == Connection.CONNECT)
		{
			m_debug.LogVerbose("Missing player: " + session.Players.Count, 0);
			foreach (RealtimePlayer player in m_match.RealtimeSession.Players.Values)
			{
				m_debug.LogVerbose("Player: " + player.Identity.Avatar, 0);
			}
		}
		else
		{
			m_debug.LogWarning("Unexpected state: " + m_connection, 0);
		}
	}

	private string FilterPlayerId(string playerId)
	{
		string[] parts = playerId.Split(new char[] { ':' });
		return parts[1].Trim();
	}

	/// <summary>
	/// Marks the peer connected even when this side is not yet CLIENT, so CheckSessionFull can
	/// answer once it picks the role.
	/// </summary>
	public void HydraClientSetup(string stringData)
	{
		m_debug.Log("Data(" + stringData + ")", 0);
		m_lastRecievedMessage = DateTime.UtcNow;
		m_peerConnected = true;

		if (m_connection == Connection.CLIENT)
		{
			HydraClientResponse(stringData);
		}
		else
		{
			m_debug.Log("CLIENT not ready", 0);
		}
	}

	/// <summary>
	/// Client half of the handshake: echoes the received data back in HydraServerSetup and reports
	/// PEER_READY locally.
	/// </summary>
	public void HydraClientResponse(string stringData)
	{
		m_debug.Log("Ready CLIENT send HOST setup: Data(" + stringData + ")", 0);
		SendPeerMessage("HydraServerSetup", stringData);
		NetworkBase.PostConnectionAction(ConnectEvent.PEER_READY, null);
	}

	/// <summary>
	/// Host half of the handshake: PEER_READY is posted only when this side chose SERVER.
	/// </summary>
	private void HydraServerSetup(string stringData)
	{
		m_debug.Log("Data(" + stringData + ")", 0);

		if (m_connection == Connection.SERVER)
		{
			NetworkBase.PostConnectionAction(ConnectEvent.PEER_READY, null);
		}
		else
		{
			m_debug.LogError("Not a HOST: " + m_connection, 0);
		}
	}

	/// <summary>
	/// These explicit interface members forward to the base-class members of the same name.
	/// </summary>
	void NetworkConnectInterface.IgnoreDisconnects()
	{
		IgnoreDisconnects();
	}

	Connection NetworkConnectInterface.connection
	{
		get { return connection; }
	}

	bool NetworkConnectInterface.isInitialized
	{
		get { return isInitialized; }
	}

	bool NetworkConnectInterface.wasDisconnected
	{
		get { return wasDisconnected; }
	}

	void NetworkStateInterface.AddStateObserver(NetworkStateObserver observer)
	{
		AddStateObserver(observer);
	}

	void NetworkStateInterface.RemoveStateObserver(NetworkStateObserver observer)
	{
		RemoveStateObserver(observer);
	}

	void NetworkLoadInterface.AddLoadObserver(NetworkLoadObserver observer)
	{
		AddLoadObserver(observer);
	}

	void NetworkLoadInterface.RemoveLoadObserver(NetworkLoadObserver observer)
	{
		RemoveLoadObserver(observer);
	}
}
