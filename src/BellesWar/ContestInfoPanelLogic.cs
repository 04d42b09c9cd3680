/*
 * Drives the contest info panel. Initialize fills the reset-date label, asks LeaderboardManager to
 * refresh the contest leaderboard and to check whether the player has already entered, and wires
 * up the enter and website buttons. Pressing enter shows a fee confirmation, and BeginEntry then
 * checks the gold balance and the account email. It either sends the player to the email input
 * panel or calls JoinLeaderboard. The reply is parsed into the static resultType, which
 * JoinLeaderboardHandler and ShowEntryResult both read to decide whether to charge the fee, which
 * popup to show and which panel to go back to. When the email panel closes, Activate with
 * REACTIVATE retries the entry only if LeaderboardManager's contest email now differs from the
 * email captured before the push.
 */
using Pelsatia;
using BellesWar;
using System;

using UnityEngine;

namespace BellesWar
{
    /// <summary>
    /// Outcome of a contest join request as produced by ParseEmailAddResult; the panel switches on
    /// it twice, once to decide whether to charge the fee and once to pick the popup and the panel
    /// to return to.
    /// </summary>
    public enum ContestEnterResult
    {
        ALREADY_ADDED = 0,
        NO_EMAIL = 1,
        USER_ADDED = 2
    }
}

    public class ContestInfoPanelLogic : PanelLogicBase
    {
        /// <summary>
        /// Static, so the last parsed result is shared by every instance of the panel; it starts at
        /// ALREADY_ADDED and keeps its previous value when a reply is empty, because
        /// JoinLeaderboardHandler returns before overwriting it.
        /// </summary>
        public static ContestEnterResult resultType = ContestEnterResult.ALREADY_ADDED;

        /// <summary>
        /// {0} receives the weekday and month/day text built by GetDate, or an empty string when
        /// contest data is missing.
        /// </summary>
        private const string DATE_MESSAGE = "Leaderboards reset:\n{0} @ Midnight PST";

        private const string CONTEST_ENTER_MESSAGE = "Enter for a chance to compete on the Belle's War T.V. show! \n Select below to enter.";
        private const string CONTEST_ACTIVE_MESSAGE = "You're now competing for the top spot in the Belle's War Premier League. Good luck!";

        private const string EMAIL_NEEDED_TITLE = "Email Required";
        private const string EMAIL_NEEDED_MESSAGE = "Please enter a valid e-mail address to continue.";

        private const string CONTEST_ENTER_TITLE = "Confirm";
        private const string CONTEST_ENTER_CONFIRM = "Spend {0} coins to enter the contest?";

        private const string PURCHASE_FAIL_TITLE = "Purchased Failed";
        private const string PURCHASE_FAIL_MESSAGE_FUNDS = "Not enough coins. Purchase more?";

        private const string SUCCESS_TITLE = "Success!";
        private const string SUCCESS_MESSAGE = "Good luck!";

        private const string FAIL_TITLE = "Error";
        private const string EMAIL_MISSING_MESSAGE = "Email not registered";
        private const string ALREADY_ADDED_MESSAGE = "Already registered!";

        /// <summary>
        /// Also used by ShowEntryResult, which goes back to this path after any entry that did not
        /// succeed.
        /// </summary>
        public static string prefabPath
        {
            get{ return "Contest/ContestInfoPanel"; }
        }

        [SerializeField] 
        private UILabel m_contestPeriodLabel = null;
        [SerializeField]
        private GameObject m_paperBg = null;
        [SerializeField]
        private UILabel m_topLabel;
        [SerializeField]
        private GameObject m_enterButton;
        [SerializeField]
        private GameObject m_enterButtonGlow;
        [SerializeField]
        private GameObject m_websiteButton;
        /// <summary>
        /// Not serialized; assigned by Attach in Initialize and released with Detach in
        /// Uninitialize, using the same path and side.
        /// </summary>
        private GameObject m_backButtonPanel;
        [SerializeField] 
        private GameObject m_contestInactiveGroup = null;
        [SerializeField] 
        private UILabel m_contestFeeLabel = null;
        [SerializeField] 
        private GameObject m_contestFeeGroup = null;
        [SerializeField] 
        private GameObject m_mainGroup = null;
        private UILabel m_buttonLabel;
        /// <summary>
        /// Email captured just before the email panel is pushed; Activate compares it with the
        /// contest email to tell whether the player actually changed it.
        /// </summary>
        private string m_baseEmail;

        private bool m_isLeaderboardActive = false;
        /// <summary>
        /// Set only when the email panel is pushed from BeginEntry and cleared on every Activate,
        /// so a retry happens at most once per trip to the email panel.
        /// </summary>
        private bool m_isAwaitingEmailResponse = false;
        /// <summary>
        /// Becomes true only when CheckEntryStatus reports ALREADY_ADDED; while it is true the
        /// enter button does nothing and its glow is hidden.
        /// </summary>
        private bool m_didEnter = false;

        private GameConfig m_gameConfig;
        
        public override void Initialize()
        {
            m_contestPeriodLabel.text = string.Format(DATE_MESSAGE, GetDate());

            // The refresh is asynchronous, so the inactive group, main group and website button
            // keep their prefab state until this callback runs UpdatePanelState.
            LeaderboardManager.Instance.RefreshContestLeaderboard(() =>
            {
                UpdatePanelState();
            });

            // Read later for the fee label, the confirmation text and the amount charged once the
            // server accepts the entry.
            m_gameConfig = AppManagerBase<ConfigManager>.instance.GetConfig<GameConfig>(GameConfig.AssetInfo());

            LeaderboardManager.Instance.CheckEntryStatus((response) =>
            {
                if (response == "ALREADY_ADDED")
                {
                    m_didEnter = true;
                }
                m_topLabel.text = m_didEnter ? CONTEST_ACTIVE_MESSAGE : CONTEST_ENTER_MESSAGE;
                m_enterButtonGlow.SetActive(!m_didEnter);
                m_isAwaitingEmailResponse = false;
                // The click handler is attached only once entry status is known, so the button
                // does nothing until this callback runs; assigning with = replaces any earlier
                // handler rather than stacking another.
                UIEventListener.Get(m_enterButton).onClick = OnEnterButtonClicked;
            });

            m_contestFeeLabel.text = m_gameConfig.m_premierLeagueEntryCost.ToString();

            m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
            UIEventListener.Get(m_websiteButton).onClick += OnWebsiteButtonClicked;
        }

        public override void Activate(PanelActivation reason)
        {
            if (reason == PanelActivation.REACTIVATE)
            {
                // Retry only when coming back to this panel after the email prompt and the contest
                // email now differs from the one captured before the push; an unchanged email
                // means the player backed out or the update failed, so no request is sent.
                if (m_isAwaitingEmailResponse && m_baseEmail.CompareTo(LeaderboardManager.Instance.m_contestEmail) != 0)
                {
                    EnterContestRequest();
                }
            }
            // Cleared on every activation, so a later reactivation cannot trigger a second retry.
            m_isAwaitingEmailResponse = false;
        }

        public override void Uninitialize()
        {
            Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        }

        private void UpdatePanelState()
        {
            // Shows either the inactive notice or the main group together with the website button,
            // never both.
            m_isLeaderboardActive = LeaderboardManager.Instance.contestLeaderboardActive;
            m_contestInactiveGroup.SetActive(!m_isLeaderboardActive);
            m_mainGroup.SetActive(m_isLeaderboardActive);
            m_websiteButton.SetActive(m_isLeaderboardActive);
        }

        private void OnEnterButtonClicked(GameObject sender)
        {
            if(m_didEnter){
                return;
            }

            // This popup only confirms; the balance and email checks run in BeginEntry after the
            // player accepts.
            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(CONTEST_ENTER_TITLE,
                                                                      string.Format(CONTEST_ENTER_CONFIRM, m_gameConfig.m_premierLeagueEntryCost), 
                                                                      PopupButtonType.ACCEPT, BeginEntry,
                                                                      PopupButtonType.DECLINE, null);
        }
        private void BeginEntry(PopupActionButton actionButton)
        {
            if (m_gameConfig == null)
            {
                Debug.LogError("Game Config could not be loaded!");
                return;
            }

            // The balance is only checked here; coins are not taken until the server answers
            // USER_ADDED in JoinLeaderboardHandler. With a cost of 500 and 499 coins, for example,
            // the player is offered the coin shop instead.
            if (AppManagerBase<CurrencyManager>.instance.goldCoinBalance >= m_gameConfig.m_premierLeagueEntryCost)
            {
                if (!AccountManager.instance.CheckHydraEmailSet())
                {
                    AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(EMAIL_NEEDED_TITLE, EMAIL_NEEDED_MESSAGE, PopupButtonType.OK, (button) =>
                    {
                        // Captured when OK is pressed, before the email panel can change anything,
                        // so Activate can later detect a change.
                        m_baseEmail = AccountManager.instance.GetHydraEmail();
                        AppMonoManagerBase<PanelManager>.instance.Push(EmailInputPanelLogic.prefabPath, true);
                        m_isAwaitingEmailResponse = true;
                    }, PopupButtonType.BACK, null);
                }
                else
                {
                    EnterContestRequest();
                }
            }
            else
            {
                AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(PURCHASE_FAIL_TITLE, PURCHASE_FAIL_MESSAGE_FUNDS, PopupButtonType.OK, GoBuyCoins, PopupButtonType.DECLINE, null);
            }
        }
        private void EnterContestRequest()
        {
            // Sends the account email as it stands now; the reply arrives in
            // JoinLeaderboardHandler.
            LeaderboardManager.Instance.JoinLeaderboard(JoinLeaderboardHandler, AccountManager.instance.GetHydraEmail());
        }
        
        private void JoinLeaderboardHandler(string response)
        {
            // A null or empty reply leaves resultType untouched and shows no popup at all.
            if (!string.IsNullOrEmpty(response))
            {
                resultType = LeaderboardManager.Instance.ParseEmailAddResult(response);
            }
            else
            {
                Debug.LogWarning("Response was empty!");
                return;
            }

            switch (resultType)
            {
                case ContestEnterResult.ALREADY_ADDED:
                    break;
                case ContestEnterResult.NO_EMAIL:
                    resultType = ContestEnterResult.NO_EMAIL;
                    break;
                case ContestEnterResult.USER_ADDED:
                    // the entry fee, once the contest took the entry
                    CurrencyManager.CurrencyPurchaseArgs fee = new CurrencyManager.CurrencyPurchaseArgs();
                    fee.currencyType = CurrencyManager.CurrencyTypeEnum.GOLD;
                    fee.amount = m_gameConfig.m_premierLeagueEntryCost;
                    // The charge runs asynchronously through SpendCoins, which reloads the profile
                    // and re-checks the balance itself; fee sets no callbacks, so ShowEntryResult
                    // below runs without waiting for it.
                    AppManagerBase<CurrencyManager>.instance.SpendCoins(fee);
                    break;
            }

            ShowEntryResult();
        }

        private void ShowEntryResult()
        {
            string message;
            string title = string.Empty;

            // The default branch is reached only by values outside the three named results and is
            // treated like NO_EMAIL.
            switch (resultType)
            {
                case ContestEnterResult.ALREADY_ADDED:
                    title = FAIL_TITLE;
                    message = ALREADY_ADDED_MESSAGE;
                    break;
                case ContestEnterResult.NO_EMAIL:
                    title = FAIL_TITLE;
                    message = EMAIL_MISSING_MESSAGE;
                    break;
                case ContestEnterResult.USER_ADDED:
                    title = SUCCESS_TITLE;
                    message = SUCCESS_MESSAGE;
                    break;
                default:
                    title = FAIL_TITLE;
                    message = EMAIL_MISSING_MESSAGE;
                    break;
            }

            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, message, PopupButtonType.OK, button =>
            {
                // resultType is read when OK is pressed, not when the popup opened; success
                // returns to the main menu and any other result returns to this panel.
                switch (resultType)
                {
                    case ContestEnterResult.NO_EMAIL:
                    case ContestEnterResult.ALREADY_ADDED:
                        AppMonoManagerBase<PanelManager>.instance.BackTo(prefabPath, UIAnchor.Side.Center);
                        break;
                    case ContestEnterResult.USER_ADDED:
                        AppMonoManagerBase<PanelManager>.instance.BackTo("TitleScene/MainMenuPanel", UIAnchor.Side.Center);
                        break;
                    default:
                        AppMonoManagerBase<PanelManager>.instance.BackTo(prefabPath, UIAnchor.Side.Center);
                        break;
                }
            });
        }

        private void GoBuyCoins(PopupActionButton actionButton)
        {
            AppMonoManagerBase<PanelManager>.instance.Push("PurchaseCoinsPopup", true);
        }

        private void OnWebsiteButtonClicked(GameObject sender)
        {
            // Opens the contest web page in the platform's browser.
            Application.OpenURL("http://www.game-studio.example/portfolios/contest/");
        }

        private string GetDate()
        {
            // Returns empty when leaderboard data has not loaded yet, leaving the label with only
            // the template text.
            var contestData = LeaderboardManager.Instance.contestLeaderboardData;

            if (contestData == null)
            {
                Debug.LogWarning("Contest leaderboard data was not available");
                return string.Empty;
            }
            string dateString = LeaderboardManager.Instance.contestLeaderboardData.contestEnd;
            // contestEnd is parsed with DateTime.Parse using the current culture; the weekday
            // comes from the DayOfWeek enum name, and month and day are written as plain integers
            // with no zero padding and no year.
            DateTime dateTime = DateTime.Parse(dateString);
            dateString = string.Empty;
            dateString += dateTime.DayOfWeek + " " + dateTime.Month + "/" + dateTime.Day;
            return dateString;
        }

        public override void SetLayout(AspectRatio aspect)
        {
            var orientation = aspect.GetOrientation();
            // Landscape rotates the paper background by 90, sizes it 706x912 and scales the
            // website button and fee group by BUTTON_SCALE_LANDSCAPE; every other orientation
            // falls through to the unrotated 543x700 layout at scale 1.
            if (orientation == AspectRatio.LANDSCAPE)
            {
                m_websiteButton.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);
                m_contestFeeGroup.gameObject.Scale(BUTTON_SCALE_LANDSCAPE, BUTTON_SCALE_LANDSCAPE);

                m_paperBg.Rotate(90f);
                m_paperBg.Scale(706f, 912f);
                return;
            }
            m_contestFeeGroup.gameObject.Scale(1f, 1f);
            m_websiteButton.Scale(1f, 1f);
            m_paperBg.Rotate(0f);
            m_paperBg.Scale(543f, 700f);
        }
    }
