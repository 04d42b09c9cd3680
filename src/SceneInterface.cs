/// <summary>
/// Exposes a scene's controller and state manager, both keyed by the same struct type T.
/// </summary>
public interface SceneInterface<T> where T : struct
{
	SceneControllerBase<T> controller { get; }
	StateManager<T> state { get; }
}
