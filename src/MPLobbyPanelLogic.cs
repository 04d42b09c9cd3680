/*
 * Runs a multiplayer lobby panel. Initialize attaches the side panels, wires the button clicks and
 * fills up to 13 map avatar buttons and matching player cards from a leaderboard cache. It then
 * starts a coroutine that fetches a worldwide games-played count into PlayerPrefs. A map button or
 * nav arrow springs the draggable card panel to a card; when scrolling ends, the card nearest
 * world x = 0 selects and pulses the map button with the same index. The card view and the profile
 * panel with its buttons swap visibility, and Update polls RematchManager each frame to relabel
 * Play Now.
 */
using UnityEngine;
using System.Collections;
using BellesWar;
using Pelsatia;
using System.Collections.Generic;
using Holoville.HOTween;

public class MPLobbyPanelLogic : PanelLogicBase
{
	public const string GAMES_PLAYED_URL = "https://stats.example/gqtes/gp_941_get.php?var1=YOUR_API_KEY";
	private const string WW_GAMES_PLAYED_KEY = "Worldwide Games Played";
    /// <summary>
    /// Duration in seconds of every scale tween, both the endless pulse and the restore.
    /// </summary>
    private const float PULSATE_RATE = 0.5f;
    /// <summary>
    /// Added to a card's local x before negating it as the panel target in MapButtonClicked.
    /// </summary>
    private const float SCROLL_ITEM_OFFSET = 20.0f;
	private const string INVITE_PENDING_TITLE = "Match Invite Pending";
	/// <summary>
	/// {0} is filled with RematchManager.inviteSenderUsername in PlayNowClicked.
	/// </summary>
	private const string INVITE_PENDING_MESSAGE = "Would you like to accept a match invitation from {0}?";
	private const string CONNECTION_ERROR_TITLE = "Network Error";
	private const string CONNECTION_ERROR_MESSAGE = "Check your connection and try again.";

	//This enum defines where the user came from when attempting to enter multiplayer
	public enum MultiplayerModeFrom
	{
		INIT = 0,
		CONNECT = 1,
		TIMEOUT = 2,
		AVATAR_SELECT = 3,
		OUTOF_BADGES = 4
	}
	
    /// <summary>
    /// Handle to the games-played coroutine; Uninitialize requests its cancel, which the coroutine
    /// checks after the download returns.
    /// </summary>
    CoroutineInterface m_gamesPlayedRequest;
	/// <summary>
	/// Count of cards filled by PopulateTop13Marshal; NavRightClicked uses it as the upper bound
	/// for moving right.
	/// </summary>
	int m_top13Count;

	UILabel m_playerWorldWideCount;
	GameObject m_characterCardCloser;
    UIDraggablePanel m_dragPanel;
	GameObject m_Top13ButtonHolder;
    /// <summary>
    /// Index i here, card i in m_top13PlayerCards and leaderboard item i all describe the same
    /// player.
    /// </summary>
    Top13MarshalMapButton[] m_top13Buttons;
    UIGrid m_top13CardGrid;
    GameObject m_top13LeftNavArrow;
    GameObject m_top13RightNavArrow;

	[SerializeField] GameObject m_inviteFriendButton;
	[SerializeField] GameObject m_playNowButton;
	[SerializeField] GameObject m_playNowLabel;
    [SerializeField] GameObject m_posseButton;
	
	GameObject m_weaponLoadoutButton;

    GameObject m_playerDataPanelObj;
	MPProfileDataPanelLogic m_playerDataPanelLogic;
	GameObject m_backButtonPanel;
	GameObject m_badgePanel;
	[SerializeField] GameObject m_envelopeIcon;

	TitleSceneController m_sceneController;
    /// <summary>
    /// pulsateParms grows to the target scale and yoyos forever; restoreParms tweens back to the
    /// original scale.
    /// </summary>
    TweenParms pulsateParms; 
    TweenParms restoreParms;

    Top13PlayerCard[] m_top13PlayerCards;

