/*
 * The direction a flip animation plays: forward or backward.
 */
using UnityEngine;

public enum FlipDirection
{
	FORWARD,
	BACKWARD,
}
