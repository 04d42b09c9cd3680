/// <summary>
/// Indexes animation paths; MAX equals the number of entries above it, here 1.
/// </summary>
public enum AnimPathTypes
{
	WAR_KNIFE_CARD,
	
	MAX,
}
