/// <summary>
/// Marks whether a state event is a start or an end.
/// </summary>
public enum StateEventType
{
    START, END
}
