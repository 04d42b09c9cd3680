/*
 * User-facing text set in the inspector for multiplayer connection errors, purchase states,
 * sign-in and account-linking prompts, store connection problems and rematch dialogues. It is
 * loaded as the Config/StringConfig prefab through AssetInfo.
 */
using Pelsatia;
using UnityEngine;


	public class StringConfig : MonoBehaviour
	{
		/// <summary>
		/// Titles and messages are kept in separate fields so a popup can take each pair; the
		/// actual text lives in the prefab, not in code.
		/// </summary>
		public string m_errPlayerDisconnectedMsg;
		public string m_errConnectionFailureMsg;
		public string m_errConnectTimeOutMsg;
		public string m_errPlayerDisconnectedTitle;
		public string m_errConnectionFailureTitle;
		public string m_errConnectTimeOutTitle;
		public string m_errMultiplayerAuthFailTitle;
		public string m_errMultiplayerAuthFailMsg;
		public string m_errCannotAcceptInvite;
		public string m_errWaitingPlayerTitle;
		public string m_errWaitingPlayerMsg;

		public string m_badgesText;
		public string m_purchasePendingText;
		public string m_purchaseSuccessText;
		public string m_purchaseFailedText;
		public string m_purchaseEquipText;
		public string m_purchaseEquippedText;
		public string m_purchaseRestoreSuccessText;
		public string m_purchaseRestoreFailedText;
		public string m_purchaseRestoringText;
		public string m_purchaseCancelledText;

		public string m_hydraSignInTitleText;
		public string m_hydraSignInDialogueText;

		public string m_facebookLinkTitleText;
		public string m_facebookLinkDialogueText;

        public string m_facebookSignInTitleText;
        public string m_facebookSignInDialogueText;
        public string m_failedSignInTitleText;
        public string m_failedSignInDialogueText;
		
        public string m_storeNotConnectedTitleText;
        public string m_storeNotConnectedDialogueText;

	    public string m_rematchInvitationTitleText;
	    public string m_rematchContinueDialogueText;
		public string m_rematchCancelTitleText;
	    public string m_rematchCancelDialogueText;

        /// <summary>
        /// Uses the same Config feature and PREFAB format as the other config assets, with no
        /// variant.
        /// </summary>
        public static AppAssetInfo AssetInfo () 
		{
			return new AppAssetInfo("Config", "StringConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
