/*
 * Builds and maintains the friends screen. On activation it fetches the user's posse data, clears
 * any old rows and attaches the back button. If an account is available it asks FriendManager to
 * load friends, and that callback fills the grid with headed sections for pending requests,
 * name-sorted friends, recent opponents and posse members. Each row is a FriendListRowItem
 * instantiated from a Resources prefab, tracked in friendRowItems so ClearList can destroy them
 * all, and wired to OnClick. Update re-fetches friends whenever FriendManager asks for a refresh
 * and updates existing friend rows in place. OnClick stores the selection in the static m_mode and
 * a manager field, then pushes an options panel that reads them back.
 */
using UnityEngine;
using System.Collections.Generic;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;
using BellesWar;
using Pelsatia;

public class FriendListPanelLogic : PanelLogicBase
{
	/// <summary>
	/// Static so FriendOptionsLogic can read which kind of row was clicked after this panel pushes
	/// it; it is set only in OnClick.
	/// </summary>
	public static FriendListRowItem.Mode m_mode;
	
    const int MAX_ITEMS_BEFORE_SCROLL = 5;
    /// <summary>
    /// Resources paths for the row and header prefabs; both must carry a FriendListRowItem
    /// component, since AddFriendRowItem and AddHeader fetch it.
    /// </summary>
    const string ITEM_NAME_PATH = "FriendRowItem";
    const string HEADER_NAME_PATH = "FriendRowHeader";
	
	/// <summary>
	/// Filled by PanelManager.Attach at the end of LoadFriendsResponseHandler, and released by
	/// Detach on shutdown or in Uninitialize.
	/// </summary>
	public GameObject m_addButton;
	
	const string CONNECTION_ERROR_TITLE = "Network Error";
    const string CONNECTION_ERROR_MESSAGE = "Check your connection\nand try again.";	


    public static string prefabPath {get {return "Friend/FriendListPanel";}}

    public GameObject m_scrollView;
    public GameObject m_grid;

    [SerializeField] private GameObject m_paperBg;

    GameObject m_backButtonPanel;
    [SerializeField] private UIDraggablePanel m_dragPanel;

    private GamepadUiController m_gamepadUiController;
    private SpringPanel m_springPanel;

    /// <summary>
    /// Every row and header added to the grid, in display order; ClearList destroys exactly these,
    /// and UpdateFriendResponseHandler searches them for matching friend rows.
    /// </summary>
    private List<FriendListRowItem> friendRowItems = new List<FriendListRowItem>();
    private PosseManager.PosseData m_posseData;

    /// <summary>
    /// Set by Deactivate and cleared by Initialize and Activate; the async friend callbacks check
    /// it so they add or update no rows while the panel is being torn down.
    /// </summary>
    private bool m_disabling = false;

    public override void Initialize()
    {
    	m_disabling = false;
    }

    public override void Activate(PanelActivation reason)
    {
        // Only the initial show and a reactivation rebuild the list; other activation reasons
        // leave the current rows as they are.
        if (reason == PanelActivation.INITIAL || reason == PanelActivation.REACTIVATE)
		{
            m_disabling = false;
            Debug.LogWarning("Friends list Activate");
            Setup();
		}
    }

    private void Setup()
    {
        // Everything happens inside the posse callback, so the list is built only after posse data
        // arrives; posseData may be null, which suppresses the posse section and allows the
        // empty-list header.
        PosseManager.instance.GetUserPosseData(
            delegate (PosseManager.PosseData posseData, PosseRequestResult result)
            {
                m_posseData = posseData;

                // Clearing first keeps a reactivation from duplicating rows already in the grid.
                ClearList();

                m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

                // internet not available
                if (!AccountManager.isAccountAvailable)
                {
                    PanelManager.instance.ShowNormalPopup(CONNECTION_ERROR_TITLE, CONNECTION_ERROR_MESSAGE, PopupButtonType.OK, delegate (PopupActionButton button)
                    {
                        PanelManager.instance.Back();
                    });
                    Debug.LogError("Not connected to Hydra; will not get friends.");
                }
                else
                {
                    // LoadFriendsResponseHandler builds the rows when this request returns.
                    FriendManager.instance.InitializeFriends(LoadFriendsResponseHandler);
                }

                if (m_scrollView == null)
                {
                    Debug.LogError("scroll view not assigned");
                }
                if (m_grid == null)
                {
                    Debug.LogError("grid not assigned");
                }
            },TimeoutMode.DISABLED, false, false);
    }

