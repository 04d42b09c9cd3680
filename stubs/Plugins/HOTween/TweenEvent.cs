// Stand-in for HOTween's TweenEvent (Holoville.HOTween): what a callback with parameters receives.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		private readonly IHOTweenComponent m_tween;
		private readonly object[] m_parms;

		internal TweenEvent(IHOTweenComponent tween, object[] parms)
		{
			m_tween = tween;
			m_parms = parms;
		}

		/// <summary>The tween or sequence that raised the callback.</summary>
		public IHOTweenComponent tween { get { return m_tween; } }

		/// <summary>The extra arguments given with the callback.</summary>
		public object[] parms { get { return m_parms; } }
	}
}
