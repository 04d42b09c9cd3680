/*
 * Placard status: NONE as the zero default, then ACTIVE and USED.
 */
using UnityEngine;

/// <summary>
/// Placard status.
/// </summary>
public enum PlacardStatus
{
	NONE,
	ACTIVE,
	USED,
}
