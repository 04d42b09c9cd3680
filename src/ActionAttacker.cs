/// <summary>
/// Names which player an action applies to: local, remote or both.
/// </summary>
public enum ActionAttacker
{
	LOCAL,
	REMOTE,
	BOTH,
}
