/*
 * Runs the in-match gameplay tutorial for single-player games while the first-run flag or a cheat
 * is set, and destroys its own object otherwise. Initialize resolves the scene controller, passes
 * it to both display panels, and queues the configured hand panels in array order. Each frame,
 * Update shows a one-time warning at 30 seconds left, chosen by score. It then steps a state
 * machine that counts a hand at each entry into DRAW_INPUT and shows the front panel when its hand
 * number matches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialDisplay : MonoBehaviour
{
	public GameSceneController m_gameSceneController;
	public TutorialConfig m_data;

	public TutorialDisplayPanel m_handDisplay;
	public TutorialDisplayPanel m_warningDisplay;

	private enum State
	{
		Wait,
		Increment,
		Display,
		Retract,
		None,
	}


	private bool m_warning30Displayed;

	private int m_handNumber;
	private State m_state;
	/// <summary>
	/// Only the front panel is ever checked, so the configured panels must be ordered by hand
	/// number.
	/// </summary>
	private Queue<TutorialPanel> m_handQueue = new Queue<TutorialPanel>();

	public void Initialize()
	{
        if (!m_gameSceneController)
		{
			GameObject controller = GameObject.Find("SceneController");
			if (controller)
			{
				m_gameSceneController = controller.GetComponent<GameSceneController>();
			}
		}

		if (m_gameSceneController)
		{
			if (m_handDisplay)
			{
				m_handDisplay.gameSceneController = m_gameSceneController;
			}
			if (m_warningDisplay)
			{
				m_warningDisplay.gameSceneController = m_gameSceneController;
			}
		}

        //Load from prefab
        if (m_data == null)
        {
            // The config is loaded from the prefab resource only when none was assigned in the
            // inspector.
            m_data = Pelsatia.AppManager.instance.LoadPrefabResource<TutorialConfig>(TutorialConfig.AssetInfo());
        }

		if (m_data != null)
		{
			TutorialPanel[] panels = new TutorialPanel[8];
			panels = m_data.m_handPanels;
			for (int i = 0; i < panels.Length; ++i)
			{
				m_handQueue.Enqueue(panels[i]);
			}

			if (m_handDisplay)
			{
				m_handDisplay.defaultImage = m_data.m_defaultImage;
				m_handDisplay.defaultBackground = m_data.m_defaultBackground;
			}
		}
	}

	void Update()
	{
		// Checked every frame; as soon as either condition fails, the whole tutorial object is
		// destroyed.
		bool showTutorial = ProfileManager.instance.GetBool(ProfileEnum.FIRST_RUN) || Pelsatia.AppManager.instance.cheats.forceGameplayTutorial;
		bool singlePlayer = !m_gameSceneController.interfaces.core.opponent.isMultiplayer;
		if (showTutorial && singlePlayer)
		{
			// Fires once when the remaining time, m_maxTime minus elapsed, drops to 30 or below;
			// for example, 120 and 90.5 give 29.5. The flag is set even when nothing could be
			// shown, so it never retries.
			if (!m_warning30Displayed && Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.gameConfig.m_maxTime  - m_gameSceneController.elapsedTime <= 30.0f)
			{
				if (m_warningDisplay && m_data)
				{
					// A leading score picks the win message; a tie or a deficit picks the lose
					// message.
					if (m_gameSceneController.player.score > m_gameSceneController.opponent.score)
					{
						m_warningDisplay.DisplayTutorial(m_data.m_imageWin30, m_data.m_descriptionWin30, 
						                                 m_data.m_winVO, m_data.m_winVOPitch);
					}
					else
					{
						m_warningDisplay.DisplayTutorial(m_data.m_imageLose30, m_data.m_descriptionLose30, 
						                                 m_data.m_loseVO, m_data.m_loseVOPitch);
                    }
				}
				m_warning30Displayed = true;
			}

			switch (m_state)
			{
				case State.Wait:
                {
                    if (m_gameSceneController.state.CurrentState() == GameSceneState.DRAW_INPUT && m_handQueue.Count > 0)
					{
						m_state = State.Increment;
					}
				}
				break;
				case State.Increment:
				{
					TutorialPanel panel = (m_handQueue.Count > 0) ? m_handQueue.Peek() : null;
					// Each pass counts one hand. If the front panel is for a later hand, the
					// machine moves to None; for example, with panels for hands 1 and 3, hand 2
					// shows nothing.
					m_handNumber++;
					if (panel != null && panel.m_handNumber == m_handNumber)
					{
						m_state = State.Display;
					}
					else
					{
						m_state = State.None;
					}
				}
				break;
				case State.Display:
				{
					TutorialPanel panel = m_handQueue.Dequeue();

					if (m_handDisplay)
					{
						m_handDisplay.DisplayTutorial(panel.m_image, panel.m_description, 
						                              panel.m_VO, 
						                              panel.m_pitch, panel.m_arrowIndex);
					}

					m_state = State.None;
				}
				break;
				case State.None:
				{
					// Waiting for DRAW_INPUT to end makes sure each hand is counted only once.
					if (m_gameSceneController.state.CurrentState() != GameSceneState.DRAW_INPUT)
					{
						m_state = State.Wait;
					}
				}
				break;
				default:
				break;
			}
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

}
