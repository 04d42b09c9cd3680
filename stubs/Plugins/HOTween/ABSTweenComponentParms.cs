// Stand-in for HOTween's ABSTweenComponentParms (Holoville.HOTween): the base of TweenParms.
// It holds the OnComplete overload whose callback takes a TweenEvent. Keeping that overload in the base
// class lets a parameter-less anonymous method (`OnComplete(delegate { ... })`) bind: C# drops a base
// class's candidates when one declared in the derived class applies, so the TweenCallback overload of
// TweenParms wins, while lambdas and methods that take a TweenEvent still reach this one.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public abstract class ABSTweenComponentParms
	{
		internal TweenCallbackEntry onStart;
		internal TweenCallbackEntry onUpdate;
		internal TweenCallbackEntry onComplete;

		/// <summary>Calls the callback, with a TweenEvent carrying the given arguments, when the tween completes.</summary>
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onComplete = new TweenCallbackEntry(p_function, p_funcParms);
			return (TweenParms)this;
		}
	}
}
