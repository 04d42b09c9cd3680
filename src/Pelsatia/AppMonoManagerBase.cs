/*
 * Base of the MonoBehaviour managers: one instance per type, kept across scene loads. The instance
 * is the first one that wakes (or the one found in the scene, or a new object made for it when
 * none is there). A later copy that wakes, as when a scene holding the manager loads again, is
 * handed to OnDuplicateDetected, which by default destroys it.
 */
using UnityEngine;

namespace Pelsatia
{
	public abstract class AppMonoManagerBase<T> : MonoBehaviour where T : AppMonoManagerBase<T>
	{
		#region Singleton

		private static T s_instance = null;

		public static T instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = (T)FindObjectOfType(typeof(T));
					if (s_instance == null)
					{
						GameObject owner = new GameObject(typeof(T).Name);
						s_instance = owner.AddComponent<T>();
					}
				}
				return s_instance;
			}
		}

		#endregion

		#region Variables

		protected DebugFilter m_debug;
		protected bool m_isDestroyed = false;

		#endregion

		#region MonoBehaviour Lifecycle

		protected void Awake()
		{
			DebugFilter.Level level = DebugFilter.Level.WARNINGS;
			DebugFilter.Detail detail = DebugFilter.Detail.NONE;
			DebugFilter.Output output = DebugFilter.Output.LOG;
			string spacer = DebugFilter.DEFAULT_SPACER;
			OnConstruct(ref level, ref detail, ref output, ref spacer);
			m_debug = new DebugFilter(this, level, detail, output, spacer);

			if (s_instance != null && s_instance != this)
			{
				OnDuplicateDetected();
				return;
			}

			s_instance = (T)this;
			DontDestroyOnLoad(gameObject);
			OnAwake();
		}

		protected void Start()
		{
			if (!m_isDestroyed)
			{
				OnStart();
			}
		}

		#endregion

		#region Overridables

		protected virtual void OnConstruct(ref DebugFilter.Level level, ref DebugFilter.Detail detail, ref DebugFilter.Output output, ref string spacer)
		{
		}

		protected virtual void OnAwake()
		{
		}

		protected virtual void OnStart()
		{
		}

		// called on the copy that woke after the instance; by default it goes
		protected virtual void OnDuplicateDetected()
		{
			m_isDestroyed = true;
			Destroy(gameObject);
		}

		#endregion
	}
}
