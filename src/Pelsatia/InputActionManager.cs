/*
 * Singleton front end for input actions. Initialize loads the InputActionData asset through
 * AppManager and indexes its entries by action, and each query then forwards to the matching
 * InputActionInfo. An action with no entry logs a warning through the inherited m_debug filter and
 * returns false or 0. Initialize must run before any query because the dictionary starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pelsatia {
public class InputActionManager : AppManagerBase<InputActionManager>
{
	public const string FEATURE = "Input";

	/// <summary>
	/// With WARNINGS and FUNCTION detail, missing-action warnings pass with class and method
	/// prefixes. UI_LOG includes the LOG bit, so they reach the console.
	/// </summary>
	private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
	private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
	private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

	public enum AxisThresholdType
	{
		NONE = 0,
		GREATER_THAN,
		LESS_THAN,
	}

	private Dictionary<InputAction, InputActionInfo> m_inputActionDict = new Dictionary<InputAction, InputActionInfo>();

	public InputActionManager() : base(DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT) {}

	public void Initialize()
	{
		InputActionData inputActionData = AppManagerBase<AppManager>.instance.LoadScriptableResource<InputActionData>(InputActionData.AssetInfo());
		foreach (InputActionInfo inputActionInfo in inputActionData.m_inputActionInfos)
		{
			// Add throws ArgumentException on a duplicate key, so each action may appear only once
			// in the asset, and a second Initialize call throws.
			m_inputActionDict.Add(inputActionInfo.m_action, inputActionInfo);
		}
	}

	public bool GetActionKey(InputAction action)
	{
		if (m_inputActionDict.ContainsKey(action))
		{
			InputActionInfo getActionInfo = m_inputActionDict[action];
			return getActionInfo.GetActionKey(action);
		}
		else
		{
			m_debug.LogWarning("InputAction:" + action.ToString() + " does not exist!");
		}
		return false;
	}

	public bool GetActionKeyDown(InputAction action)
	{
		if (m_inputActionDict.ContainsKey(action))
		{
			InputActionInfo getActionInfo = m_inputActionDict[action];
			return getActionInfo.GetActionKeyDown(action);
		}
		else
		{
			m_debug.LogWarning("InputAction:" + action.ToString() + " does not exist!");
		}
		return false;
	}

	public bool GetActionKeyUp(InputAction action)
	{
		if (m_inputActionDict.ContainsKey(action))
		{
			InputActionInfo getActionInfo = m_inputActionDict[action];
			return getActionInfo.GetActionKeyUp(action);
		}
		else
		{
			m_debug.LogWarning("InputAction:" + action.ToString() + " does not exist!");
		}
		return false;
	}

	/// <summary>
	/// Returns the raw reading of the first non-zero axis, whereas GetActionAxis returns the
	/// threshold test.
	/// </summary>
	public float GetActionAxisAmount(InputAction action)
	{
		if (m_inputActionDict.ContainsKey(action))
		{
			InputActionInfo getActionInfo = m_inputActionDict[action];
			return getActionInfo.GetActionAxis(action);
		}
		else
		{
			m_debug.LogWarning("InputAction:" + action.ToString() + " does not exist!");
		}
		return 0f;
	}

	public bool GetActionAxis(InputAction action)
	{
		if (m_inputActionDict.ContainsKey(action))
		{
			InputActionInfo getActionInfo = m_inputActionDict[action];
			// Not debounced, so this stays true on every frame the axis remains past the
			// threshold.
			return getActionInfo.IsTriggeredByAxis();
		}
		else
		{
			m_debug.LogWarning("InputAction:" + action.ToString() + " does not exist!");
		}
		return false;
	}

	public bool GetActionAxisTriggered(InputAction action)
	{
		if (m_inputActionDict.ContainsKey(action))
		{
			InputActionInfo getActionInfo = m_inputActionDict[action];
			// Debounced, so this is true only on the first frame past the threshold; the state
			// lives in the InputActionInfo entry for this action.
			return getActionInfo.IsTriggeredByAxis(true);
		}
		else
		{
			m_debug.LogWarning("InputAction:" + action.ToString() + " does not exist!");
		}
		return false;
	}
}

}
