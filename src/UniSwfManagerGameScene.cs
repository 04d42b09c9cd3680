/*
 * Registers the game scene's three war-level animations and the timeout animation, each assigned
 * in the inspector, with the base manager during Awake.
 */
using UnityEngine;

public class UniSwfManagerGameScene : UniSwfManager {

	public GameObject m_warOneSwf;
	public GameObject m_warTwoSwf;
	public GameObject m_warThreeSwf;
	public GameObject m_gameOverTimeOutSwf;
	public GameObject m_blackBgSwf;

	void Awake() {
		AddSwf(GameSwfAnims.WAR_LEVEL_ONE, m_warOneSwf);
		AddSwf(GameSwfAnims.WAR_LEVEL_TWO, m_warTwoSwf);
		AddSwf(GameSwfAnims.WAR_LEVEL_THREE, m_warThreeSwf);
		AddSwf(GameSwfAnims.GAMEOVER_TIMEOUT, m_gameOverTimeOutSwf);
	}
}
