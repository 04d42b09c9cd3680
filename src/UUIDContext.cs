/// <summary>
/// Context for a UUID check: ensuring login, or a failed recovery-code submit or account switch.
/// </summary>
public enum UUIDContext
{
	ENSURE_LOGGED_IN,
	SUBMIT_RECOVERY_CODE_FAIL,
	SWITCH_ACCOUNT_FAIL
}
