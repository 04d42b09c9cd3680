/*
 * Registers the results screen's player and opponent stat animations with the base manager during
 * Awake, one inspector-assigned object per key; a field left unassigned is skipped by AddSwf.
 */
using UnityEngine;

public class UniSwfManagerResultsScene : UniSwfManager {

	public GameObject m_resultsMatchPointsPlayerSwf;
	public GameObject m_resultsKnifeUsedPlayerSwf;
	public GameObject m_resultsGunUsedPlayerSwf;
	public GameObject m_resultsDefKnifePlayerSwf;
	public GameObject m_resultsDefGunPlayerSwf;
	public GameObject m_resultsSingleWarsPlayerSwf;
	public GameObject m_resultsDoubleWarPlayerSwf;
	public GameObject m_resultsTripleWarPlayerSwf;

	public GameObject m_resultsMatchPointsOpponentSwf;
	public GameObject m_resultsKnifeUsedOpponentSwf;
	public GameObject m_resultsGunUsedOpponentSwf;
	public GameObject m_resultsDefKnifeOpponentSwf;
	public GameObject m_resultsDefGunOpponentSwf;
	public GameObject m_resultsSingleWarsOpponentSwf;
	public GameObject m_resultsDoubleWarOpponentSwf;
	public GameObject m_resultsTripleWarOpponentSwf;

	public GameObject m_blackBgSwf;

	void Awake() {
		// Registration happens in Awake, so the entries exist before any Start or later call such
		// as Init.
		AddSwf(GameSwfAnims.RESULTS_MATCH_POINTS_PLAYER, m_resultsMatchPointsPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_KNIFE_USED_PLAYER, m_resultsKnifeUsedPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_GUN_USED_PLAYER, m_resultsGunUsedPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_DEF_KNIFE_PLAYER, m_resultsDefKnifePlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_DEF_GUN_PLAYER, m_resultsDefGunPlayerSwf);
		// DEF_GUN, DEF_GUN_2 and DEF_GUN_3 all point at the one player object, so AddSwf replaces
		// nothing and all three keys drive the same clip and audio; playing or stopping one
		// affects the others.
		AddSwf(GameSwfAnims.RESULTS_DEF_GUN_PLAYER_2, m_resultsDefGunPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_DEF_GUN_PLAYER_3, m_resultsDefGunPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_WARS_WON_PLAYER, m_resultsSingleWarsPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_DOUBLE_WAR_PLAYER, m_resultsDoubleWarPlayerSwf);
		AddSwf(GameSwfAnims.RESULTS_TRIPLE_WAR_PLAYER, m_resultsTripleWarPlayerSwf);
		
		// Opponent keys mirror the player list above in the same order.
		AddSwf(GameSwfAnims.RESULTS_MATCH_POINTS_OPPONENT, m_resultsMatchPointsOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_KNIFE_USED_OPPONENT, m_resultsKnifeUsedOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_GUN_USED_OPPONENT, m_resultsGunUsedOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_DEF_KNIFE_OPPONENT, m_resultsDefKnifeOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_DEF_GUN_OPPONENT, m_resultsDefGunOpponentSwf);
		// Same sharing as on the player side: the three opponent DEF_GUN keys use one object and
		// one clip.
		AddSwf(GameSwfAnims.RESULTS_DEF_GUN_OPPONENT_2, m_resultsDefGunOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_DEF_GUN_OPPONENT_3, m_resultsDefGunOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_WARS_WON_OPPONENT, m_resultsSingleWarsOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_DOUBLE_WAR_OPPONENT, m_resultsDoubleWarOpponentSwf);
		AddSwf(GameSwfAnims.RESULTS_TRIPLE_WAR_OPPONENT, m_resultsTripleWarOpponentSwf);
	}
}