    /// <summary>
    /// Read from the first map button in Initialize; the target is 1.5 times it, e.g. (1,1,1)
    /// becomes (1.5,1.5,1.5).
    /// </summary>
    Vector3 mapAvatarOgScale;
    Vector3 mapAvatarTargetScale;
	/// <summary>
	/// Last invitation state Update acted on, so the label and icon are rewritten only when
	/// RematchManager's state changes.
	/// </summary>
	InvitationState m_invitationState = InvitationState.NONE;
	
	/// <summary>
	/// Shared popup callback for CheckConnecivity: closing the popup also leaves this panel.
	/// </summary>
	static DialogueAction look_msg_rating_unavialable = delegate(PopupActionButton button){AppMonoManagerBase<PanelManager>.instance.Back();};
	/// <summary>
	/// Re-runs the account check whenever the app resumes from pause.
	/// </summary>
	void OnApplicationPause(bool isPaused){
		if(!isPaused) CheckConnecivity();
	}
    public override void Initialize()
    {
		// Runs before any lookup, so the account popup still shows if setup below returns early.
		CheckConnecivity();

		LoadAssetBundleTextures();

		m_invitationState = InvitationState.NONE;
		m_sceneController = GameObject.Find ("SceneController").GetComponent<TitleSceneController>();
		
		m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		m_playerDataPanelObj = Attach("TitleScene/MPProfileDataPanel", UIAnchor.Side.Center);
		m_badgePanel = Attach("TitleScene/BottomRightMPBadgePanel", UIAnchor.Side.BottomRight);


		m_playerDataPanelLogic = m_playerDataPanelObj.GetComponent<MPProfileDataPanelLogic>();


        BackButtonPanelLogic backButtonPanel = m_backButtonPanel.GetComponent<BackButtonPanelLogic>();
        if (backButtonPanel)
        {
            // With the card holder hidden, Back leaves the lobby; with it shown, Back only closes
            // the card view.
            backButtonPanel.confirmationEvent += () =>
            {
                if (m_playerDataPanelLogic)
                {
                    if (!m_playerDataPanelLogic.m_top13CardHolder.activeSelf)
                    {
                        AppMonoManagerBase<PanelManager>.instance.Back();
                    }
                    else
                    {
                        Top13GridCloseClicked(m_characterCardCloser);
                    }
                }
                else
                {
                    Debug.LogError("MPProfileDataPanelLogic is null.");
                }
            };
        }
        else
        {
            Debug.LogError("BackButtonPanelLogic is null.");
        }

        Transform up = this.transform;
		m_characterCardCloser = up.Find( "CharacterCardCloser" ).gameObject;
		m_playerWorldWideCount = up.Find( "PlayersWorldWideNumberLabel" ).gameObject.GetComponent<UILabel>();
		
		Transform t = up.Find("Top13ButtonHolder");
		// Holders are named with two-digit suffixes (_01 to _13); MapButtonClicked later parses
		// that number back out of the sender's name.
		for (var i = 1; i <= 13; i++)
		{
			t.Find("TopMarshallAvatarHolder_"+i.ToString("D2")).GetComponent<UIButtonMessage>().target = this.gameObject;
		}
		
		m_top13LeftNavArrow = up.Find( "Top13LeftNavArrow" ).gameObject;
		m_top13RightNavArrow = up.Find( "Top13RightNavArrow" ).gameObject;
		
		UIEventListener.Get(m_inviteFriendButton).onClick     = FriendListClicked;
		UIEventListener.Get(m_playNowButton).onClick          = PlayNowClicked;
		UIEventListener.Get(m_top13LeftNavArrow).onClick      = NavLeftClicked;
		UIEventListener.Get(m_top13RightNavArrow).onClick     = NavRightClicked;
        UIEventListener.Get(m_posseButton).onClick            = PosseClicked;
		
		// The panel is switched on so GetComponentsInChildren finds the cards, which by default
		// skips inactive objects, then switched off again.
		GameObject top13MarshallCardPanel = up.Find( "Top13MarshallCardPanel").gameObject;
        top13MarshallCardPanel.SetActive(true);
		m_top13CardGrid = top13MarshallCardPanel.transform.Find("Top13Grid").GetComponent<UIGrid>();
		
		m_top13CardGrid.GetComponent<UICenterOnChild>().onFinished = OnFinishScrolling;
		m_dragPanel = m_top13CardGrid.transform.parent.GetComponent<UIDraggablePanel>();
		m_top13PlayerCards = m_top13CardGrid.GetComponentsInChildren<Top13PlayerCard>();
		NGUITools.SetActive(top13MarshallCardPanel, false);
		
		
		m_Top13ButtonHolder              = up.Find( "Top13ButtonHolder" ).gameObject;
        m_top13Buttons                   = m_Top13ButtonHolder.GetComponentsInChildren<Top13MarshalMapButton>();
		
		UIEventListener.Get(m_characterCardCloser).onClick = Top13GridCloseClicked;

        // Without map buttons, Initialize stops here: no tweens, leaderboard fill or games-played
        // request are set up.
        if (m_top13Buttons.Length > 0)
        {
            mapAvatarOgScale = m_top13Buttons[0].transform.localScale;
            mapAvatarTargetScale = mapAvatarOgScale * 1.5f;
        }
        else
        {
            Debug.LogError("There are no player cards in the multiplayer panel, please check this");
            return;
        }
		
        pulsateParms = new TweenParms();
        pulsateParms.Prop("localScale", mapAvatarTargetScale);
        // A loop count of -1 repeats endlessly, and Yoyo plays forward then back.
        pulsateParms.Loops(-1, LoopType.Yoyo);

        restoreParms = new TweenParms();
        restoreParms.Prop("localScale", mapAvatarOgScale);
		

		RefreshMultiplayerButtons();

		PopulateTop13Marshal();
		// Shows the stored count at once; the coroutine below replaces it when the request
		// succeeds.
		PopulateWorldGamesPlayed();

        m_gamesPlayedRequest = AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(null, null, 0, GetWorldGamesPlayedRequest);
    }

