/*
 * The columns of the results scene's per-player label table (CalculateResultsPanelLogic) that
 * the code names; column 2 holds the player's name.
 */


public enum ResultsSceneLabel
{
	POINTS_VALUE = 0,
	TOTAL_POINTS_VALUE = 1,
}
