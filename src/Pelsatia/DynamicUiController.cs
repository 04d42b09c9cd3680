/*
 * Per-aspect layout of one widget: each setting names an aspect ratio (or a whole orientation), a
 * property and its value. SetDynamicUi applies the settings that match the panel's aspect with the
 * PanelExtensionMethods helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsatia
{
	public class DynamicUiController : MonoBehaviour
	{
		[Serializable]
		public class Setting
		{
			public AspectRatio m_aspect = AspectRatio.DEFAULT;
			public DynamicUiControllerProperty m_property = DynamicUiControllerProperty.NONE;
			public Vector3 m_value = Vector3.zero;
		}

		/// <summary>
		/// Read in list order by SetDynamicUi.
		/// </summary>
		[SerializeField] private List<Setting> m_settings = new List<Setting>();

		/// <summary>
		/// Every matching setting is applied in list order. So if an exact-aspect setting and an
		/// orientation setting touch the same property, the one later in the list wins. A null list
		/// leaves the widget untouched.
		/// </summary>
		public void SetDynamicUi(AspectRatio aspect)
		{
			if (m_settings == null)
			{
				return;
			}

			foreach (Setting setting in m_settings)
			{
				if (setting.m_aspect == aspect || setting.m_aspect == aspect.GetOrientation())
				{
					Apply(setting);
				}
			}
		}

		private void Apply(Setting setting)
		{
			// Each property reads only some components of m_value. Position, scale and anchor use
			// x and y. Rotation, z-index and z-scale use z. Max width uses x cut to an int. A
			// property with no case here, such as NONE, does nothing.
			Vector3 v = setting.m_value;
			switch (setting.m_property)
			{
			case DynamicUiControllerProperty.POSITION:
				gameObject.Position(v.x, v.y);
				break;
			case DynamicUiControllerProperty.ROTATION:
				gameObject.Rotate(v.z);
				break;
			case DynamicUiControllerProperty.SCALE:
				gameObject.Scale(v.x, v.y);
				break;
			case DynamicUiControllerProperty.Z_INDEX:
				gameObject.SetZIndex(v.z);
				break;
			case DynamicUiControllerProperty.Z_SCALE:
				gameObject.SetZScale(v.z);
				break;
			case DynamicUiControllerProperty.ANCHOR:
				gameObject.Anchor(v.x, v.y);
				break;
			case DynamicUiControllerProperty.MAX_WIDTH:
				gameObject.SetMaxWidth((int)v.x);
				break;
			case DynamicUiControllerProperty.SCALE_LIMIT:
				// SCALE_LIMIT only shrinks x and y, each to at most the value, and keeps z.
				// Example: scale (1.2, 0.8, 1) with value (1, 1, 0) becomes (1, 0.8, 1).
				Vector3 scale = transform.localScale;
				transform.localScale = new Vector3(Mathf.Min(scale.x, v.x), Mathf.Min(scale.y, v.y), scale.z);
				break;
			}
		}
	}
}
