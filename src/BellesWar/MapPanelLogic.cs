/*
 * Level map for single player: the player taps a pin to select an opponent territory, then presses
 * play to fight the AI. Initialize marks cleared pins from the saved progress and attaches the
 * back-button panel, which Uninitialize detaches. Activate and Deactivate add and remove the click
 * handlers as a pair. Play needs a selected unlocked pin; it then picks the AI opponent and shows
 * the tutorial, starts loading or shows the out-of-badges panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelsatia;
using BellesWar;

namespace BellesWar
{
	public class MapPanelLogic : PanelLogicBase
	{
        #region EDITABLE
        [SerializeField]
        GameObject m_playButton;

        #endregion

        private GameObject m_backButtonPanel;

        private TitleSceneController m_sceneController;

        LevelPin m_selectedPin;

        [SerializeField]
        UILabel m_label;

        [SerializeField]
        List<LevelPin> m_pins = new List<LevelPin>();

        int m_levelsCleared;

        #region IMPLEMENTATION

        public override void Initialize()
        {
            m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

            m_sceneController = GameObject.Find("SceneController").GetComponent<TitleSceneController>();

            m_levelsCleared = ProfileManager.instance.GetInt(ProfileEnum.SP_LEVELS_CLEARED);
            // Marks pins 0 through m_levelsCleared - 1: with 4 levels cleared, pins 0 to 3 are
            // beaten; with none cleared, none are. The list must
            // hold at least m_levelsCleared pins.
            for (int i = 0; i < m_levelsCleared; i++)
            {
                m_pins[i].Beat();
            }
        }

        public override void Activate(PanelActivation reason)
		{
			// events
			UIEventListener.Get(m_playButton).onClick += SoloClicked;

            foreach (LevelPin pin in m_pins)
            {
                UIEventListener.Get(pin.gameObject).onClick += PinClicked;
            }
		}

		public override void Deactivate(PanelDeactivation reason)
		{
			// events
			UIEventListener.Get(m_playButton).onClick -= SoloClicked;

            foreach (LevelPin pin in m_pins)
            {
                UIEventListener.Get(pin.gameObject).onClick -= PinClicked;
            }
		}

        public override void Uninitialize()
        {
            Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        }

        #endregion

        #region CALLBACKS

        /// <summary>
        /// Any pin can be selected, locked or not; the label shows its territory and status, and
        /// SoloClicked refuses locked selections.
        /// </summary>
        void PinClicked(GameObject sender)
        {
            LevelPin pin = sender.GetComponent<LevelPin>();

            if (pin != null)
            {
                string lockedStatus = pin.m_isUnlocked ? "(Unlocked)" : "(Locked)";
                
                m_selectedPin = pin;
                m_label.text = m_selectedPin.territoryName + " " + lockedStatus;
            }
            else
            {
                Debug.LogWarning(sender.name + " does not have a LevelPin component!");
            }
        }

        // Callback for solobutton click; proceed to tutorial or go to solo game
        void SoloClicked(GameObject sender)
		{
            // Without a selected unlocked pin the click does nothing, not even the analytics
            // checkpoint.
            if (m_selectedPin == null || !m_selectedPin.m_isUnlocked)
            {
                return;
            }

			SetAiOpponent(m_selectedPin.opponentName);

			if (ProfileManager.instance.GetBadgeCount() > 0)
			{
                // The tutorial is shown on first run or when the cheat forces it, and the pushed
                // panel receives firstGame set to true.
                var firstRun = ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN) || AppManager.instance.cheats.forceGameplayTutorial;
				
				if (firstRun)
                {
                    Parameters parameters = new Parameters();
                    parameters.AddBool("firstGame", true);
                    AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/TutorialVideoPanel", UIAnchor.Side.Center, true, parameters);
				}
				else
				{
                    m_sceneController.loadingState.SetState(GameOpponent.Style.AI);
				}
				
			}
			else
			{
				// we are out of badges, let them buy some
				AppManagerBase<AnalyticsManager>.instance.PurchaseFunnelBadgesOffline();
				
				AppMonoManagerBase<PanelManager>.instance.Push("TitleScene/CenterOutOfBadgesPanel", UIAnchor.Side.Center, true);
			}
			
			// new analytics to check you can buy from start flow
			AppManagerBase<AnalyticsManager>.instance.RegisterCheckpoint("OnAcceptPlayer");
		}
		
		#endregion
		
		
		/// <summary>
		/// The AI is drawn at random from GlobalManager's list; Next excludes its upper bound, so
		/// the list needs at least one entry. It is paired with the config entry whose name
		/// matches. If several entries match, the last one wins; if none match, the stored opponent
		/// is left unchanged.
		/// </summary>
		public void SetAiOpponent(string opponentName)
		{
			OpponentConfig config = AppManagerBase<ConfigManager>.instance.GetConfig<OpponentConfig>(OpponentConfig.AssetInfo());
			Debug.Log (config);
			System.Random rng = new System.Random((int)DateTime.Now.Ticks);
			int index = rng.Next(0,AppMonoManagerBase<GlobalManager>.instance.m_opponentAi.Length);
			AI ai = AppMonoManagerBase<GlobalManager>.instance.m_opponentAi[index];
			
			if (config != null)
			{
				foreach (OpponentConfig.Opponent opponent in config.m_opponents)
				{
					if(opponent.m_name == opponentName)
					{
						
						AppMonoManagerBase<GlobalManager>.instance.m_opponent =
						new GameOpponent(GameOpponent.Style.AI, opponent.m_name, opponent.m_avatarId, ai);
						
					}
				}
			}
			else
			{
				Debug.LogError("Tried to load opponent config, but it was not found!");
			}
			
		}
	}
}
