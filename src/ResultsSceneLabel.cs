/*
 * The columns of the results scene's per-player label table (CalculateResultsPanelLogic).
 */


public enum ResultsSceneLabel
{
	POINTS_VALUE = 0,
	TOTAL_POINTS_VALUE = 1,
	NAME = 2,
}
