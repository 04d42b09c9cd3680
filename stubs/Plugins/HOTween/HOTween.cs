// Stand-in for HOTween's static entry point (Holoville.HOTween.HOTween): makes tweens and runs every
// live tween and sequence once a frame, on the engine's frameStarted, by the frame's Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		/// <summary>The ease of a tween whose parameters name none.</summary>
		public const EaseType defEaseType = EaseType.EaseOutQuad;

		private static readonly List<ABSTweenComponent> s_running = new List<ABSTweenComponent>();

		/// <summary>Tweens the target's named property or field from its current value to p_endVal.</summary>
		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		/// <summary>Tweens the target's properties from their current values to those in p_parms.</summary>
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return Make(p_target, TweenType.To, p_duration, p_parms);
		}

		/// <summary>Sets the target's named property or field to p_fromVal and tweens it back to its current value.</summary>
		public static Tweener From(object p_target, float p_duration, string p_propName, object p_fromVal)
		{
			return From(p_target, p_duration, new TweenParms().Prop(p_propName, p_fromVal));
		}

		/// <summary>Sets the target's properties to the values in p_parms and tweens them back to their current values.</summary>
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			return Make(p_target, TweenType.From, p_duration, p_parms);
		}

		/// <summary>Kills every tween of the target, also inside sequences; returns how many.</summary>
		public static int Kill(object p_target)
		{
			int killed = 0;
			foreach (ABSTweenComponent component in s_running.ToArray())
			{
				killed += component.KillTarget(p_target);
			}
			return killed;
		}

		private static Tweener Make(object target, TweenType type, float duration, TweenParms parms)
		{
			if (target == null)
			{
				throw new ArgumentNullException("p_target");
			}
			Tweener tweener = new Tweener(target, type, duration, parms ?? new TweenParms());
			Add(tweener);
			return tweener;
		}

		internal static void Add(ABSTweenComponent component)
		{
			if (!s_running.Contains(component))
			{
				s_running.Add(component);
			}
			// Subscribing again after removing keeps one subscription, also after EngineHost.Reset.
			EngineHost.frameStarted -= Update;
			EngineHost.frameStarted += Update;
		}

		internal static void Remove(ABSTweenComponent component)
		{
			s_running.Remove(component);
		}

		private static void Update()
		{
			float deltaTime = Time.deltaTime;
			foreach (ABSTweenComponent component in s_running.ToArray())
			{
				if (!component.isKilled && !component.isComplete)
				{
					try
					{
						component.Advance(deltaTime);
					}
					catch (Exception e)
					{
						Debug.LogError("HOTween: a tween failed: " + e);
						component.Kill();
					}
				}
				if (component.isKilled || component.isComplete)
				{
					s_running.Remove(component);
				}
			}
		}
	}
}
