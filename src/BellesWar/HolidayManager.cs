/*
 * Holiday replacement panels. Initialize reads the HolidayConfig; while the holiday is active,
 * GetPanel answers the holiday version of a panel prefab (Resources Prefabs/UIPanels/Holiday/<name>)
 * so that PanelManager instantiates it in place of the normal one. Before Initialize, or with the
 * holiday inactive, or with no holiday version of that panel, GetPanel answers null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pelsatia;

namespace BellesWar
{
	public class HolidayManager
	{
		private const string HOLIDAY_PANEL_ROOT = PanelManager.PREFAB_PATH_ROOT + "Holiday/";

		private static HolidayManager s_instance = null;

		private bool m_isActive = false;
		private Dictionary<string, GameObject> m_panels = new Dictionary<string, GameObject>();

		public static HolidayManager instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new HolidayManager();
				}
				return s_instance;
			}
		}

		public bool isActive { get { return m_isActive; } }

		#region Initialization
		public void Initialize(CoroutineTracker tracker)
		{
			CoroutineManager.instance.AddCoroutineCallback(tracker, null, 0, new CoroutineManager.Iterator(LoadHolidayConfig));
		}

		private IEnumerator LoadHolidayConfig(CoroutineIterator iterator)
		{
			HolidayConfig config = ConfigManager.instance.GetConfig<HolidayConfig>(HolidayConfig.AssetInfo());
			m_isActive = (config != null && config.m_isActive);
			m_panels.Clear();
			Debug.Log("HolidayManager|Initialize|Holiday " + (m_isActive ? "active" : "inactive"));
			yield return null;
		}
		#endregion

		#region Panels
		public GameObject GetPanel(string prefabName)
		{
			if (!m_isActive || string.IsNullOrEmpty(prefabName))
			{
				return null;
			}

			GameObject prefab;
			if (!m_panels.TryGetValue(prefabName, out prefab))
			{
				// a miss is remembered too, so each panel name is looked up once
				prefab = Resources.Load(HOLIDAY_PANEL_ROOT + prefabName) as GameObject;
				m_panels.Add(prefabName, prefab);
			}
			return prefab;
		}
		#endregion
	}
}
