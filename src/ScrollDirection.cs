/// <summary>
/// Names the axis a scrolling view moves along: vertical or horizontal.
/// </summary>
public enum ScrollDirection
{
	VERTICAL,
	HORIZONTAL
}