    /// <summary>
    /// Each overload follows one pattern: instantiate the row prefab, set its mode, let Initialize
    /// parent it under m_grid and fill its labels, record it for ClearList, and route its clicks to
    /// OnClick. The mode decides which options panel OnClick pushes.
    /// </summary>
    private void AddFriendRowItem(Friend friend, FriendListRowItem.Mode mode)
    {
        GameObject go = Instantiate(Resources.Load(ITEM_NAME_PATH)) as GameObject;
        FriendListRowItem item = go.GetComponent<FriendListRowItem>();
		item.m_mode = mode;
        item.Initialize(friend, m_grid);

        friendRowItems.Add(item);
        UIEventListener.Get(go).onClick = OnClick;
    }

    private void AddFriendRowItem(FriendManager.OpponentInfo opponent, FriendListRowItem.Mode mode)
    {
    	GameObject go = Instantiate(Resources.Load(ITEM_NAME_PATH)) as GameObject;
        FriendListRowItem item = go.GetComponent<FriendListRowItem>();
        item.Initialize(opponent, m_grid);
        item.m_mode = mode;

        friendRowItems.Add(item);
        UIEventListener.Get(go).onClick = OnClick;
    }

    private void AddFriendRowItem(Identity requestIdentity, FriendListRowItem.Mode mode)
    {
    	GameObject go = Instantiate(Resources.Load(ITEM_NAME_PATH)) as GameObject;
        FriendListRowItem item = go.GetComponent<FriendListRowItem>();
        item.Initialize(requestIdentity, m_grid);
        item.m_mode = mode;

        friendRowItems.Add(item);
        UIEventListener.Get(go).onClick = OnClick;
    }

    private void AddFriendRowItem(PosseManager.MemberData member, FriendListRowItem.Mode mode)
    {
    	GameObject go = Instantiate(Resources.Load(ITEM_NAME_PATH)) as GameObject;
        FriendListRowItem item = go.GetComponent<FriendListRowItem>();
        item.Initialize(member, m_grid);
        item.m_mode = FriendListRowItem.Mode.CLAN_MEMBER;

        friendRowItems.Add(item);

        UIEventListener.Get(go).onClick = OnClick;
    }

    /// <summary>
    /// Polls every frame; FriendManager.shouldRefresh decides how often a request goes out, and its
    /// response only updates rows that already exist rather than rebuilding the list.
    /// </summary>
    private void Update()
    {
    	// refresh friends at intervals
        if (FriendManager.instance.shouldRefresh)
        {
	        FriendManager.instance.InitializeFriends(UpdateFriendResponseHandler);
        }
    }

    /// <summary>
    /// Headers use their own prefab but still carry a FriendListRowItem, so they live in
    /// friendRowItems and are destroyed by ClearList. Their m_friend stays null, which the refresh
    /// skips, and they get no click listener.
    /// </summary>
    private void AddHeader(string title)
    {
        GameObject go = Instantiate(Resources.Load(HEADER_NAME_PATH)) as GameObject;
        // Renamed to the same name an instantiated row prefab receives.
        go.name = "FriendRowItem(Clone)";
        FriendListRowItem item = go.GetComponent<FriendListRowItem>();

        item.gameObject.GetComponentInChildren<UILabel>().text = title;
        item.AttachToGrid(m_grid);

        friendRowItems.Add(item);
    }

    public override void Deactivate(PanelDeactivation reason)
    {
    	// Rows are always cleared; the back and add buttons are detached only on shutdown,
    	// otherwise they stay attached for when the panel returns.
    	m_disabling = true;
		ClearList();
        if (reason == PanelDeactivation.SHUTDOWN)
        {
            Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
			Detach(ref m_addButton, "TitleScene/AddButtonPanel", UIAnchor.Side.BottomRight);
        }
    }

    /// <summary>
    /// Each row is unparented before DestroyImmediate so it leaves the grid at once; the list is
    /// then emptied so the next build starts fresh.
    /// </summary>
    private void ClearList()
    {
        for (int i = 0; i < friendRowItems.Count; i++)
        {
            friendRowItems[i].gameObject.transform.parent = null;
            DestroyImmediate(friendRowItems[i].gameObject);
        }
        friendRowItems.Clear();
    }

