/*
 * Keeps a group of RadioButtons mutually exclusive. A click or gamepad action on any member sets
 * that member down and every other member up.
 */
using UnityEngine;

public class RadioButtonController : MonoBehaviour
{
    [SerializeField] RadioButton[] m_radioButtons;

    void Start()
    {
        foreach(var button in m_radioButtons)
        {
            UIEventListener.Get(button.gameObject).onClick += RadioButtonSelected;
            // Marked buttons are pushed down here, and RadioButton.Awake may already have done the
            // same.
            if (button.startPressed) { button.isDown = true; }

			GamepadUiObject gamepadUiObject = button.GetComponent<GamepadUiObject>();
			if(gamepadUiObject != null)
				gamepadUiObject.gamepadUiObjectAction += RadioButtonSelected;
        }
    }

	private void RadioButtonSelected(UnityEngine.GameObject sender)
	{
		RadioButton clickedButton = sender.GetComponent<RadioButton>();
		// A sender without a RadioButton leaves the whole group unchanged.
		if (clickedButton == null) { return; }
		foreach (RadioButton radioButton in m_radioButtons) {
			// Exactly one button, the clicked one, ends up down.
			radioButton.isDown = clickedButton.Equals(radioButton);
		}
	}
}
