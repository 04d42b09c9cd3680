/*
 * Popup dialog button positions and the labelled button types a popup can show.
 */
namespace Pelsatia
{
	public enum PopupActionButton
	{
		BUTTON_LEFT,
		BUTTON_RIGHT
	}

	public enum PopupButtonType
	{
		OK,
		BACK,
		
		SIGN_IN,
		QUIT,
		
		DECLINE,
		ACCEPT,
		UPDATE,
		OFFLINE,
		
		YES,
		NO
	}
}
