/// <summary>
/// Tagline kinds: none, weapons or multiplayer, with None as zero.
/// </summary>
public enum UpsaleTagline
{
	None				= 0,
	WeaponsTagline		= 1,
	MultiplayTagline	= 2
}
