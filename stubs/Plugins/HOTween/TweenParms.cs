// Stand-in for HOTween's TweenParms (Holoville.HOTween): what a tween animates and how.
// A TweenParms may be reused for several tweens; each tween copies what it holds when it is made.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms : ABSTweenComponentParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal float delay;
		internal EaseType easeType = HOTween.defEaseType;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;

		/// <summary>Adds a property or field of the target to animate to (or, for From, from) the given value.</summary>
		public TweenParms Prop(string p_propName, object p_endVal)
		{
			props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
			return this;
		}

		/// <summary>Forgets the properties added so far and adds this one.</summary>
		public TweenParms NewProp(string p_propName, object p_endVal)
		{
			props.Clear();
			return Prop(p_propName, p_endVal);
		}

		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		/// <summary>Number of loops (-1: for ever) and how the loops after the first run.</summary>
		public TweenParms Loops(int p_loops, LoopType p_loopType)
		{
			loops = p_loops;
			loopType = p_loopType;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
		{
			onStart = new TweenCallbackEntry(p_function);
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
		{
			onUpdate = new TweenCallbackEntry(p_function);
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = new TweenCallbackEntry(p_function);
			return this;
		}
	}
}
