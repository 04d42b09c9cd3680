/*
 * Shows one group member as a list row. The row is attached under the given grid object with its
 * local transform reset, and the member's name is displayed. An avatar is loaded only when the
 * name belongs to a known friend whose identity yields a non-empty avatar id.
 */
using UnityEngine;

using Pelsatia;

public class PosseMemberRowItem : MonoBehaviour {

	[SerializeField] private UILabel m_memberNameLabel;
	[SerializeField] private UITexture m_avatarTexture;

	public string memberName { get { return m_memberNameLabel.text; } }

	public void Initialize(string memberName, GameObject parent){
		AttachToGrid (parent);

		m_memberNameLabel.text = memberName;
		string avatarId = string.Empty;

		if (BellesWar.FriendManager.instance.HasFriend (memberName)) {
			AgoraGames.Hydra.Models.Friend f = BellesWar.FriendManager.instance.GetFriend (memberName);
			avatarId = AccountManager.instance.DecodeIdentityAvatarId (f.Identity, string.Empty);
		}

		// When there is no avatar id, the texture is left unchanged, so a reused row keeps
		// whatever image it already had.
		if(!string.IsNullOrEmpty(avatarId))
			m_avatarTexture.mainTexture = AvatarManager.instance.GetAvatarImageById (avatarId);
	}

	private void AttachToGrid(GameObject parent){
		// A null parent detaches the row to the scene root. The transform is still reset either
		// way.
		gameObject.transform.parent = (parent != null) ? parent.transform : null;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;
	}

}
