/// <summary>
/// Results-scene states, from intro and point tally to exit or nag screen.
/// </summary>
public enum ResultsSceneState
{
    NONE,
    RESULT_INTRO_STATE,
    CALCULATE_RESULT_POINTS,
    RESULT_EXIT_STATE,
    RESULT_NAG_SCREEN
}
