/*
 * Holds a new account value, its confirmation entry and one callback per outcome. The outcomes are
 * validation failures (blank, too short, too long, invalid character, confirmation blank or
 * different), the Hydra logged-out and error cases, a value already in use, and final failure or
 * success.
 */
namespace BellesWar
{
	public class AccountValueEditArgs
	{
		public string					value					{ get; set; }
		public string					valueConfirm			{ get; set; }

		public AccountValueEditHandler	onValueBlank			{ get; set; }
		public AccountValueEditHandler	onValueTooShort			{ get; set; }
		public AccountValueEditHandler	onValueTooLong			{ get; set; }
		public AccountValueEditHandler	onValueInvalidChar		{ get; set; }
		public AccountValueEditHandler	onValueConfirmBlank		{ get; set; }
		public AccountValueEditHandler	onValueConfirmDiff		{ get; set; }
		public AccountValueEditHandler	onHydraLoggedOut		{ get; set; }
		public AccountValueEditHandler	onHydraError			{ get; set; }
		public AccountValueEditHandler	onValueAlreadyInUse		{ get; set; }
		public AccountValueEditHandler	onResultFailure			{ get; set; }
		public AccountValueEditHandler	onResultSuccess			{ get; set; }
	}
}
