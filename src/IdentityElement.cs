// combined person attributes
public enum IdentityElement
{
	/// <summary>
	/// NONE is zero, so an unset IdentityElement reads as NONE.
	/// </summary>
	NONE,
	DEVICE_NAME,
	AVATAR_ID,
	POSSE_NAME,
}
