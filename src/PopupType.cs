/*
 * Kinds of popup: generic or waiting.
 */
using UnityEngine;

public enum PopupType
{
	GENERIC,
	WAITING,
}
