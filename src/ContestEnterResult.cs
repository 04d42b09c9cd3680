/*
 * Result codes for entering a contest; NONE is the zero default.
 */
using UnityEngine;

public enum ContestEnterResult
{
	NONE,
	USER_ADDED,
	NO_EMAIL,
	ALREADY_ADDED,
}