    public override void Uninitialize()
    {
        Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		Detach(ref m_addButton, "TitleScene/AddButtonPanel", UIAnchor.Side.BottomRight);
    }

    /// <summary>
    /// Refresh path: for each friend it finds rows whose m_friend has the same UserName and calls
    /// UpdateItemInfo, so presence changes show without a rebuild. Friends with no row are not
    /// added, and rows of friends no longer listed stay. Opponent rows backed by a Friend are
    /// updated too.
    /// </summary>
    private void UpdateFriendResponseHandler(AgoraGames.Hydra.Request request)
    {
    	Debug.LogWarning("UpdateFriendResponseHandler()");
        if (request != null && !request.HasError())
        {
            FriendManager.instance.UpdateFriends();

            List<Friend> friends = FriendManager.instance.GetFriendsCopy(); 

            if (friends.Count == 0)
            {
                // no friends to update
                return;
            }

            if (friends.Count > 0 && !m_disabling)
            {
                for (int i = 0; i < friends.Count; i++)
                {
                    string uniqueName = friends[i].Identity.UserName;
                    
                    // With F friends and R rows this makes F×R comparisons, e.g. 20 friends and 30
                    // rows gives 600 name checks.
                    foreach (FriendListRowItem item in friendRowItems)
                    {
                        if (item.m_friend == null)
                        {
                            continue;
                        }

                        if (item.m_friend.Identity.UserName == uniqueName)
                        {
                            item.UpdateItemInfo(friends[i]);
                        }


                    }
                }
            }
        }
        else
        {
            Debug.LogWarning("Hydra friend request failed with error: " + (request != null ? request.ErrorMessage : "<null>"));
        }
    }

    /// <summary>
    /// Initial build: copies requests, friends and opponents from FriendManager and appends
    /// sections in a fixed order, Pending, Friends, Recent Opponents, then the posse, each headed
    /// only when it has entries. The add button is attached whether the request succeeded or
    /// failed.
    /// </summary>
    private void LoadFriendsResponseHandler(AgoraGames.Hydra.Request request)
    {
        if (request != null && !request.HasError())
        {
            FriendManager.instance.UpdateFriends();

            List<FriendManager.OpponentInfo> opponents = FriendManager.instance.GetOpponentsCopy();
            List<Friend> friends = FriendManager.instance.GetFriendsCopy(); 
            List<Identity> requests = FriendManager.instance.GetIdentitiesCopy();

            // The empty header appears only when there is no posse data and all three lists are
            // empty; posse data holding just the current user adds no section yet still suppresses
            // this header.
            if (m_posseData == null && friends.Count == 0 && requests.Count == 0 && opponents.Count == 0)
            {
             	AddHeader("No Friends Available");
            }

            // pending requests
            if (requests.Count > 0 && !m_disabling)
            {
                AddHeader("Pending");

                // add requests
                for (int i = 0; i < requests.Count; i++)
                {
                    AddFriendRowItem(requests[i], FriendListRowItem.Mode.PENDING_INVITE);
                }
            }

            if (friends.Count > 0 && !m_disabling)
            {
                AddHeader("Friends");

                // Sorts the copy by UserName with culture-sensitive string.Compare, so 'bob' comes
                // before 'Carl' even though an ordinal comparison would put 'C' first.
                friends.Sort(delegate(Friend current, Friend next) {
                    				return string.Compare(current.Identity.UserName, next.Identity.UserName);
                			});

                // add actual friends
                for (int i = 0; i < friends.Count; i++)
                {
                    AddFriendRowItem(friends[i], FriendListRowItem.Mode.FRIEND);
                }
            }

            if (opponents.Count > 0 && !m_disabling)
            {
                AddHeader("Recent Opponents");
                
                // add opponents
                for (int i = 0; i < opponents.Count; i++)
                {
                    // An opponent who is already a friend gets a Friend-backed FRIEND_OPPONENT row
                    // that shows presence and is refreshed later; otherwise the row shows only the
                    // opponent's name and avatar.
                    Friend friend = FriendManager.instance.GetFriend(opponents[i].m_uniqueName);
                    if (friend != null)
                    {
                        AddFriendRowItem(friend, FriendListRowItem.Mode.FRIEND_OPPONENT);
                    }
                    else
                    {
	                    AddFriendRowItem(opponents[i], FriendListRowItem.Mode.OPPONENT);
                    }
                }                
            }
            
            // More than one member is required because the current user is skipped below; a posse
            // of just the user would give an empty section. The header shows the posse name.
            if (m_posseData != null && m_posseData.members.Count > 1 && !m_disabling)
            {
                AddHeader(m_posseData.name);
                
                // add posse members
                for (int i = 0; i < m_posseData.members.Count; i++)
                {
                	// The current user is recognised by comparing the member name with the
                	// signed-in account's UserName.
                	if (m_posseData.members[i].name == Client.Instance.MyAccount.Identity.UserName)
                	{
                		continue;
                	}
                    AddFriendRowItem(m_posseData.members[i], FriendListRowItem.Mode.CLAN_MEMBER);
                }                
            }
            
            if (m_grid != null)
            {
        	    // Reposition lays out the rows just parented under the grid, whose transforms
        	    // AttachToGrid reset to zero.
        	    m_grid.GetComponent<UIGrid>().Reposition();
            }
        }
        else
        {
            Debug.LogWarning("Hydra friend request failed with error: " + (request != null ? request.ErrorMessage : "<null>"));
        }
        
		m_addButton = PanelManager.instance.Attach(gameObject, null, "TitleScene/AddButtonPanel", UIAnchor.Side.BottomRight);       
    }