    /// <summary>
    /// On reactivation, redoes the account check, switches the scene controller off networking and
    /// shows the buttons; every activation closes the card view controls.
    /// </summary>
    public override void  Activate(PanelActivation reason)
    {
        if (reason == PanelActivation.REACTIVATE)
        {
			CheckConnecivity();
			m_sceneController.NoNetworking();
            RefreshMultiplayerButtons();
        }
        NGUITools.SetActive(m_top13LeftNavArrow, false);
        NGUITools.SetActive(m_top13RightNavArrow, false);
        NGUITools.SetActive(m_characterCardCloser, false);
    }
    /// <summary>
    /// Label mapping: RESPOND shows the envelope and "Auto-Match", INVITE hides it and shows "Send
    /// Rematch", and any other state hides it with "Auto-Match".
    /// </summary>
    void Update()
    {
		if(m_invitationState!=RematchManager.invitationState)
		{
			m_invitationState = RematchManager.invitationState;
			if(RematchManager.invitationState == InvitationState.RESPOND)
			{
				m_envelopeIcon.SetActive(true);
				m_playNowLabel.GetComponent<UILabel>().text = "Auto-Match";
			}
			else
			{
				m_envelopeIcon.SetActive(false);
				if(RematchManager.invitationState == InvitationState.INVITE)
				{
					m_playNowLabel.GetComponent<UILabel>().text = "Send Rematch";
				}
				else
				{
					m_playNowLabel.GetComponent<UILabel>().text = "Auto-Match";					
				}
			}
		}
		// Restarts the menu music whenever no music is playing.
		if(!audioManager.IsPlaying(AudioFeature.MUSIC))
		{
			audioManager.Play(AudioClipGroupName.MUSIC_MENU);
		}

        // While both buttons are shown, this re-applies the enabled look of the invite button
        // every frame.
        if (NGUITools.GetActive(m_inviteFriendButton) && NGUITools.GetActive(m_playNowButton))
        {
            RefreshMultiplayerButtons();
        }
    }

