/*
 * Runs the Iterators it is handed as coroutines on its own object. Each run gets a record that is
 * its CoroutineInterface and CoroutineIterator: the start parameter, the state (IN_PROGRESS until
 * it ends; CheckCancel and CheckTimeout turn it to CANCELLED or TIMEOUT when they answer true,
 * SetFailure and SetException to FAILED), the elapsed milliseconds and the timeout (0 = none).
 * The routine itself decides to stop when a check answers true; an exception thrown by it ends it
 * as FAILED. Elapsed time is the lesser of the frame clock and the wall clock, so that a timeout
 * neither fires early while frames run faster than real time nor late while they run slower. A run is counted in its tracker, and in the nested counts of that tracker's parents,
 * from its start until its callback has run.
 */
using System;
using System.Collections;
using UnityEngine;
using Pelsatia;

public class CoroutineManager : AppMonoManagerBase<CoroutineManager>
{
	#region Types

	public delegate void Callback(CoroutineInterface routine);
	public delegate IEnumerator Iterator(CoroutineIterator iterator);

	public enum LogLevel
	{
		NONE,		// only exceptions thrown by a run are logged
	}

	// counts the runs started with it; nested counts add those of its child trackers
	private class Tracker : CoroutineTracker
	{
		private Tracker m_parent;
		private Tracker m_childTracker;
		private LogLevel m_logLevel;
		private int m_added;
		private int m_remaining;
		private int m_nestedAdded;
		private int m_nestedRemaining;

		public Tracker(Tracker parent, LogLevel logLevel)
		{
			m_parent = parent;
			m_logLevel = logLevel;
		}

		public bool isBusy { get { return m_nestedRemaining > 0; } }
		public int added { get { return m_added; } }
		public int remaining { get { return m_remaining; } }
		public int nestedAdded { get { return m_nestedAdded; } }
		public int nestedRemaining { get { return m_nestedRemaining; } }
		public CoroutineTracker childTracker { get { return m_childTracker; } }
		public LogLevel logLevel { get { return m_logLevel; } }

		public Tracker CreateChild()
		{
			m_childTracker = new Tracker(this, m_logLevel);
			return m_childTracker;
		}

		public void RoutineStarted()
		{
			m_added++;
			m_remaining++;
			for (Tracker tracker = this; tracker != null; tracker = tracker.m_parent)
			{
				tracker.m_nestedAdded++;
				tracker.m_nestedRemaining++;
			}
		}

		public void RoutineEnded()
		{
			m_remaining--;
			for (Tracker tracker = this; tracker != null; tracker = tracker.m_parent)
			{
				tracker.m_nestedRemaining--;
			}
		}
	}

	// one run of an Iterator
	private class Routine : CoroutineIterator
	{
		private Coroutine m_coroutine;
		private object m_parameter;
		private CoroutineState m_state = CoroutineState.IN_PROGRESS;
		private Exception m_exception;
		private Tracker m_tracker;
		private Tracker m_childTracker;
		private int m_msTimeout;
		private float m_startTime;
		private System.Diagnostics.Stopwatch m_wallClock = System.Diagnostics.Stopwatch.StartNew();
		private int m_msElapsed;
		private bool m_ended;
		private bool m_cancelRequested;

		public Routine(Tracker tracker, object parameter, int msTimeout)
		{
			m_tracker = tracker;
			m_parameter = parameter;
			m_msTimeout = msTimeout;
			m_startTime = Time.realtimeSinceStartup;
		}

		public Coroutine coroutine { get { return m_coroutine; } set { m_coroutine = value; } }
		public object parameter { get { return m_parameter; } }
		public CoroutineState state { get { return m_state; } }
		public Exception exception { get { return m_exception; } }
		public CoroutineTracker tracker { get { return m_tracker; } }
		public Tracker ownTracker { get { return m_tracker; } }
		public LogLevel trackerLogLevel { get { return m_tracker.logLevel; } }
		public bool completed { get { return m_state != CoroutineState.IN_PROGRESS; } }
		public bool failed { get { return m_state != CoroutineState.IN_PROGRESS && m_state != CoroutineState.SUCCEEDED; } }

