/// <summary>
/// Names the panel to return to: accounts, main menu or multiplayer lobby.
/// </summary>
public enum UniqueNameReturnTarget
{
	ACCOUNTS_PANEL,
	MAIN_MENU_PANEL,
	MP_LOBBY_PANEL
}
