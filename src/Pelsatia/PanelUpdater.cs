/*
 * Sits beside the PanelManager and watches the screen: when the aspect ratio changes it raises
 * OnAspectRatioChange, to which the PanelManager adds each panel's layout method.
 */
using System;
using UnityEngine;

namespace Pelsatia
{
	public class PanelUpdater : MonoBehaviour
	{
		public event Action<AspectRatio> OnAspectRatioChange;

		private AspectRatio m_aspect;

		private void Start()
		{
			m_aspect = PanelManager.GetAspectRatio();
		}

		private void Update()
		{
			AspectRatio aspect = PanelManager.GetAspectRatio();
			if (aspect != m_aspect)
			{
				m_aspect = aspect;
				if (OnAspectRatioChange != null)
				{
					OnAspectRatioChange(aspect);
				}
			}
		}
	}
}
