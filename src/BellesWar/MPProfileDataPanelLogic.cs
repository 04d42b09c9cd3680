/*
 * Drives the multiplayer profile panel, which slides between the player's own profile and a
 * summary of the last match, and can swap both for an expanded character card. Initialize finds
 * child objects by name, fills labels and textures from the account, profile, avatar, achievement
 * and friend managers, and wires the arrow, avatar and card-opener clicks. The static
 * m_activePanel holds which side is showing; UpdatePanelState tweens the two containers to match
 * it, and the arrow handlers change it before calling it. Opening the card fills a Top13PlayerCard
 * and hides the lobby's multiplayer buttons; closing restores the clip panel and, when asked,
 * refreshes those buttons through the parent MPLobbyPanelLogic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelsatia;
using Holoville.HOTween;

namespace BellesWar
{
    public class MPProfileDataPanelLogic : PanelLogicBase
    {
        /// <summary>
        /// Which of the two sliding containers is in view: PROFILE centres the player's own
        /// profile, LAST_MATCH centres the last-match summary.
        /// </summary>
        public enum ActivePanel
        {
            PROFILE,
            LAST_MATCH
        }

        /// <summary>
        /// Static, so the chosen side is shared by every instance and carries over when the panel
        /// is initialized again; Initialize and REACTIVATE both lay the panel out from it.
        /// </summary>
        public static ActivePanel m_activePanel;

        public GameObject m_characterCardOpener;
        public GameObject m_clipPanel;
        public GameObject m_top13CardHolder;

        private GameObject m_mpProfileContainer;
        private GameObject m_avatarButton;
        private GameObject m_avatarImage;
        private MPLobbyPanelLogic m_mpLobbyPanelLogic;

        [SerializeField]
        GameObject m_lastMatchContainer;

        [SerializeField]
        UILabel m_playerScore;

        [SerializeField]
        UILabel m_playerName;

        [SerializeField]
        UITexture m_playerAvatar;

        [SerializeField]
        UILabel m_opponentScore;

        [SerializeField]
        UILabel m_opponentName;

        [SerializeField]
        UITexture m_opponentAvatar;

        [SerializeField]
        GameObject m_leftArrow;

        [SerializeField]
        GameObject m_rightArrow;

        /// <summary>
        /// Read once in Initialize; null means no last match, which keeps the right arrow hidden
        /// and blocks the LAST_MATCH layout.
        /// </summary>
        FriendManager.OpponentInfo m_opponentInfo;

        /// <summary>
        /// Runs after Initialize has set m_avatarImage; the avatar is reloaded on every activation
        /// so a choice made in the avatar select panel pushed by AvatarClicked shows on return.
        /// </summary>
        public override void Activate(PanelActivation reason)
        {
            //Check player profile avatar
            UITexture avatarImage = m_avatarImage.GetComponent<UITexture>();

            avatarImage.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(AccountManager.instance.avatarId);
            avatarImage.MarkAsChanged();

            // Only a reactivation replays the slide layout, because Initialize already calls
            // UpdatePanelState itself.
            if (reason == PanelActivation.REACTIVATE)
            {
                UpdatePanelState();
            }
        }

        public override void Deactivate(PanelDeactivation reason)
        {
            // Leaving the panel always folds the character card back and refreshes the lobby's
            // multiplayer buttons, which needs m_mpLobbyPanelLogic from Initialize.
            Top13GridCloseClicked(true);
        }

        public void RegisterOnHighlightCallbacks(System.Action<GameObject> action)
        {
        }

        public override void Uninitialize()
        {
        }

        public override void Initialize()
        {
            LoadAssetBundleTextures();

            //for the last match data
            m_lastMatchContainer = m_lastMatchContainer != null ? m_lastMatchContainer : transform.Find("LastMatchData").gameObject;
            m_playerScore = m_playerScore != null ? m_playerScore : m_lastMatchContainer.transform.Find("PlayerScore").gameObject.GetComponent<UILabel>();
            m_playerName = m_playerName != null ? m_playerName : m_lastMatchContainer.transform.Find("PlayerUsername").gameObject.GetComponent<UILabel>();
            m_playerAvatar = m_playerAvatar != null ? m_playerAvatar : m_lastMatchContainer.transform.Find("PlayerAvatar").gameObject.GetComponent<UITexture>();

            m_opponentScore = m_opponentScore != null ? m_opponentScore : m_lastMatchContainer.transform.Find("OpponentScore").gameObject.GetComponent<UILabel>();
            m_opponentName = m_opponentName != null ? m_opponentName : m_lastMatchContainer.transform.Find("OpponentUsername").gameObject.GetComponent<UILabel>();
            m_opponentAvatar = m_opponentAvatar != null ? m_opponentAvatar : m_lastMatchContainer.transform.Find("OpponentAvatar").gameObject.GetComponent<UITexture>();

            UIEventListener.Get(m_leftArrow).onClick += LeftArrowClicked;
            UIEventListener.Get(m_rightArrow).onClick += RightArrowClicked;

            // With no last opponent the last-match labels and textures keep whatever they held in
            // the scene.
            m_opponentInfo = FriendManager.instance.GetLastMatchOpponent();
            if (m_opponentInfo != null)
            {
                m_opponentScore.text = m_opponentInfo.m_oponentScore;
                m_opponentName.text = m_opponentInfo.m_uniqueName;
                m_opponentAvatar.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(m_opponentInfo.m_avatarId);

                m_playerScore.text = m_opponentInfo.m_playerScore;
                // Falls back to "Player" when no unique name is set; the profile label further
                // down reads the name without this check.
                m_playerName.text = AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player";
                m_playerAvatar.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(AccountManager.instance.avatarId);
            }


            //for user profile
            GameObject clipPanel = transform.Find("ClipPanel").gameObject;

            m_mpProfileContainer = clipPanel.transform.Find("MultiplayerProfileData").gameObject;
            m_avatarButton = m_mpProfileContainer.transform.Find("MPPlayerAvatarButton").gameObject;
            m_avatarImage = m_avatarButton.transform.Find("MPPlayerAvatarImage").gameObject;

            // Plain assignment, so this replaces any click handler already on the avatar button,
            // unlike the arrows, which add with +=.
            UIEventListener.Get(m_avatarButton).onClick = AvatarClicked;

            //Check player profile avatar
            UITexture profileImage = m_avatarImage.GetComponent<UITexture>();

            profileImage.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(AccountManager.instance.avatarId);
            profileImage.MarkAsChanged();

            //Check player profile name 
            UILabel playerName = m_mpProfileContainer.transform.Find("MPPlayerNameLabel").gameObject.GetComponent<UILabel>();

            //Check level text
            UILabel ranking03 = m_characterCardOpener.transform.Find("LeaderboardRankOnes").gameObject.GetComponent<UILabel>();
            UILabel ranking02 = m_characterCardOpener.transform.Find("LeaderboardRankTens").gameObject.GetComponent<UILabel>();
            UILabel ranking01 = m_characterCardOpener.transform.Find("LeaderboardRankHundreds").gameObject.GetComponent<UILabel>();
            UILabel ranking = m_characterCardOpener.transform.Find("LeaderboardRankThousands").gameObject.GetComponent<UILabel>();

            // The rating is shown one character per label: index 0 goes to thousands and index 3
            // to ones, so the converted string must have at least four characters. A string of
            // 1234 would show 1, 2, 3 and 4 from thousands down to ones.
            ProfileManager profile = ProfileManager.instance as ProfileManager;
            int rating = ProfileManager.instance.GetInt(ProfileEnum.MARSHAL_RATING);
            string convertedMarshalRank = profile.ConvertRatingToDecimalString(rating, false);

            ranking03.text = convertedMarshalRank[3].ToString();
            ranking02.text = convertedMarshalRank[2].ToString();
            ranking01.text = convertedMarshalRank[1].ToString();
            ranking.text = convertedMarshalRank[0].ToString();

            ranking03.MarkAsChanged();
            ranking02.MarkAsChanged();
            ranking01.MarkAsChanged();
            ranking.MarkAsChanged();

            //Get the name from Hydra Account
            playerName.text = AccountManager.instance.GetHydraUniqueName(false);
            playerName.MarkAsChanged();

            //Check Achievement
            UITexture achievementImage = m_mpProfileContainer.transform.Find("AchievementTexture").GetComponent<UITexture>();
            AchievementItem achievementItem = AppManagerBase<AchievementManager>.instance.registeredUser.GetLatestUnlockedAchievement();

            // With nothing unlocked the texture is hidden rather than left showing its scene
            // image.
            if (achievementItem == null)
            {
                achievementImage.enabled = false;
            }
            else
            {
                //Achievement
                achievementImage.mainTexture = achievementItem.icon;
            }
           
            // The lobby logic is taken from the direct parent; Top13GridCloseClicked(false) below
            // does not touch it, but every later close with true does.
            m_mpLobbyPanelLogic = transform.parent.GetComponent<MPLobbyPanelLogic>();
            
            UIEventListener.Get(m_characterCardOpener).onClick = Top13GridOpenClicked;
            // Resets the card view to closed without refreshing lobby buttons, and shows or hides
            // the opener and arrows from the current m_activePanel.
            Top13GridCloseClicked(false);

            UpdatePanelState();
        }

        void Update()
        {

        }


        /// <summary>
        /// Slides both containers with 0.25 second HOTween tweens that change only x, keeping y and
        /// z from a container's current local position. PROFILE puts the profile at x 0 and the
        /// last-match view at 558, off to the right; LAST_MATCH puts the last-match view at 0 and
        /// the profile at -558. LAST_MATCH with no opponent info changes nothing, arrows included.
        /// </summary>
        public void UpdatePanelState()
        {
            if (m_activePanel == ActivePanel.PROFILE)
            {
                m_leftArrow.SetActive(false);
                // The right arrow leads to the last match, so it only appears when there is one.
                m_rightArrow.SetActive(m_opponentInfo == null ? false : true);

                Vector3 newPos = m_mpProfileContainer.transform.localPosition;
                newPos.x = 558.0f;
                HOTween.To(m_lastMatchContainer.transform, 0.25f, "localPosition", newPos);

                newPos = m_lastMatchContainer.transform.localPosition;
                newPos.x = 0.0f;
                HOTween.To(m_mpProfileContainer.transform, 0.25f, "localPosition", newPos);
            }

            if (m_activePanel == ActivePanel.LAST_MATCH && m_opponentInfo != null)
            {
                m_leftArrow.SetActive(true);
                m_rightArrow.SetActive(false);

                Vector3 newPos = m_mpProfileContainer.transform.localPosition;
                newPos.x = 0.0f;
                HOTween.To(m_lastMatchContainer.transform, 0.25f, "localPosition", newPos);

                newPos = m_lastMatchContainer.transform.localPosition;
                newPos.x = -558.0f;
                HOTween.To(m_mpProfileContainer.transform, 0.25f, "localPosition", newPos);
            }
        }

        void LeftArrowClicked(GameObject sender)
        {
            m_activePanel = ActivePanel.PROFILE;
            UpdatePanelState();
        }

        /// <summary>
        /// Only switches from PROFILE; the guard keeps a second click from replaying the tween once
        /// LAST_MATCH is showing.
        /// </summary>
        void RightArrowClicked(GameObject sender)
        {
            if (m_activePanel == ActivePanel.PROFILE)
            {
                m_activePanel = ActivePanel.LAST_MATCH;
                UpdatePanelState();
            }
        }

        void AvatarClicked(GameObject sender)
        {
            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterAvatarSelectPanel", UIAnchor.Side.Center, true);
        }

        void Top13GridCloseClicked(GameObject sender)
        {
            Top13GridCloseClicked(true);
        }

        /// <summary>
        /// Restores the panel view after the character card: the opener shows only on the profile
        /// side, the right arrow only on the profile side with opponent info, and the left arrow
        /// only on the last-match side. Passing false skips the lobby refresh, as Initialize does
        /// before the card has been opened.
        /// </summary>
        public void Top13GridCloseClicked(bool refreshMPButtons)
        {
            bool isMyProfile = m_activePanel == ActivePanel.PROFILE;

            NGUITools.SetActive(m_characterCardOpener, isMyProfile);

            NGUITools.SetActive(m_rightArrow, m_opponentInfo != null && isMyProfile);
            NGUITools.SetActive(m_leftArrow, !isMyProfile);

            NGUITools.SetActive(m_clipPanel, true);
            NGUITools.SetActive(m_top13CardHolder, false);
            if (refreshMPButtons)
            {
                m_mpLobbyPanelLogic.RefreshMultiplayerButtons();
            }
        }

        void Top13GridOpenClicked(GameObject sender)
        {
            Top13GridOpenClicked();
        }

        /// <summary>
        /// Swaps the clip panel for the card only when PopulateCharacterCard succeeds, so a missing
        /// Top13PlayerCard leaves the view and the lobby buttons unchanged.
        /// </summary>
        void Top13GridOpenClicked()
        {
            if (PopulateCharacterCard())
            {
                NGUITools.SetActive(m_characterCardOpener, false);
                NGUITools.SetActive(m_clipPanel, false);
                NGUITools.SetActive(m_top13CardHolder, true);
                NGUITools.SetActive(m_rightArrow, false);
                m_mpLobbyPanelLogic.HideMultiplayerButtons();
            }
        }

        /// <summary>
        /// Fills the card from the account name, the profile's AVATAR_ID string, the leaderboard's
        /// marshal rank and rating, and the profile's gun, knife and win counts. Returns false only
        /// when the card holder has no Top13PlayerCard, after logging an error.
        /// </summary>
        bool PopulateCharacterCard()
        {
            Top13PlayerCard card = m_top13CardHolder.GetComponent<Top13PlayerCard>();
            if (!card)
            {
                Debug.LogError("Top13PlayerCard is null in PopulateCharacterCard().");
                return false;
            }

            card.SetName(AccountManager.instance.CheckHydraUniqueNameSet() ? AccountManager.instance.GetHydraUniqueName(false) : "Player");
            card.SetImage(AppManagerBase<AvatarManager>.instance.GetAvatarImageById(ProfileManager.instance.GetString(ProfileEnum.AVATAR_ID)));

            int marshalRank = 0;
            int marshalRating = 0;
            // Both values start at 0 before the out call; the rating is then formatted with the
            // same conversion used for the four rank labels.
            LeaderboardManager.Instance.GetMyMarshalData(out marshalRank, out marshalRating);

            card.SetMarshalRank(marshalRank);
            card.SetMarshalRating(((ProfileManager)ProfileManager.instance).ConvertRatingToDecimalString(marshalRating, false));

            card.SetGunsUsed(ProfileManager.instance.GetInt(ProfileEnum.USED_GUN));
            card.SetKnifesUsed(ProfileManager.instance.GetInt(ProfileEnum.USED_KNIFE));
            card.SetMatchesWon(ProfileManager.instance.GetInt(ProfileEnum.WINS));

            //Check Achievement
            AchievementUser achievementUser = AppManagerBase<AchievementManager>.instance.registeredUser;
            List<AchievementItem> achievementItems = new List<AchievementItem>();
            List<Texture2D> achievementTextures = new List<Texture2D>();

            // Collects only completed achievements, in item order; achievementItems is filled
            // alongside but only the textures are used.
            for(int index = 0; index < achievementUser.itemCount; index++)
            {
                 AchievementItem item = achievementUser.GetItemIndex(index);

                if(item.complete)
                {
                    achievementItems.Add( item);
                    achievementTextures.Add(item.icon);;
                }
            }

            // The slot comes from the texture's position in the list: the first three completed
            // icons fill slots 1 to 3, any more are ignored, and with fewer the remaining slots
            // are not set by this method.
            foreach(Texture2D tex in achievementTextures)
            {
                switch(achievementTextures.IndexOf(tex))
                {
                    case 0:
                        card.SetAchivement01(tex);
                        break;

                    case 1:
                        card.SetAchivement02(tex);
                        break;

                    case 2:
                        card.SetAchivement03(tex);
                        break;

                    default:
                        break;
                }
            }

            return true;
        }
    }
}
