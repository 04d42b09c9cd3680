// Part of the HOTween stand-in (Holoville.HOTween): one callback as given, with or without extra arguments.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	internal sealed class TweenCallbackEntry
	{
		private readonly TweenDelegate.TweenCallback m_callback;
		private readonly TweenDelegate.TweenCallbackWParms m_callbackWParms;
		private readonly object[] m_parms;

		public TweenCallbackEntry(TweenDelegate.TweenCallback callback)
		{
			m_callback = callback;
		}

		public TweenCallbackEntry(TweenDelegate.TweenCallbackWParms callback, object[] parms)
		{
			m_callbackWParms = callback;
			m_parms = parms ?? new object[0];
		}

		public void Invoke(IHOTweenComponent sender)
		{
			if (m_callback != null)
			{
				m_callback();
			}
			else if (m_callbackWParms != null)
			{
				m_callbackWParms(new TweenEvent(sender, m_parms));
			}
		}
	}
}
