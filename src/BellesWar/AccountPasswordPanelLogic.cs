/*
 * Handles the set-or-change password form. On OK it packs both input fields into an
 * AccountValueEditArgs with one callback per outcome and hands it to AccountManager.SetPassword;
 * every callback ends in ShowResult. Whether a password already existed is read once in Initialize
 * and only picks which analytics events fire. ShowResult treats a null follow-up action as failure
 * and a non-null one as success, so only the success popup returns to the finish target on OK,
 * while Cancel returns there directly.
 */
using UnityEngine;

using Pelsatia;

namespace BellesWar
{
	public class AccountPasswordPanelLogic: InputLogicBase
	{
		public static string prefabPath { get { return "TitleScene/AccountPasswordPanel"; } }
		
		private const string TITLE_ERROR="Error";
		private const string TITLE_FAIL="Invalid Password!";
		private const string BLANK_ERROR_MESSAGE="One of the provided\npasswords is blank!";
		
		[SerializeField]
		UIInput m_confirmTextInputField;
		
		/// <summary>
		/// This is captured once in Initialize and is not re-read after a successful update on this
		/// panel.
		/// </summary>
		private bool m_isPasswordSet;
		
		public override void Initialize() 
		{
			base.Initialize();
			m_isPasswordSet = AccountManager.instance.CheckHydraPasswordSet();
		}
		
		private void ConfirmTextFieldFocus(GameObject sender)
		{
			m_confirmTextInputField.selected = true;
		}
		
		protected override void OkClicked(GameObject sender)
		{
			if(m_isPasswordSet)
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickPasswordChangeSubmit();
			}
			else
			{
				AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsClickPasswordSetSubmit();
			}
			
			// The waiting popup is shown before the request is built; the outcome popup comes from
			// one of the callbacks below.
			AppMonoManagerBase<PanelManager>.instance.ShowWaitingPopup("Updating Password",string.Empty);
			
			AccountValueEditArgs args = new AccountValueEditArgs();
			
			args.value = m_textInputField.text;
			args.valueConfirm = m_confirmTextInputField.text;
			
			
			// A blank first value and a blank confirmation share one message, and both ignore the
			// string passed in.
			args.onValueBlank = delegate(string valueOrError){
				ShowResult(TITLE_FAIL,BLANK_ERROR_MESSAGE,null);
			};
			// Length and invalid-character failures display the message AccountManager passes in.
			args.onValueTooShort = delegate(string errorMessage){
				ShowResult("Password Too Short",errorMessage,null);
			};
			args.onValueTooLong = delegate(string errorMessage){
				ShowResult("Password Too Long",errorMessage,null);
			};
			args.onValueInvalidChar = delegate(string errorMessage){
				ShowResult(TITLE_FAIL,errorMessage,null);
			};
			args.onValueConfirmBlank = delegate(string valueOrError){
				ShowResult(TITLE_FAIL,BLANK_ERROR_MESSAGE,null);
			};
			args.onValueConfirmDiff = delegate(string errorMessage){
				ShowResult(TITLE_ERROR,"The provided passwords do not match!",null);
			};
			// Logged-out and error outcomes show fixed text and drop the string passed in.
			args.onHydraLoggedOut = delegate(string valueOrHydraError){
				ShowResult("Network Error","Check your connection and try again.",null);
			};
			args.onHydraError = delegate(string hydraError){
				ShowResult(TITLE_ERROR,"There was a problem setting your password!",null);
			};
			args.onResultFailure = delegate(string hydraError){
				ShowResult(TITLE_ERROR,"There was a problem setting your password!",null);
			};
			// Only this callback passes a non-null action, which ShowResult reads as success.
			args.onResultSuccess = delegate(string successValue){
				ShowResult("Success!","Password updated!",FinishUpdatePassword);
			};
			
			AccountManager.instance.SetPassword(args);
			
		}
		
		/// <summary>
		/// The null test on resultAction is the success signal. For example, ShowResult("Success!",
		/// ..., FinishUpdatePassword) logs a set or change success, while any call with null logs a
		/// failure.
		/// </summary>
		private void ShowResult(string title, string message, DialogueAction resultAction)
		{
			if(resultAction == null)
			{
				if(m_isPasswordSet)
				{
					AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultPasswordChangeFailure();
				}
				else
				{
					AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultPasswordSetFailure();
				}
			}
			else
			{
				if(m_isPasswordSet)
				{
					AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultPasswordChangeSuccess();
				}
				else
				{
					AppManagerBase<AnalyticsManager>.instance.AppFlowAccountsResultPasswordSetSuccess();
				}
			}
			
			AppMonoManagerBase<PanelManager>.instance.ShowNormalPopup(title,message,PopupButtonType.OK,resultAction);
		}
		
		/// <summary>
		/// Runs when OK is pressed on the success popup and leaves by the same route as Cancel.
		/// </summary>
		private void FinishUpdatePassword(PopupActionButton button)
		{
			UniqueNameEditLogic.ReturnToFinishTarget();
		}
		
		protected override void CancelClicked(GameObject sender)
		{
			UniqueNameEditLogic.ReturnToFinishTarget();
		}
	}
}
