/// <summary>
/// Two-way direction, backwards or forwards, for a wrap result.
/// </summary>
public enum WrapResultDirection
{
	BACKWARDS,
	FORWARDS
}
