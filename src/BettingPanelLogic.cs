/*
 * Drives the pre-match betting panel. Initialize reads the gold coin balance and the configured
 * bet tiers, enables only the bet buttons the player can afford and attaches the click handlers. A
 * bet button click records a BetType. The continue button, or the countdown in Update reaching
 * zero, calls OnPlaceBet, which sends OnBetLocked with the coin amount to the scene controller's
 * state and then swaps the choices for a wait-for-opponent label. SetLayout places the button
 * container by orientation and shows the minimum-bet notice only while the buttons are visible in
 * a multiplayer MIN_BET game.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

public class BettingPanelLogic : PanelLogicBase
{
	/// <summary>
	/// Countdown length in seconds; m_betTimer starts here and is counted down in Update.
	/// </summary>
	private const int BET_TIME = 11;
	
	[SerializeField]
	private GameObject                  m_betButtonContainer;
	[SerializeField]
	private GameObject                  m_minBetButton;
	[SerializeField]
	private GameObject                  m_medBetButton;
	[SerializeField]
	private GameObject                  m_maxBetButton;
	[SerializeField]
	private GameObject					m_minBetNoticeContainer;
	[SerializeField]
	private GameObject                  m_continueButton;
	[SerializeField]
	private UILabel                     m_titleLabel;
	[SerializeField]
	private UILabel                     m_timeLabel;
	[SerializeField]
	private GameObject                  m_waitForOpponentLabel;
	[SerializeField]
	private GameObject                  m_opponentCannotBetContainer;
	[SerializeField]
    private GameObject                  m_pleasePlayAutoLabel;
    [SerializeField]
    private PopDownPanel                m_balancePopDown;

    [SerializeField]
    private UILabel                     m_minBetLabel;
    [SerializeField]
    private UILabel                     m_medBetLabel;
    [SerializeField]
    private UILabel                     m_maxBetLabel;

	/// <summary>
	/// Found by name in Initialize. OnPlaceBet sends the locked bet to its state, and its betState
	/// says whether the opponent can bet.
	/// </summary>
	private GameSceneController			m_sceneController;
    /// <summary>
    /// Starts as MINIMUM when any coins are owned and NONE otherwise; OnPlaceBet converts it to a
    /// coin amount.
    /// </summary>
    private BetType                     m_betType;
    private float						m_betTimer;
	private int							m_coinsOwned;
	/// <summary>
	/// Set in Initialize for multiplayer games whose bet type is MIN_BET; SetLayout uses it to
	/// shift the buttons and show the notice.
	/// </summary>
	private bool					    m_isMinBetLayout;

	#region IMPLEMENT PANELLOGICBASE
    /// <summary>
    /// Sets the timer, the scene controller and the button handlers. OnPlaceBet relies on
    /// m_sceneController, so this must run before a bet is placed.
    /// </summary>
    public override void Initialize()
    {
		LoadAssetBundleTextures();
		m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();

        m_betTimer = BET_TIME;
		NGUITools.SetActive(m_waitForOpponentLabel, false);
		NGUITools.SetActive(m_opponentCannotBetContainer, false);

		m_coinsOwned = AppManagerBase<CurrencyManager>.instance.goldCoinBalance;
		// Example: a balance of 0 gives NONE, and the non-blocked branch below then sets the title
		// to "You have no coins to bet!".
		m_betType = (m_coinsOwned > 0) ? BetType.MINIMUM : BetType.NONE;

		UIEventListener.Get(m_continueButton).onClick += this.OnPlaceBet;

        m_isMinBetLayout = AppMonoManagerBase<GlobalManager>.instance.opponent.isMultiplayer &&
                           AppManagerBase<CurrencyManager>.instance.gameBetType == CurrencyManager.GameBetType.MIN_BET;

        // When the opponent cannot bet in a MIN_BET game, no bet is offered: the buttons are
        // hidden and the selection is forced to NONE. The auto-play hint appears only if the
        // player still has coins.
        if (!m_sceneController.betState.opponentCanBet && AppManagerBase<CurrencyManager>.instance.gameBetType == CurrencyManager.GameBetType.MIN_BET)
		{
			m_betType = BetType.NONE;
			NGUITools.SetActive(m_betButtonContainer, false);
			NGUITools.SetActive(m_opponentCannotBetContainer, true);
			NGUITools.SetActive(m_pleasePlayAutoLabel, AppManagerBase<CurrencyManager>.instance.goldCoinBalance > 0);
		}
		else
		{
			int minBet = AppManagerBase<ConfigManager>.instance.gameConfig.m_minimumBet;
			int medBet = AppManagerBase<ConfigManager>.instance.gameConfig.m_mediumBet;
			int maxBet = AppManagerBase<ConfigManager>.instance.gameConfig.m_maximumBet;

			// A balance below the configured minimum is shown as the minimum bet instead. For
			// example, 30 coins with a minimum of 50 shows "30".
			if (m_coinsOwned < minBet)
			{
				m_minBetLabel.text = m_coinsOwned.ToString();
			}
			else
			{
				m_minBetLabel.text = minBet.ToString();
			}

			if (m_betType == BetType.NONE )
			{
				m_titleLabel.text = "You have no coins to bet!";
			}

			m_medBetLabel.text = medBet.ToString();
			m_maxBetLabel.text = maxBet.ToString();
		
			// Medium and maximum are enabled only when the balance covers the amount
			// CurrencyManager reports for them. Minimum needs only a nonzero balance, which
			// matches the partial-minimum label above.
			m_maxBetButton.GetComponent<RadioButton>().SetEnabled((m_coinsOwned >= AppManagerBase<CurrencyManager>.instance.GetBetAmount(BetType.MAXIMUM)));
			m_medBetButton.GetComponent<RadioButton>().SetEnabled((m_coinsOwned >= AppManagerBase<CurrencyManager>.instance.GetBetAmount(BetType.MEDIUM)));
			m_minBetButton.GetComponent<RadioButton>().SetEnabled((m_coinsOwned > 0));

			// Handlers are attached only in this branch, so while the opponent cannot bet,
			// m_betType stays NONE.
			UIEventListener.Get(m_minBetButton).onClick += this.OnSelectBet;
			UIEventListener.Get(m_medBetButton).onClick += this.OnSelectBet;
			UIEventListener.Get(m_maxBetButton).onClick += this.OnSelectBet;
		}

        m_balancePopDown.SetText("Balance: " + m_coinsOwned);
        m_balancePopDown.StartAnimation();
    }

    /// <summary>
    /// Maps the clicked button to a BetType; a click from any other object leaves the selection
    /// unchanged.
    /// </summary>
    private void OnSelectBet(GameObject sender)
    {
        if (sender == m_minBetButton)
        {
            m_betType = BetType.MINIMUM;
        }
        else if (sender == m_medBetButton)
        {
            m_betType = BetType.MEDIUM;
        }
        else if (sender == m_maxBetButton)
        {
            m_betType = BetType.MAXIMUM;
        }
    }

    private void OnPlaceBet(GameObject sender)
    {
        Parameters parameters = new Parameters();
        // The key is "BetType", but the value is the coin amount from GetBetAmount, not the enum.
        parameters.AddInt("BetType", AppManagerBase<CurrencyManager>.instance.GetBetAmount(m_betType));
        m_sceneController.state.SendMessage("OnBetLocked", parameters);

        m_titleLabel.text = string.Empty;

        NGUITools.SetActive(m_betButtonContainer, false);
        NGUITools.SetActive(m_continueButton, false);
        NGUITools.SetActive(m_waitForOpponentLabel, true);
        NGUITools.SetActive(m_opponentCannotBetContainer, false);
        NGUITools.SetActive(m_pleasePlayAutoLabel, false);
        // The button container was just deactivated, so SetLayout takes its inactive branch and
        // hides the minimum-bet notice.
        SetLayout(PanelManager.GetAspectRatio());
    }
	
	/// <summary>
	/// Counts down by frame time. Once the timer is no longer positive, it calls OnPlaceBet as if
	/// continue had been pressed. The label shows truncated whole seconds, clamped at 0; for
	/// example, 10.7 left shows "10".
	/// </summary>
	private void Update()
	{
        if (m_betTimer > 0)
        {
            m_betTimer -= Time.deltaTime;
        }
        else
        {
            OnPlaceBet(m_continueButton);
        }

        m_timeLabel.text = string.Format("{0}", Mathf.Max((int)m_betTimer, 0));
	}

	public override void Uninitialize()
	{
	}

	/// <summary>
	/// Landscape and portrait use different container positions, and any other orientation takes
	/// the portrait case. In the min-bet layout the container moves left, to x -191 in landscape or
	/// -90 in portrait, and the notice is shown.
	/// </summary>
	public override void SetLayout(AspectRatio aspect)
    {
		switch (aspect.GetOrientation())
		{
            case AspectRatio.LANDSCAPE:
			{

				if (m_betButtonContainer.activeSelf)
				{
					if (m_isMinBetLayout)  
					{
						m_betButtonContainer.Position(-191f, 54.4f);
                        m_minBetNoticeContainer.SetActive(true);
					}
					else
					{
						m_betButtonContainer.Position(0f, 54.4f);
                        m_minBetNoticeContainer.SetActive(false);
                    }
				}
				else
				{
                   m_minBetNoticeContainer.SetActive(false);
                }

                

				break;
			}
            case AspectRatio.PORTRAIT:
			default:
			{

                if (m_betButtonContainer.activeSelf)
				{
					if (m_isMinBetLayout)  
					{
                        m_betButtonContainer.Position(-90f, 6.9f);
                        m_minBetNoticeContainer.SetActive(true);
					}
					else
					{
						m_betButtonContainer.Position(0f, 6.9f);
                        m_minBetNoticeContainer.SetActive(false);
                    }
				}
				else
				{
                   m_minBetNoticeContainer.SetActive(false);
                }

                

				break;
			}
		}
	}
    #endregion
}
