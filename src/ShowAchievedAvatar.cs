/*
 * Fills in a card for an earned achievement. Init looks up the achievement by the item's ID, then
 * the avatar linked to it. If an avatar is found, Init shows the portrait, earned description,
 * progress and icon; if not, it logs an error and leaves the widgets unchanged.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class ShowAchievedAvatar : MonoBehaviour
{
	//------------------------------------------------------------------

	[SerializeField]
	private UITexture				m_portrait					= null;
	[SerializeField]
	private UITexture				m_icon						= null;
	[SerializeField]
	private UILabel					m_description				= null;
	[SerializeField]
	private UILabel					m_progressText				= null;

	//--------------------------------------------------------------------

	public void Init(AchievementItem achievementItem)
	{
		Achievement achievement = AppManagerBase<AchievementManager>.instance.GetAchievementByID(achievementItem.id);
		AvatarItem avatar = AppManagerBase<AvatarManager>.instance.GetAvatarByAchievement(achievement.m_ID);
		if (avatar != null)
		{
			m_portrait.mainTexture = avatar.image;
			m_description.text = achievement.m_earnedDescription;
			// Both sides use the threshold, so an achievement with threshold 10 reads 10/10.
			m_progressText.text = achievement.m_threshold.ToString() + "/" + achievement.m_threshold.ToString();
			m_icon.mainTexture = achievement.m_icon;
		}
		else
		{
			Debug.LogError("ShowAchievedAvatar|Start|Invalid avatar: "+achievement.m_ID);
		}
	}
}
