/*
 * Results-screen buttons. Initialize finds the Next, End and Rematch children by name and wires
 * their clicks. End is shown only when no avatar unlocks are pending, and Rematch, with a random
 * voice clip, only in multiplayer. Next swaps in the achievement popup while avatar unlocks are
 * pending; otherwise it, End and Rematch each set the replay flag, start the scene fade and stop
 * the music. A static rematch-invitation event toggles the Rematch button and is unsubscribed in
 * Uninitialize.
 */
using System;
using UnityEngine;
using Pelsatia;
using BellesWar;

public class BottomButtonPanelLogic : PanelLogicBase
{
	public AudioClip[] m_rematchAudioClip;
	
	private GameObject m_endButton;
	private GameObject m_nextButton;
	private GameObject m_rematchButton;
	
	
	private ResultsSceneController m_sceneController;

    public override void Initialize()
    {
        LoadAssetBundleTextures();

        m_sceneController = GameObject.Find("SceneController").GetComponent<ResultsSceneController>();

        // The children must be named NextButton, EndButton and RematchButton; if one is missing,
        // Find returns null and the .gameObject access throws.
        m_nextButton = transform.Find("NextButton").gameObject;
        m_endButton = transform.Find("EndButton").gameObject;
        m_rematchButton = transform.Find("RematchButton").gameObject;

        UIEventListener.Get(m_nextButton.gameObject).onClick = NextClicked;
        UIEventListener.Get(m_endButton.gameObject).onClick = EndClicked;
        UIEventListener.Get(m_rematchButton.gameObject).onClick = RematchClicked;

        NGUITools.SetActive(m_nextButton, true);
        NGUITools.SetActive(m_endButton, AppManagerBase<AchievementManager>.instance.AvatarAchievementsUnlockedThisGame.Count == 0);

        bool online = coreInterface.opponent.isMultiplayer;
        NGUITools.SetActive(m_rematchButton, online);
        if(online)
        {
			// Random.Range with int arguments excludes the upper bound, so every index is valid,
			// but the clip array must not be empty.
			AudioClip clip = m_rematchAudioClip[UnityEngine.Random.Range(0, m_rematchAudioClip.Length)];
			audioManager.PlaySound(clip, -1.0f, -1.0f, true, AudioClipPolyphonyType.DEFAULT);
        }

        RematchManager.invitationPopDownEvent += DisableRematchButton;
    }

  	/// <summary>
  	/// Called by the static invitation event: disable true grays out the Rematch button, false
  	/// enables it again.
  	/// </summary>
  	public void DisableRematchButton(bool disable)
    {
        if (m_rematchButton != null)
        {
            m_rematchButton.GetComponent<UIButton>().isEnabled = !disable;
        }
    }

    void RematchClicked(GameObject sender)
    {
        int badgeCount = ProfileManager.instance.GetBadgeCount();
        // Rematch needs at least one badge; without one, the out-of-badges panel is pushed and
        // nothing else changes.
        if (badgeCount > 0)
        {
            RematchManager.invitationState = InvitationState.INVITE;
            coreInterface.isReplay = false;
            m_sceneController.StartFade();
            m_sceneController.StopMusic();

            AppManagerBase<AchievementManager>.instance.ClearLatestAvatarUnlocks();
        }
        else
        {
            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true);
        }
    }

    void NextClicked(GameObject sender)
    {
        RematchManager.ClearInvitationData();

        // Next sets isReplay true, while End and Rematch set it false; the scene controller's fade
        // follows in each case.
        if (AppManagerBase<AchievementManager>.instance.AvatarAchievementsUnlockedThisGame.Count > 0)
        {
            DisplayAvatarAchievementPanel();
        }
        else
        {
            coreInterface.isReplay = true;
            m_sceneController.StartFade();
            m_sceneController.StopMusic();
            AppManagerBase<AchievementManager>.instance.ClearLatestAvatarUnlocks();
        }
    }

    void EndClicked(GameObject sender)
    {
        RematchManager.ClearInvitationData();

        coreInterface.isReplay = false;
        m_sceneController.StartFade();
        m_sceneController.StopMusic();
        AppManagerBase<AchievementManager>.instance.ClearLatestAvatarUnlocks();
    }


    void DisplayAvatarAchievementPanel()
    {
        AppMonoManagerBase<PanelManager>.instance.PushReplace("ResultsScene/CenterAchievementPopupPanel", UIAnchor.Side.Center, true);
    }

    void DisplayWeaponUnlockPanel()
    {
        AppMonoManagerBase<PanelManager>.instance.PushReplace("ResultsScene/WeaponUnlockPopup", UIAnchor.Side.Center, true);
    }
    
	
	/// <summary>
	/// End visibility is checked again on each activation, since the number of pending avatar
	/// unlocks can change while another panel is shown.
	/// </summary>
	public override void Activate(PanelActivation reason)
	{
		if(m_nextButton != null)
		{
			NGUITools.SetActive(m_nextButton, true);
		}
		
		if(m_endButton != null)
		{
			NGUITools.SetActive(m_endButton, AppManagerBase<BellesWar.AchievementManager>.instance.AvatarAchievementsUnlockedThisGame.Count == 0);
		}		
	}
    
    /// <summary>
    /// The event is static, so a subscription left behind would keep this destroyed panel's handler
    /// reachable.
    /// </summary>
    public override void Uninitialize()
    {
        RematchManager.invitationPopDownEvent -= DisableRematchButton;
    }
}
