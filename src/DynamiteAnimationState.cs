/*
 * Phases of the dynamite animation: drop and explode.
 */
using UnityEngine;

public enum DynamiteAnimationState
{
	DROP,
	EXPLODE,
}
