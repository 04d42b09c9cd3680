/*
 * Declares the parameterless callback type for a finished card UI animation.
 */
using UnityEngine;

public delegate void CardUIAnimationDone();
