/*
 * One row of the friends list, filled by one of four Initialize overloads according to its source:
 * a Friend, a match-history opponent, a pending request Identity, or a posse member. Each overload
 * parents the row under the grid first and then sets only its own data field, so for a non-null
 * input exactly one of m_friend, m_opponent, m_requestIdentity or m_memberData is set, and the
 * list panel's click handler checks that one. Friend rows are refreshed later through
 * UpdateItemInfo.
 */
using UnityEngine;
using AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;
using BellesWar;
using Pelsatia;

// used to display items in a friend list
public class FriendListRowItem : MonoBehaviour
{
    const string PENDING_MESSAGE = "Pending";
    const string REQUEST_SENT_MESAGE = "Request sent";   
    const string NO_STATUS_MESSAGE = "Status unavailable";
 
	/// <summary>
	/// Set by the list panel; it selects which options panel a click opens and which selection
	/// field is stored.
	/// </summary>
	public Mode m_mode;

    public UITexture m_avatarIcon;
    public UILabel m_uniqueNameLabel;
    public UILabel m_statusLabel;

    public Friend m_friend;
    public FriendManager.OpponentInfo m_opponent;
    public Identity m_requestIdentity;
    public PosseManager.MemberData m_memberData;

    public enum Mode
    {
        FRIEND,
        CLAN_MEMBER,
        PENDING_INVITE,
        OPPONENT,
        FRIEND_OPPONENT
    }

	/// <summary>
	/// Shared by the Friend Initialize and the periodic refresh. A null friend changes nothing. The
	/// avatar is replaced only when the decoded id is non-empty, so otherwise the row keeps its
	/// previous texture. Visibility NONE shows as awaiting a response; otherwise presence picks
	/// Online or Offline, and any other presence logs and leaves the previous status text.
	/// </summary>
	public void UpdateItemInfo(Friend friend)
	{
		if (friend != null)
        {
            m_friend = friend;
            m_uniqueNameLabel.text = friend.Identity.UserName;

            string avatarID = AccountManager.instance.DecodeIdentityAvatarId(m_friend.Identity, string.Empty);

            if (!string.IsNullOrEmpty(avatarID))
            {
                m_avatarIcon.mainTexture = AvatarManager.instance.GetAvatarImageById(avatarID);
            }
            
            if (m_friend.Visibility != Visibility.NONE)
            {
                if (m_friend.Presence == Presence.ONLINE)
                {
                    m_statusLabel.text = "Online";
                }
                else if (m_friend.Presence == Presence.OFFLINE)
                {
                    m_statusLabel.text = "Offline";
                }
                else
                {
                    Debug.LogError("Presence of friend is Unknown, which should not happen");
                    return;
                }

            }
            else
            {
                m_statusLabel.text = "Pending Response";
            }
        }
	}

	// for friends
    public void Initialize(Friend friend, GameObject parent)
    {
	     AttachToGrid(parent);
		 UpdateItemInfo(friend);
    }

	// for opponents from match history data
	public void Initialize(FriendManager.OpponentInfo opponent, GameObject parent)
	{
        AttachToGrid(parent);

        if (opponent != null)
        {
            m_opponent = opponent;
            m_uniqueNameLabel.text = m_opponent.m_uniqueName;
            
            string avatarID = m_opponent.m_avatarId;
            
            if (!string.IsNullOrEmpty(avatarID))
            {
                m_avatarIcon.mainTexture = AvatarManager.instance.GetAvatarImageById(avatarID);
            }
            
            // Opponent rows have no presence data, so the status line is blanked.
            m_statusLabel.text = string.Empty;
        }
	}

	// for pending friend requests
	public void Initialize(Identity identity, GameObject parent)
	{
		AttachToGrid(parent);	
        
        if (identity != null)
        {
            m_requestIdentity = identity;
            m_uniqueNameLabel.text = m_requestIdentity.UserName;

            string avatarID = AccountManager.instance.DecodeIdentityAvatarId(m_requestIdentity, string.Empty);

            if (!string.IsNullOrEmpty(avatarID))
            {
                m_avatarIcon.mainTexture = AvatarManager.instance.GetAvatarImageById(avatarID);
            }
            
            // Request rows show a fixed status instead of presence.
            m_statusLabel.text = PENDING_MESSAGE;
        }
	}

	// for posse members
	public void Initialize(PosseManager.MemberData member, GameObject parent)
	{
		AttachToGrid(parent);		
        if (member != null)
        {
            m_memberData = member;

            m_uniqueNameLabel.text = member.name;
			// Posse rows always use a fixed texture from PanelManager and show the posse name in
			// the status line.
			m_avatarIcon.mainTexture = PanelManager.instance.GetTexture("BW_Posse_Button_SD");
            m_statusLabel.text = member.posseName;
        }
	}
	
	/// <summary>
	/// Resets local position, rotation and scale after parenting so the grid's Reposition alone
	/// decides placement; a null parent moves the row to the scene root.
	/// </summary>
	public void AttachToGrid(GameObject parent)
	{
        gameObject.transform.parent = parent != null ? parent.transform : null;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
	}
}
