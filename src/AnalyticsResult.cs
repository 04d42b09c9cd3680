/// <summary>
/// Result codes under Analytics: succeeded, restored, failed or cancelled.
/// </summary>
public enum AnalyticsResult
{
	SUCCEEDED,
	RESTORED,
	FAILED,
	CANCELLED,
}
