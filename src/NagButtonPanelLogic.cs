/*
 * Wires the child BackButton so that clicking it starts the results scene controller's fade and
 * stops its music; the replay check picks between two handlers that make those same two calls.
 */
using UnityEngine;
using BellesWar;
using Pelsatia;

public class NagButtonPanelLogic : PanelLogicBase
{
	private GameObject m_backButton;
	private ResultsSceneController m_sceneController;
	
	public override void Initialize ()
	{
		// Requires a scene object named SceneController that carries a ResultsSceneController.
		m_sceneController = GameObject.Find("SceneController").GetComponent<ResultsSceneController>();
		
		m_backButton = transform.Find("BackButton").gameObject;
		UIEventListener.Get(m_backButton).onClick = OnBack;
	}
	
	private void OnBack(GameObject sender)
	{
		if(coreInterface.isReplay)
		{
			OnReplayGame();
		}
		else
		{
			OnEndGame();	
		}
	}
		
    void OnEndGame()
	{
		m_sceneController.StartFade();
		m_sceneController.StopMusic();
	}
	
	void OnReplayGame()
	{
		m_sceneController.StartFade();
		m_sceneController.StopMusic();
	}
}