    /// <summary>
    /// An unparsable reply keeps the stored value: "1234" stores 1234, while "abc" keeps the prior
    /// count, or 0 if none was ever stored.
    /// </summary>
    void GetWorldGamesPlayedRequestCallback(string result)
    {
		int count = PlayerPrefs.GetInt(WW_GAMES_PLAYED_KEY);

		int parsed;
		if (int.TryParse(result, out parsed))
		{
			count = parsed;
		}

		PlayerPrefs.SetInt(WW_GAMES_PLAYED_KEY, count);

		PopulateWorldGamesPlayed();
    }

	IEnumerator GetWorldGamesPlayedRequest(CoroutineIterator routine)
	{
		WWW www = new WWW(GAMES_PLAYED_URL);
		yield return www;

		var result = string.Empty;
		// A routine that finished, timed out or was cancelled drops the reply, so the callback
		// only runs for a live request.
		if (!routine.completed && !routine.CheckTimeout() && !routine.CheckCancel())
		{
			if (www.error == null)
			{
				result = www.text;
				
				GetWorldGamesPlayedRequestCallback(result);
			}
			else
			{
				Debug.LogError("Request to get games played worldwide has failed with error: " + www.error);
			}
		}
		// Reached on every path after the download, including errors and cancellation.
		www.Dispose();
	}

	/// <summary>
	/// If no account is available, shows the configured auth-failure popup, whose OK goes back.
	/// </summary>
	void CheckConnecivity()
	{
		var str_config = AppManagerBase<ConfigManager>.instance.GetConfig<StringConfig>(StringConfig.AssetInfo());
		// check the account connection
		if(!AccountManager.isAccountAvailable)
		{
			AppMonoManagerBase<PanelManager>.
			instance.
			ShowNormalPopup(
				str_config.m_errMultiplayerAuthFailTitle,
				str_config.m_errMultiplayerAuthFailMsg,
				PopupButtonType.OK,
				look_msg_rating_unavialable);
		}
	}

    public void HideMultiplayerButtons()
    {
        NGUITools.SetActive(m_inviteFriendButton, false);
        NGUITools.SetActive(m_playNowButton, false);
        NGUITools.SetActive(m_posseButton, false);
    }

	/// <summary>
	/// Shows all three lobby buttons and puts the invite button back to its enabled colours and
	/// collider.
	/// </summary>
	public void RefreshMultiplayerButtons()
	{
		NGUITools.SetActive(m_inviteFriendButton, true);
        EnableInviteButton(true);
        NGUITools.SetActive(m_playNowButton, true);
        NGUITools.SetActive(m_posseButton, true);
	}

    /// <summary>
    /// White when enabled, gray otherwise; the collider switch is what stops a disabled button from
    /// taking clicks.
    /// </summary>
    void EnableInviteButton(bool enable)
    {
        var inviteButtonBindings = m_inviteFriendButton.GetComponent<UIButton>();

        var color = enable ? Color.white : Color.gray;
        inviteButtonBindings.hover = color;
        inviteButtonBindings.pressed = color;
        inviteButtonBindings.disabledColor = color;

        m_inviteFriendButton.transform.Find("Background").GetComponent<UITexture>().color = color;
        m_inviteFriendButton.transform.Find("LabelBackdropTexture").GetComponent<UITexture>().color = color;

        m_inviteFriendButton.collider.enabled = enable;
    }

    /// <summary>
    /// Among active cards, picks the one whose world x is nearest 0; e.g. cards at -0.4, 0.1 and
    /// 0.6 give index 1. Ties keep the earlier card, and an empty card array returns 9000.
    /// </summary>
    int GetCurrentPlayerCardIndex()
    {
        if (m_top13PlayerCards.Length > 0)
        {
            float middleXPos = 0;
            float dist = 100000.0f;
            int closestIndex = 0;
            for (int eachCard = 0; eachCard < m_top13PlayerCards.Length; eachCard++)
            {
                Top13PlayerCard card = m_top13PlayerCards[eachCard];
                if (card.gameObject.activeSelf)
                {
                    float newVal = Mathf.Abs(card.transform.position.x - middleXPos);
                    if (newVal < dist)
                    {
                        dist = newVal;
                        closestIndex = eachCard;
                    }
                }
            }

            return closestIndex;
        }
        return 9000;
    }

