/*
 * Stores input bindings as a ScriptableObject asset and evaluates them. Each InputActionInfo ties
 * one InputAction to keys, axis names and a threshold rule. Its key methods report whether any
 * listed key is held, pressed or released this frame, and its axis methods read Unity Input axes.
 * IsTriggeredByAxis compares the extreme axis reading against the threshold, and can debounce so
 * that it reports only the first frame past it. The button-id, controller and editor-key arrays
 * are only stored here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pelsatia {
public class InputActionData : ScriptableObject
{
	public static AppAssetInfo AssetInfo()
	{
		return new AppAssetInfo("Input", "InputActionData", AppManager.Format.SCRIPTABLE, AppManager.Variant.NONE);
	}

	public List<InputActionInfo> m_inputActionInfos = new List<InputActionInfo>();
}

[System.Serializable]
public class InputActionInfo
{
	public string m_label;
	public InputAction m_action;

	public InputActionManager.AxisThresholdType m_axisThresholdType;
	public float m_axisThreshold;
	public string[] m_axisNames;
	public KeyCode[] m_keyCodes;
	public int[] m_buttonIds;
	public OuyaButton[] m_ouyaButtonCodes;
	public OuyaAxis[] m_ouyaAxisCodes;
	public KeyCode[] m_editorKeyCodes;

	/// <summary>
	/// Holds the result from the last debounced call; non-debounced calls neither read nor update
	/// it.
	/// </summary>
	bool m_wasAxisTriggered = false;

	public bool GetActionKey(InputAction actionCode)
	{
		// Checks m_keyCodes in order and stops at the first held key; an empty array yields false.
		foreach (KeyCode code in m_keyCodes)
		{
			if (Input.GetKey(code))
			{
				return true;
			}
		}
		return false;
	}

	public bool GetActionKeyDown(InputAction actionCode)
	{
		foreach (KeyCode code in m_keyCodes)
		{
			if (Input.GetKeyDown(code))
			{
				return true;
			}
		}
		return false;
	}

	public bool GetActionKeyUp(InputAction actionCode)
	{
		foreach (KeyCode code in m_keyCodes)
		{
			if (Input.GetKeyUp(code))
			{
				return true;
			}
		}
		return false;
	}

	public float GetActionAxis(InputAction actionCode)
	{
		// Returns the first non-zero axis in listed order, not the largest. For example, readings
		// 0, -0.3 and 0.8 give -0.3.
		foreach (string aAxisName in m_axisNames)
		{
			float axisValue = Input.GetAxis(aAxisName);
			if (axisValue != 0f)
			{
				return axisValue;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Starts from 0, so under GREATER_THAN only positive readings can win and under LESS_THAN only
	/// negative ones. Readings -0.7 and 0.2 give 0.2 for GREATER_THAN and -0.7 for LESS_THAN, and
	/// NONE always gives 0.
	/// </summary>
	float GetMinMaxActionAxis(InputAction actionCode)
	{
		float axisValue = 0f;
		foreach (string aAxisName in m_axisNames)
		{
			float thisAxisValue = Input.GetAxis(aAxisName);
			if (m_axisThresholdType == InputActionManager.AxisThresholdType.GREATER_THAN)
			{
				if (axisValue < thisAxisValue)
				{
					axisValue = thisAxisValue;
				}
			}
			else if (m_axisThresholdType == InputActionManager.AxisThresholdType.LESS_THAN)
			{
				if (axisValue > thisAxisValue)
				{
					axisValue = thisAxisValue;
				}
			}
		}
		return axisValue;
	}

	public bool IsTriggeredByAxis(bool debounceable = false)
	{
		float axisValue = GetMinMaxActionAxis(m_action);
		bool isAxisTriggered = false;

		switch (m_axisThresholdType)
		{
		case InputActionManager.AxisThresholdType.LESS_THAN:
			isAxisTriggered = (axisValue < m_axisThreshold);
			break;
		case InputActionManager.AxisThresholdType.GREATER_THAN:
			isAxisTriggered = (axisValue > m_axisThreshold);
			break;
		default:
			isAxisTriggered = false;
			break;
		}

		bool returnValue = false;
		if (debounceable == true)
		{
			// True only when triggered now but not on the previous debounced call. A stick held
			// past the threshold for three frames yields true, false, false.
			returnValue = (isAxisTriggered == true) && (m_wasAxisTriggered == false);
			m_wasAxisTriggered = isAxisTriggered;
		}
		else
		{
			returnValue = isAxisTriggered;
		}
		return returnValue;
	}
}

}
