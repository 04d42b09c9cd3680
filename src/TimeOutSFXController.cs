/*
 * Plays an idle voice line while the screen is left untouched during unpaused draw input: after
 * every m_timeout seconds without touches there is a one-in-four chance of the clip.
 */
using UnityEngine;
using Pelsatia;
using BellesWar;

[RequireComponent(typeof(GameSceneController))]
public class TimeOutSFXController : MonoBehaviour
{	
	public float m_timeout = 5f;
	
	float m_timer = 0;
	
	GameSceneController m_sceneController;
	
	public void Reset()
	{
		m_timer = 0;
	}
	
	void Start()
	{
		m_sceneController = GetComponent<GameSceneController>();	
	}
    	
    void Update()
    {
		if (m_sceneController.state.isPaused == false && m_sceneController.state.CurrentState() == GameSceneState.DRAW_INPUT)
		{
	        if(Input.touchCount == 0)
	        {
	        	m_timer += Time.deltaTime;
				if(m_timer >= m_timeout)
				{
					// Plays randomly, one time in four
		        	if(UnityEngine.Random.Range(0,4) == 1)
					{
						AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.VO_PLAYER_IDLE);
					}

					// non time dependent interval
					m_timer = 0;
				}
			}
			else
			{
				// Any ongoing touch restarts the countdown; a frame whose touches all ended or
				// were cancelled neither resets nor advances it.
				foreach (var touch in Input.touches)
	        	{
					// you are touching the screen
					if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
					{
						Reset();
	                	return;
					}
				}
			}
		}
    }
}
