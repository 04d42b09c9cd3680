/*
 * Phases of the lasso animation: fail, intro, pull and outro.
 */
using UnityEngine;

public enum LassoAnimationState
{
	FAIL,
	INTRO,
	PULL,
	OUTRO,
}
