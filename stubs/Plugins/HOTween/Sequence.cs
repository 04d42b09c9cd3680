// Stand-in for HOTween's Sequence (Holoville.HOTween): a timeline of tweens, intervals and callbacks.
// A new sequence waits paused until Play is called; the tweens put in it run on its clock.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		private sealed class Item
		{
			public float time;
			public ABSTweenComponent tween;
			public TweenCallbackEntry callback;
			public bool fired;
		}

		private readonly List<Item> m_items = new List<Item>();
		private float m_duration;

		public Sequence()
		{
			isPaused = true;
			HOTween.Add(this);
		}

		public override float duration { get { return m_duration; } }

		internal override float fullDuration { get { return m_duration; } }

		/// <summary>Puts the tween at the end; returns the new duration.</summary>
		public float Append(IHOTweenComponent p_twMember)
		{
			return Insert(m_duration, p_twMember);
		}

		/// <summary>Adds time with nothing in it at the end; returns the new duration.</summary>
		public float AppendInterval(float p_duration)
		{
			m_duration += p_duration;
			return m_duration;
		}

		/// <summary>Puts the tween at the given time; returns the duration.</summary>
		public float Insert(float p_time, IHOTweenComponent p_twMember)
		{
			ABSTweenComponent tween = p_twMember as ABSTweenComponent;
			if (tween == null)
			{
				return m_duration;
			}
			tween.inSequence = true;
			HOTween.Remove(tween);
			m_items.Add(new Item { time = p_time, tween = tween });
			if (p_time + tween.fullDuration > m_duration)
			{
				m_duration = p_time + tween.fullDuration;
			}
			return m_duration;
		}

		public void AppendCallback(TweenDelegate.TweenCallback p_callback)
		{
			InsertCallback(m_duration, p_callback);
		}

		public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			m_items.Add(new Item { time = p_time, callback = new TweenCallbackEntry(p_callback) });
		}

		public void InsertCallback(float p_time, TweenDelegate.TweenCallbackWParms p_callback, params object[] p_callbackParms)
		{
			m_items.Add(new Item { time = p_time, callback = new TweenCallbackEntry(p_callback, p_callbackParms) });
		}

		internal override void GoTo(float time, bool forceEnd)
		{
			elapsed = time;
			// Items run in the order of their times; items at the same time in the order they were added.
			List<Item> ordered = new List<Item>(m_items);
			for (int i = 1; i < ordered.Count; i++)
			{
				Item item = ordered[i];
				int j = i - 1;
				while (j >= 0 && ordered[j].time > item.time)
				{
					ordered[j + 1] = ordered[j];
					j--;
				}
				ordered[j + 1] = item;
			}
			foreach (Item item in ordered)
			{
				if (isKilled)
				{
					return;
				}
				float local = time - item.time;
				if (local < 0f && !forceEnd)
				{
					continue;
				}
				if (item.callback != null)
				{
					if (!item.fired)
					{
						item.fired = true;
						item.callback.Invoke(this);
					}
				}
				else if (!item.tween.isKilled && !item.tween.isComplete)
				{
					item.tween.GoTo(local, forceEnd || local >= item.tween.fullDuration);
				}
			}
			if (forceEnd || time >= m_duration)
			{
				isComplete = true;
			}
		}

		internal override bool Animates(object target)
		{
			foreach (Item item in m_items)
			{
				if (item.tween != null && item.tween.Animates(target))
				{
					return true;
				}
			}
			return false;
		}

		internal override int KillTarget(object target)
		{
			int killed = 0;
			foreach (Item item in m_items)
			{
				if (item.tween != null)
				{
					killed += item.tween.KillTarget(target);
				}
			}
			return killed;
		}
	}
}
