/*
 * An empty MonoBehaviour with only an explicit parameterless constructor.
 */
using UnityEngine;

public class GamepadUiScrollView : MonoBehaviour
{
	public GamepadUiScrollView()
	{ }
}
