/// <summary>
/// Title scene's music and audio setting buttons, and its states: none or loading.
/// </summary>
public enum TitleSceneButtonEnum
{
	SETTING_MUSIC,
	SETTING_AUDIO
}

// STATES
public enum TitleSceneState
{
    NONE,
    LOADING_STATE
}
