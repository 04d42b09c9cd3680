// Stand-in for the Unity engine's coroutine scheduler and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal bool m_done;
		internal object m_wait;
		internal float m_waitUntil;
		internal int m_yieldFrame;
		internal bool m_endOfFrame;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_owner = owner, m_routine = routine };
			if (routine == null) { co.m_done = true; return co; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.m_done = true;
				return co;
			}
			s_running.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || co.m_done)
			{
				Finish(co);
				return;
			}
			object y = co.m_routine.Current;
			co.m_wait = y;
			co.m_yieldFrame = Time.frameCount;
			co.m_endOfFrame = y is WaitForEndOfFrame;
			if (y is WaitForSeconds) co.m_waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_running.Remove(co);
		}

		static bool Ready(Coroutine co)
		{
			object y = co.m_wait;
			if (y is WaitForSeconds) return Time.time >= co.m_waitUntil && co.m_yieldFrame < Time.frameCount;
			if (y is Coroutine) return ((Coroutine)y).m_done;
			if (y is WWW) return ((WWW)y).isDone;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			return co.m_yieldFrame < Time.frameCount;
		}

		// Resumes the coroutines whose wait is over (after Update, or at the end of the frame).
		// A coroutine waiting for another goes on in the same pass once that one has finished.
		internal static void Resume(bool endOfFrame)
		{
			HashSet<Coroutine> resumed = new HashSet<Coroutine>();
			bool again = true;
			while (again)
			{
				again = false;
				foreach (Coroutine co in s_running.ToArray())
				{
					if (co.m_done || co.m_endOfFrame != endOfFrame || resumed.Contains(co)) continue;
					if (!Object.Alive(co.m_owner)) { Finish(co); continue; }
					if (!endOfFrame && !Ready(co)) continue;
					resumed.Add(co);
					Advance(co);
					if (co.m_done) again = true;
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_running.ToArray())
				if ((object)co.m_owner == (object)owner) Finish(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(e => (object)e.owner == (object)owner && (method == null || e.method == method));
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e) || e.due > Time.time) continue;
				if (!Object.Alive(e.owner)) { s_invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.due += e.repeat;
				else s_invokes.Remove(e);
				Messages.Invoke(e.owner, e.method, null, false);
			}
		}

		internal static void Clear()
		{
			s_running.Clear();
			s_invokes.Clear();
		}
	}
}
