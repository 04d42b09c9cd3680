/// <summary>
/// Returns the StateBase script for a given struct-typed state identifier.
/// </summary>
public interface StateInterface<T> where T : struct
{
	StateBase<T> GetBaseScript(T identifier);
}
