// Stand-in for HOTween's Tweener (Holoville.HOTween): animates named properties or fields of one target
// over its duration with its ease, loops and callbacks.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		private readonly object m_target;
		private TweenType m_type;
		private float m_duration;
		private float m_delay;
		private EaseType m_ease;
		private int m_loops;
		private LoopType m_loopType;
		private TweenCallbackEntry m_onStart;
		private TweenCallbackEntry m_onUpdate;
		private TweenCallbackEntry m_onComplete;
		private List<TweenProperty> m_properties;
		private bool m_started;

		internal Tweener(object target, TweenType type, float duration, TweenParms parms)
		{
			m_target = target;
			Setup(type, duration, parms);
		}

		/// <summary>The object whose properties this tween animates.</summary>
		internal object target { get { return m_target; } }

		public override float duration { get { return m_duration; } }

		internal override float fullDuration
		{
			get { return m_delay + (m_loops > 0 ? m_duration * m_loops : m_duration); }
		}

		/// <summary>Starts this tween again on the same target, with a new duration and new parameters.</summary>
		public void ResetAndChangeParms(TweenType p_tweenType, float p_newDuration, TweenParms p_newParms)
		{
			isKilled = false;
			isComplete = false;
			Setup(p_tweenType, p_newDuration, p_newParms);
			if (!inSequence)
			{
				HOTween.Add(this);
			}
		}

		private void Setup(TweenType type, float duration, TweenParms parms)
		{
			m_type = type;
			m_duration = Math.Max(0f, duration);
			m_delay = parms.delay;
			m_ease = parms.easeType;
			m_loops = parms.loops == 0 ? 1 : (parms.loops < 0 ? -1 : parms.loops);
			m_loopType = parms.loopType;
			m_onStart = parms.onStart;
			m_onUpdate = parms.onUpdate;
			m_onComplete = parms.onComplete;
			elapsed = 0f;
			m_started = false;
			m_properties = new List<TweenProperty>();
			foreach (KeyValuePair<string, object> prop in parms.props)
			{
				TweenProperty property = new TweenProperty(m_target, prop.Key, prop.Value);
				if (property.isValid)
				{
					m_properties.Add(property);
				}
			}
			if (m_type == TweenType.From)
			{
				// A From tween shows its start value at once, before its delay.
				foreach (TweenProperty property in m_properties)
				{
					property.StartFrom();
				}
			}
		}

		internal override void GoTo(float time, bool forceEnd)
		{
			if (targetDestroyed)
			{
				// The target is gone (its scene was unloaded or it was destroyed): the tween dies with it.
				Kill();
				return;
			}
			elapsed = time;
			float local = time - m_delay;
			if (local < 0f && !forceEnd)
			{
				return;
			}
			if (!m_started)
			{
				m_started = true;
				if (m_type == TweenType.To)
				{
					foreach (TweenProperty property in m_properties)
					{
						property.StartTo();
					}
				}
				if (m_onStart != null)
				{
					m_onStart.Invoke(this);
				}
			}
			bool ends = forceEnd || (m_loops > 0 && local >= m_duration * m_loops);
			int loop;
			float fraction;
			if (ends)
			{
				loop = m_loops > 0 ? m_loops - 1 : (m_duration > 0f ? (int)(Math.Max(0f, local) / m_duration) : 0);
				fraction = 1f;
			}
			else if (m_duration <= 0f)
			{
				loop = 0;
				fraction = 1f;
			}
			else
			{
				loop = (int)(local / m_duration);
				fraction = (local - loop * m_duration) / m_duration;
			}
			float position = Position(loop, fraction);
			foreach (TweenProperty property in m_properties)
			{
				property.Apply(position);
			}
			if (m_onUpdate != null)
			{
				m_onUpdate.Invoke(this);
			}
			if (ends)
			{
				isComplete = true;
				if (m_onComplete != null)
				{
					m_onComplete.Invoke(this);
				}
			}
		}

		// Where the value stands (0: start, 1: end) in the given loop at the given fraction of it.
		private float Position(int loop, float fraction)
		{
			bool backwards = loop % 2 == 1;
			switch (m_loopType)
			{
				case LoopType.Yoyo:
					return backwards ? Ease.Apply(m_ease, 1f - fraction) : Ease.Apply(m_ease, fraction);
				case LoopType.YoyoInverse:
					return backwards ? 1f - Ease.Apply(m_ease, fraction) : Ease.Apply(m_ease, fraction);
				case LoopType.Incremental:
					return loop + Ease.Apply(m_ease, fraction);
				default:
					return Ease.Apply(m_ease, fraction);
			}
		}

		internal override bool Animates(object target)
		{
			return Equals(m_target, target);
		}

		internal override int KillTarget(object target)
		{
			if (!isKilled && Animates(target))
			{
				Kill();
				return 1;
			}
			return 0;
		}

		/// <summary>True once the target (a Unity object) has been destroyed.</summary>
		internal bool targetDestroyed
		{
			get
			{
				UnityEngine.Object unityObject = m_target as UnityEngine.Object;
				return !ReferenceEquals(unityObject, null) && unityObject == null;
			}
		}
	}
}
