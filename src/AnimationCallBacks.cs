/*
 * Callback types for animations: one reports points with a GameResultIndex, the other passes a
 * GameObject.
 */
using UnityEngine;

public delegate void AnimCompleteCallBack(int points, GameResultIndex resultIndex);
public delegate void AnimObjectCallBack(GameObject animObject);
