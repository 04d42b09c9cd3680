/// <summary>
/// Reports a tracker's busy flag and its added and remaining coroutine counts, its own and nested,
/// separately.
/// </summary>
public interface CoroutineTracker
{
	bool isBusy			{ get; }
	int added			{ get; }
	int remaining			{ get; }
	
	int nestedAdded			{ get; }
	int nestedRemaining		{ get; }
	CoroutineTracker childTracker	{ get; }
	
	CoroutineManager.LogLevel logLevel	{ get; }
}