		public int msElapsed
		{
			get
			{
				if (m_ended)
				{
					return m_msElapsed;
				}
				int msFrames = (int)((Time.realtimeSinceStartup - m_startTime) * 1000f);
				return Math.Min(msFrames, (int)m_wallClock.ElapsedMilliseconds);
			}
		}

		// a tracker for the runs this one starts, nested in this one's tracker
		public CoroutineTracker childOrNewTracker
		{
			get
			{
				if (m_childTracker == null)
				{
					m_childTracker = m_tracker.CreateChild();
				}
				return m_childTracker;
			}
		}

		public void RequestCancel()
		{
			m_cancelRequested = true;
		}

		public bool CheckCancel()
		{
			if (m_cancelRequested)
			{
				SetState(CoroutineState.CANCELLED);
				return true;
			}
			return false;
		}

		public bool CheckTimeout()
		{
			if (m_msTimeout > 0 && msElapsed >= m_msTimeout)
			{
				SetState(CoroutineState.TIMEOUT);
				return true;
			}
			return false;
		}

		public void SetFailure()
		{
			SetState(CoroutineState.FAILED);
		}

		public void SetException(Exception e)
		{
			m_exception = e;
			SetState(CoroutineState.FAILED);
		}

		// the end: a run that was asked to cancel and didn't say otherwise is CANCELLED
		public void End()
		{
			m_msElapsed = msElapsed;
			m_ended = true;
			SetState(m_cancelRequested ? CoroutineState.CANCELLED : CoroutineState.SUCCEEDED);
		}

		// the first state other than IN_PROGRESS stays
		private void SetState(CoroutineState state)
		{
			if (m_state == CoroutineState.IN_PROGRESS)
			{
				m_state = state;
			}
		}
	}

	#endregion

	#region Public Methods

	public CoroutineTracker CreateTracker(LogLevel level = LogLevel.NONE)
	{
		return new Tracker(null, level);
	}

	public CoroutineInterface AddCoroutine(CoroutineTracker tracker, object parameter, int msTimeout, Iterator iterator)
	{
		return AddCoroutineCallback(tracker, parameter, msTimeout, iterator, null);
	}

	public CoroutineInterface AddCoroutine(CoroutineTracker tracker, object parameter, Iterator iterator)
	{
		return AddCoroutineCallback(tracker, parameter, 0, iterator, null);
	}

	public CoroutineInterface AddCoroutineCallback(CoroutineTracker tracker, object parameter, Iterator iterator, Callback callback)
	{
		return AddCoroutineCallback(tracker, parameter, 0, iterator, callback);
	}

	public CoroutineInterface AddCoroutineCallback(CoroutineTracker tracker, object parameter, int msTimeout, Iterator iterator, Callback callback = null)
	{
		// a run without a tracker (or with one from elsewhere) gets a tracker of its own
		Tracker owner = tracker as Tracker;
		if (owner == null)
		{
			owner = new Tracker(null, LogLevel.NONE);
		}

		Routine routine = new Routine(owner, parameter, msTimeout);
		owner.RoutineStarted();
		routine.coroutine = StartCoroutine(Run(routine, iterator, callback));
		return routine;
	}

	#endregion

	#region Private Methods

	// steps the routine's enumerator, so that an exception in it ends the run instead of the loop
	private IEnumerator Run(Routine routine, Iterator iterator, Callback callback)
	{
		string name = iterator.Method.Name;
		IEnumerator steps = null;
		try
		{
			steps = iterator(routine);
		}
		catch (Exception e)
		{
			routine.SetException(e);
		}

		while (steps != null)
		{
			object current;
			try
			{
				if (!steps.MoveNext())
				{
					break;
				}
				current = steps.Current;
			}
			catch (Exception e)
			{
				routine.SetException(e);
				break;
			}
			yield return current;
		}

		routine.End();
		if (routine.exception != null)
		{
			Debug.LogError("Coroutine " + name + " threw: " + routine.exception);
		}

		// the run counts as busy until its callback, which may start the next runs, is done
		try
		{
			if (callback != null)
			{
				callback(routine);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Coroutine " + name + " callback threw: " + e);
		}
		finally
		{
			routine.ownTracker.RoutineEnded();
		}
	}

	#endregion
}
