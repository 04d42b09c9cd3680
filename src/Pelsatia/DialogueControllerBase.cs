/*
 * Callback receiving which popup action button, left or right, applies.
 */
namespace Pelsatia
{
	public delegate void DialogueAction(PopupActionButton button);
}
