/*
 * The build's scene indices.
 */


public enum SceneIdentifiers
{
	LOADING_SCENE = 0,
	TITLE_SCENE = 1,
	GAME_PLAY_SCENE = 2,
	RESULTS_SCENE = 3,
}