    /// <summary>
    /// Called both by UICenterOnChild and by the spring started in MapButtonClicked; it deselects
    /// all map buttons, then selects and pulses the one matching the centered card.
    /// </summary>
    void OnFinishScrolling()
    {
        RestoreAllMapAvatarButtons();

        int cardIndex = GetCurrentPlayerCardIndex();
        m_top13Buttons[cardIndex].GetComponent<Top13MarshalMapButton>().OnSelected();

        PulsateButton(m_top13Buttons[cardIndex].gameObject);
    }

    void RestoreAllMapAvatarButtons()
    {
        for (int eachButton = 0; eachButton < m_top13Buttons.Length; eachButton++)
        {
            RestoreButtonScale(m_top13Buttons[eachButton].gameObject);
            m_top13Buttons[eachButton].GetComponent<Top13MarshalMapButton>().OnDeselect();
        }
    }

    void PulsateButton(GameObject buttonObj)
    {
        // Kills any running tween on the transform first so the endless pulse and a restore never
        // run together.
        HOTween.Kill(buttonObj.transform);
        HOTween.To(buttonObj.transform, PULSATE_RATE, pulsateParms);
    }

    /// <summary>
    /// Leaderboard item i fills map button i and card i; slots past the cache's itemCount are
    /// hidden, and m_top13Count ends as the number of filled cards.
    /// </summary>
    void PopulateTop13Marshal()
    {
        m_top13Count = 0;
		
		LeaderboardCache cache = LeaderboardManager.Instance.GetLeaderboard(LeaderboardType.TOP_13_MARSHALS);

		for (var i = 0; i < m_top13Buttons.Length; i++)
		{
			var button  = m_top13Buttons[i];
			// The bounds check turns slots beyond the cache into null, which hides them.
			LeaderboardItem item = (i < cache.itemCount) ? cache.GetItemIndex(i) : null;

			if (item != null)
			{
				button.InitializeMapButton(AppManagerBase<AvatarManager>.instance.GetAvatarImageById(item.avatarId));
				UIEventListener.Get(button.gameObject).onClick = MapButtonClicked;
			}
			else
			{
				button.gameObject.SetActive(false);
			}
		}

        for (int i = 0; i < m_top13PlayerCards.Length; i++)
        {
            Top13PlayerCard card = m_top13PlayerCards[i];
			LeaderboardItem item = (i < cache.itemCount) ? cache.GetItemIndex(i) : null;

            if (item != null)
            {
                card.SetName(item.name);
                card.SetImage(AppManagerBase<AvatarManager>.instance.GetAvatarImageById(item.avatarId));
				card.SetMarshalRank(item.rank);
				// The integer-cast score is turned into a decimal rating string by the profile
				// manager.
				card.SetMarshalRating((ProfileManager.instance as ProfileManager).ConvertRatingToDecimalString((int)item.score, false));
				card.SetGunsUsed(item.GetInt(ProfileEnum.USED_GUN)); 
				card.SetKnifesUsed(item.GetInt(ProfileEnum.USED_KNIFE)); 
				card.SetMatchesWon(item.GetInt(ProfileEnum.WINS)); 

                m_top13Count++;

				//Getting achievements
				string account = item.accountId;
				AchievementUser userAccount = AppManagerBase<AchievementManager>.instance.GetCachedUserAccount(account);
				List<AchievementItem> achievements = new List<AchievementItem>();
				List<Texture2D> completedAchievementIcons = new List<Texture2D>();
				// Gathers the icons of completed achievements in the user's item order.
				for (int iAchievement = 0; iAchievement < userAccount.itemCount; iAchievement++)
				{
					AchievementItem temp = userAccount.GetItemIndex(iAchievement);
					if (temp.complete)
					{
						achievements.Add(temp);
						completedAchievementIcons.Add(temp.icon); 
					}
				}

				// Each icon's position in the list picks the slot, so only the first three
				// completed icons appear on the card.
				foreach(Texture2D icon in completedAchievementIcons)
				{
					switch(completedAchievementIcons.IndexOf(icon))
					{
						case 0:
							card.SetAchivement01(icon);
							break;
						case 1:
							card.SetAchivement02(icon);
							break;
						case 2:
							card.SetAchivement03(icon);
							break;
					}
				}

            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// A missing key reads as 0; MarkAsChanged forces the label to redraw with the new text.
	/// </summary>
	void PopulateWorldGamesPlayed()
	{
        m_playerWorldWideCount.text = PlayerPrefs.GetInt(WW_GAMES_PLAYED_KEY, 0).ToString();
        m_playerWorldWideCount.MarkAsChanged();
	}

    /// <summary>
    /// Counterpart of PulsateButton, tweening back to the original scale.
    /// </summary>
    void RestoreButtonScale(GameObject buttonObj)
    {
        HOTween.Kill(buttonObj.transform);
        HOTween.To(buttonObj.transform, PULSATE_RATE, restoreParms);
    }


    /// <summary>
    /// Steps one card left of the centered one; from card 3 it clicks map button 2, and at card 0
    /// it does nothing.
    /// </summary>
    void NavLeftClicked(GameObject sender)
    {
        int cardIndex = GetCurrentPlayerCardIndex();
        cardIndex--;

        if (cardIndex < 0)
        {
            return;
        }

        MapButtonClicked(m_top13Buttons[cardIndex].gameObject);
    }
	
	/// <summary>
	/// Steps one card right; with 5 filled cards, index 4 plus 1 exceeds 4, so it stops at the last
	/// filled card.
	/// </summary>
	void NavRightClicked(GameObject sender)
    {
		int cardIndex = GetCurrentPlayerCardIndex();
        cardIndex++;

        if (cardIndex > m_top13Count - 1)
        {
            return;
        }

        MapButtonClicked(m_top13Buttons[cardIndex].gameObject);
    }

	
	/// <summary>
	/// Without an account, shows a network error popup that goes back; otherwise logs the analytics
	/// entry and pushes the friend list.
	/// </summary>
	void FriendListClicked(GameObject sender)
    {
		if(!AccountManager.isAccountAvailable)
		{
			AppMonoManagerBase<PanelManager>.instance.
					ShowNormalPopup(
							CONNECTION_ERROR_TITLE,
							CONNECTION_ERROR_MESSAGE, 
							PopupButtonType.OK, 
							(PopupActionButton button)=>{
								AppMonoManagerBase<PanelManager>.instance.Back();
							});
		}
		else
		{
			AppManagerBase<AnalyticsManager>.instance.FriendsPanelEntry();
			AppMonoManagerBase<PanelManager>.instance.Push("Friend/FriendListPanel", UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
		}
    }

    /// <summary>
    /// Requires the completed "posse-join" achievement: then it opens posse options if the player
    /// has no posse, or posse info if they do; otherwise it shows a popup.
    /// </summary>
    void PosseClicked(GameObject sender)
    {
        Achievement posseAchievement = AppManagerBase<AchievementManager>.instance.GetAchievementByID("posse-join"); 
		if (posseAchievement == null)
		{
			Debug.LogError("Achievement 'posse-join' could not be found");
		}
		else
		{
	        AchievementUser userAchievements = AppManagerBase<AchievementManager>.instance.registeredUser;
	        AchievementItem posseItem = userAchievements.GetItemId(posseAchievement.m_ID);

			if (posseItem.complete) 
	        {
	            if (!PosseManager.instance.isPlayerInAPosse)
	            {
	                AppMonoManagerBase<PanelManager>.instance.Push(PosseOptionsLogic.prefabPath, UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
	            }
	            else
	            {
	                AppMonoManagerBase<PanelManager>.instance.Push(PosseInfoPanelLogic.prefabPath, UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
	            }
	            
	        }
	        else
	        {
	            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup("Posse Unavailable:","You must have the Deputy or Sheriff feat",PopupButtonType.OK,null);
	        }
		}
    }

	void PlayNowClicked(GameObject sender)
    {
		// Switches the scene controller to networking before any branch, including the sign-in and
		// out-of-badges paths.
		m_sceneController.UnityNetworking();
		
		// Authorized players with badges go to the connect panel, after an accept/decline prompt
		// if an invite awaits a reply. Authorized players without badges reach the out-of-badges
		// panel, and players who are not signed in get a sign-in prompt.
		if(AccountManager.instance.state == AccountStateEnum.AUTHORIZED)
		{
			int count = ProfileManager.instance.GetBadgeCount();
			if (count > 0)
			{
				if(RematchManager.invitationState == InvitationState.RESPOND)
				{
					AppMonoManagerBase<PanelManager>.
					instance.
	                ShowNormalPopup( INVITE_PENDING_TITLE, string.Format(INVITE_PENDING_MESSAGE, RematchManager.inviteSenderUsername),
	                                                                    PopupButtonType.DECLINE, delegate(PopupActionButton button){
	                                                                        // Declining cancels the network invitation and
	                                                                        // clears RematchManager's state before opening the
	                                                                        // connect panel as a normal match.
	                                                                        AppMonoManagerBase<GlobalManager>.instance.networkBase.CancelInvitation();
					                                                        RematchManager.invitationState = InvitationState.NONE;
					                                                        RematchManager.ClearInvitationData();
					                                                        RematchManager.RetractPopDown();
                                                                            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
				                                                        },
																		PopupButtonType.ACCEPT, delegate(PopupActionButton button){
																			// Accepting keeps the state at RESPOND so the
																			// connect panel answers the invite.
																			RematchManager.invitationState = InvitationState.RESPOND;
																			RematchManager.RetractPopDown();
                                                                            AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
				                                                        });
				}
				else
				{
					AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterConnectPanel", UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
				}
			}
			else
			{
				if(RematchManager.invitationState == InvitationState.RESPOND)
				{
					// Analytics records whether the badge purchase funnel started from an invite
					// or from normal online play.
					RematchManager.RetractPopDown();
					AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelBadgesInvite();
				}
				else
				{
					AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelBadgesOnline();
				}
				AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
			}
		}
		else // not signed in
		{
			// show pop up
            var appManager = AppManagerBase<ConfigManager>.instance;
            string title = appManager.m_stringData.m_hydraSignInTitleText;
            string message = appManager.m_stringData.m_hydraSignInDialogueText;
            AppMonoManagerBase<PanelManager>.instance.
			ShowNormalPopup(
				title,
				message,
				PopupButtonType.BACK, delegate(PopupActionButton a){
                  		// Sign-in and Back both return to the main menu with BackTo, which clears
                  		// the panel stack; SIGN_IN then pushes the accounts panel and sets
                  		// finishTarget so name editing returns to the lobby.
                  		AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MainMenuPanel", UIAnchor.Side.Center);
				},
				PopupButtonType.SIGN_IN, delegate(PopupActionButton a){
                   		// set up target panel to unique name edit panel
                		UniqueNameEditLogic.finishTarget = UniqueNameReturnTarget.MP_LOBBY_PANEL;
				
						// back (to clean the stack)
                  		AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MainMenuPanel", UIAnchor.Side.Center);
						AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/AccountsPanel", UIAnchor.Side.Center, true);//Using "true" here as a makeshift fix while on Pelsatia 7.3
				});
		}
    }

	void MapButtonClicked (GameObject sender)
    {
        // Takes the text after '_' up to any '(' as the 1-based rank, e.g.
        // "TopMarshallAvatarHolder_03" gives 3, which maps to grid child 2.
        int cardIndex = int.Parse(sender.name.Split('_')[1].Split('(')[0]);
        if (cardIndex <= 0)
        {
            Debug.LogError("Rank for player cannot be less than 1");
            return;
        }

        // The drag panel must be active before the spring can move it.
        if (!NGUITools.GetActive(m_dragPanel.gameObject))
        {
            NGUITools.SetActive(m_dragPanel.gameObject, true);
        }

        // Negates child x plus the offset as the panel x, e.g. child x 400 puts the panel at -420.
        float targetXPos = m_top13CardGrid.transform.GetChild(cardIndex - 1).transform.localPosition.x + SCROLL_ITEM_OFFSET;
        Vector3 finalPos = new Vector3(-targetXPos, m_dragPanel.transform.localPosition.y, m_dragPanel.transform.localPosition.z);
        // Uses the same spring strength as UICenterOnChild and reuses OnFinishScrolling to select
        // the matching map button.
        SpringPanel.Begin(m_dragPanel.gameObject, finalPos, m_top13CardGrid.GetComponent<UICenterOnChild>().springStrength).onFinished = OnFinishScrolling;

        DisplayTop13();
    }

	/// <summary>
	/// Undoes DisplayTop13: deselects the map buttons, hides the card view, shows the profile panel
	/// and buttons, and tells the profile panel the grid closed.
	/// </summary>
	void Top13GridCloseClicked (GameObject sender)
    {
        RestoreAllMapAvatarButtons();

        NGUITools.SetActive(m_characterCardCloser, false);
        NGUITools.SetActive(m_dragPanel.gameObject, false);
        NGUITools.SetActive(m_top13LeftNavArrow, false);
        NGUITools.SetActive(m_top13RightNavArrow, false);
        NGUITools.SetActive(m_playerDataPanelObj, true);
        

        RefreshMultiplayerButtons();
        
		m_playerDataPanelLogic.Top13GridCloseClicked(true);
	}
	
	/// <summary>
	/// Swaps the lobby buttons and profile panel for the nav arrows and card closer.
	/// </summary>
	void DisplayTop13 ()
    {
        HideMultiplayerButtons();

        NGUITools.SetActive(m_top13LeftNavArrow, true);
        NGUITools.SetActive(m_top13RightNavArrow, true);
        NGUITools.SetActive(m_characterCardCloser, true);
        if (m_playerDataPanelObj != null)
        {
            NGUITools.SetActive(m_playerDataPanelObj, false);
        }
	}

    /// <summary>
    /// Resets the profile panel's shared static mode to PROFILE whenever this panel deactivates.
    /// </summary>
    public override void  Deactivate(PanelDeactivation reason)
    {
		MPProfileDataPanelLogic.m_activePanel = MPProfileDataPanelLogic.ActivePanel.PROFILE;
    }

    /// <summary>
    /// Cancels the games-played request and detaches the back button and badge panels; the profile
    /// panel is hidden rather than detached.
    /// </summary>
    public override void  Uninitialize()
    {
		m_gamesPlayedRequest.RequestCancel();
		
		Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		Detach(ref m_badgePanel, "TitleScene/BottomRightMPBadgePanel", UIAnchor.Side.BottomRight);

        if (m_playerDataPanelObj != null)
		{
			NGUITools.SetActive(m_playerDataPanelObj, false);
		}
	}
    /// <summary>
    /// Landscape spreads the posse and Play Now buttons to ±288 on x, otherwise to ±188; y is
    /// unchanged.
    /// </summary>
    public override void SetLayout(AspectRatio aspect)
    {
        var orientation = aspect.GetOrientation();
        if (orientation == AspectRatio.LANDSCAPE)
        {
            m_posseButton.Position(-288f, m_posseButton.transform.localPosition.y);
            m_playNowButton.Position(288f, m_playNowButton.transform.localPosition.y);
        }
        else
        {
            m_posseButton.Position(-188f, m_posseButton.transform.localPosition.y);
            m_playNowButton.Position(188f, m_playNowButton.transform.localPosition.y);
        }
    }
}
