/*
 * The build's scene indices that the code loads by name.
 */


public enum SceneIdentifiers
{
	GAME_PLAY_SCENE = 2,
}
