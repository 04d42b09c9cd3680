/*
 * Base of the plain (non-MonoBehaviour) managers: one instance per type, made on first use through
 * the public parameterless constructor, with a DebugFilter set from the level, detail and output
 * that the subclass's constructor passes on.
 */
using UnityEngine;

namespace Pelsatia
{
	public class AppManagerBase<T> where T : AppManagerBase<T>, new()
	{
		#region Singleton

		private static T s_instance = null;

		public static T instance
		{
			get
			{
				if (s_instance == null)
				{
					new T();
				}
				return s_instance;
			}
		}

		#endregion

		#region Construction

		protected DebugFilter m_debug;

		protected AppManagerBase(DebugFilter.Level level, DebugFilter.Detail detail, DebugFilter.Output output, string spacer = DebugFilter.DEFAULT_SPACER)
		{
			m_debug = new DebugFilter(this, level, detail, output, spacer);
			Register();
		}

		// the first one made is the instance; it is known before the subclass's constructor runs,
		// so a constructor that reaches its own instance gets this one and not a new one
		private void Register()
		{
			if (s_instance == null)
			{
				s_instance = (T)this;
			}
		}

		#endregion

		#region Engine Helpers

		protected static Object Instantiate(Object original)
		{
			return Object.Instantiate(original);
		}

		#endregion
	}
}