    /// <summary>
    /// Routes by the row's mode: stores the static m_mode and the selection in FriendManager or
    /// PosseManager, then pushes the matching options panel, which reads both in its Initialize.
    /// FRIEND_OPPONENT rows are recorded as FRIEND. A row missing its data pushes nothing.
    /// </summary>
    public void OnClick(GameObject sender)
    {
        FriendListRowItem item = sender.GetComponent<FriendListRowItem>();

        if (item.m_mode == FriendListRowItem.Mode.FRIEND || item.m_mode == FriendListRowItem.Mode.FRIEND_OPPONENT)
        {
            if (item.m_friend != null)
            {
                m_mode = FriendListRowItem.Mode.FRIEND;
                FriendManager.instance.selectedFriend = item.m_friend;
                PanelManager.instance.Push(FriendOptionsLogic.prefabPath, UIAnchor.Side.Center, true);
            }
            else
            {
                Debug.LogWarning(gameObject.name + " has no Friend data");
            }
        }
        else if (item.m_mode == FriendListRowItem.Mode.OPPONENT)
        {
            if (item.m_opponent != null)
            {
                m_mode = FriendListRowItem.Mode.OPPONENT;
                FriendManager.instance.selectedOpponent = item.m_opponent;

                // selectedFriend is set only when the opponent is already a friend; otherwise this
                // branch leaves it unchanged.
                if (FriendManager.instance.HasFriend(item.m_opponent.m_uniqueName))
                {
	                FriendManager.instance.selectedFriend = FriendManager.instance.GetFriend(item.m_opponent.m_uniqueName);
                }

                PanelManager.instance.Push(FriendOptionsLogic.prefabPath, UIAnchor.Side.Center, true);
            }
        }
        else if (item.m_mode == FriendListRowItem.Mode.PENDING_INVITE)
        {
            if (item.m_requestIdentity != null)
            {
                m_mode = FriendListRowItem.Mode.PENDING_INVITE;
                FriendManager.instance.selectedRequest = item.m_requestIdentity;
                PanelManager.instance.Push(FriendOptionsLogic.prefabPath, UIAnchor.Side.Center, true);
            }
        }
        else if (item.m_mode == FriendListRowItem.Mode.CLAN_MEMBER)
        {
	        if (item.m_memberData != null)
	        {
		        m_mode = FriendListRowItem.Mode.CLAN_MEMBER;
		        PosseManager.instance.selectedPosseMember = item.m_memberData;
		        PanelManager.instance.Push(PosseMemberOptionsLogic.prefabPath, UIAnchor.Side.Center, true);
	        }
        }
    }

    /// <summary>
    /// Landscape rotates the background by 90 and uses the larger size; every other orientation
    /// uses no rotation and the smaller size.
    /// </summary>
    public override void SetLayout(AspectRatio aspect)
    {
        var orientation = aspect.GetOrientation();
        switch (orientation)
        {
            case AspectRatio.LANDSCAPE:
                m_paperBg.Rotate (90);
                m_paperBg.Scale (706, 912);
                break;
            default:
                m_paperBg.Rotate (0);
                m_paperBg.Scale (543, 700);
                break;
        }
    }
}
