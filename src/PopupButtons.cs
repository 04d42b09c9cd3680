/// <summary>
/// Indexes popup buttons from zero; MAX, here 2, counts them.
/// </summary>
public enum PopupButtons
{
	LEFT_SINGLE = 0,
	RIGHT,
	
	MAX,
}
