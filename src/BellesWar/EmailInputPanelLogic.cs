/*
 * Lets the player type an email twice and submits it through AccountManager.SetEmail, turning each
 * validation or server outcome into a popup. Initialize reads once whether the account already had
 * an email, and that flag picks the change or set analytics events for both the submit and the
 * result. On success the new email is stored in LeaderboardManager's m_contestEmail, which the
 * contest panel compares on reactivation to decide whether to retry its entry.
 */
using System;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
    public class EmailInputPanelLogic : InputLogicBase
    {
        public static string prefabPath
        {
            get { return "Contest/EmailAddInputPanel"; }
        }

        private const string TITLE_ERROR = "Error";
        private const string TITLE_FAIL = "Invalid Email!";
        private const string BLANK_ERROR_MESSAGE = "One of the provided e-mails is blank!";

        [SerializeField]
        private UIInput m_confirmTextInputField = null;

        /// <summary>
        /// Captured in Initialize, so it describes the account as it was when the panel opened, not
        /// after a successful submit.
        /// </summary>
        private bool m_isEmailSet = false;

        public override void Initialize()
        {
            base.Initialize();
            m_isEmailSet = AccountManager.instance.CheckHydraEmailSet();
        }

        private void ConfirmTextFieldFocus(GameObject sender)
        {
            m_confirmTextInputField.selected = true;
        }

        protected override void OkClicked(GameObject sender)
        {
            if(m_isEmailSet){
                AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickEmailChangeSubmit();
            }
            else{
                AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickEmailSetSubmit();
            }
            AppMonoManagerBase<PanelManager>.instance.ShowWaitingPopup("Updating Email", string.Empty);

            // args carries both inputs and one handler per outcome; AccountManager chooses which
            // handler runs.
            AccountValueEditArgs args = new AccountValueEditArgs();
            args.value = m_textInputField.text;
            args.valueConfirm = m_confirmTextInputField.text;

            args.onValueBlank = (message) =>
            {
                ShowResult(TITLE_FAIL, BLANK_ERROR_MESSAGE, null);
            };
            args.onValueInvalidChar = (str) =>
            {
                ShowResult(TITLE_FAIL, str, null);
            };
            args.onValueConfirmBlank = (message) =>
            {
                ShowResult(TITLE_FAIL, BLANK_ERROR_MESSAGE, null);
            };
            args.onValueConfirmDiff = (message) =>
            {
                ShowResult(TITLE_ERROR, "The provided e-mails do not match!", null);
            };
            args.onHydraLoggedOut = (message) =>
            {
                ShowResult("Network Error", "Check your connection and try again.", null);
            };
            args.onResultFailure = (message) =>
            {
                string baseMessage = "The email is already taken";
                // Only the already-taken case echoes the server text; any other failure message is
                // replaced by a generic one.
                string displayedMessage = (message.Contains(baseMessage)) ? (baseMessage + ".") : "There was a problem setting your email!";
                ShowResult(TITLE_ERROR, displayedMessage, null);
            };
            args.onResultSuccess = (message) =>
            {
                // The message passed to the success callback becomes the contest email, while the
                // popup shows the text the player typed.
                LeaderboardManager.Instance.m_contestEmail = message;
                ShowResult("Success!", "Email updated!\n" + m_textInputField.text, FinishEmailInput);
            };

            AccountManager.instance.SetEmail(args);
        }

        /// <summary>
        /// A null resultAction marks a failure and a non-null one a success, so the same argument
        /// picks both the analytics event and what OK does; only success closes the panel.
        /// </summary>
        private void ShowResult(string title, string message, DialogueAction resultAction)
        {
            if(resultAction == null){
                if(m_isEmailSet){
                    AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultEmailChangeFailure();
                }
                else{
                    AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultEmailSetFailure();
                }
            }
            else{ 
                if(m_isEmailSet){
                    AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultEmailChangeSuccess();
                }
                else{
                    AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultEmailSetSuccess();
                }
            }
            AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title, message, PopupButtonType.OK, resultAction);
        }

        private void FinishEmailInput(PopupActionButton button)
        {
            AppMonoManagerBase<PanelManager>.instance.Back();
        }

        protected override void CancelClicked(GameObject sender)
        {
            // Backs out without submitting; the contest panel then finds the email unchanged and
            // does not retry.
            AppMonoManagerBase<PanelManager>.instance.Back();
        }
    }
}
