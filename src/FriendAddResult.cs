/// <summary>
/// Outcomes of adding a friend, including rejections for name length and a full list.
/// </summary>
public enum FriendAddResult
{
	NONE,
	FAIL,
	SUCCESS,
	BLANK,
	TOO_SHORT,
	TOO_LONG,
	LIST_FULL,
}
