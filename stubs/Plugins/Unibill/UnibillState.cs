// Stand-in for Unibill's UnibillState: how billing came up.
public enum UnibillState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}
