/// <summary>
/// Selects whether scrolling moves smoothly or snaps between positions.
/// </summary>
public enum ScrollType
{
	SMOOTH,
	SNAP
}
