/*
 * Exposes one tracked coroutine's Unity Coroutine, start parameter, CoroutineState, exception,
 * elapsed milliseconds and owning tracker. CoroutineState starts at IN_PROGRESS, its zero value.
 * CoroutineIterator builds on this read-only view with CheckCancel and CheckTimeout, which return
 * a bool, and with SetFailure and SetException, which mark the coroutine as failed.
 */
using UnityEngine;
using System;


public enum CoroutineState
{
	IN_PROGRESS,
	SUCCEEDED,
	FAILED,
	CANCELLED,
	TIMEOUT,
}


// private members of the coroutine struct
public interface CoroutineInterface
{
	Coroutine coroutine 		{ get; }	// coroutine that started it (null for un-used)
	object parameter 		{ get; }	// parameter object used at start (null if unspecified)
	CoroutineState state		{ get; }	// completion state
	Exception exception 		{ get; }	// an exception if an error
	CoroutineTracker tracker 	{ get; }	// this coroutine tracker
	CoroutineTracker childOrNewTracker { get; }	// current tracker or creates if needed
	CoroutineManager.LogLevel trackerLogLevel { get; }	// tracker log level (config at start)
	int msElapsed 			{ get; }	// time since start until complete (ms)
	bool completed 			{ get; }	// state complete
	bool failed 			{ get; }	// state failed
	
	// the originator of the coroutine would call this to cancel
	void RequestCancel();
}


public interface CoroutineIterator : CoroutineInterface
{
	bool CheckCancel();
	bool CheckTimeout();
	
	void SetFailure();
	void SetException(Exception e);
}
