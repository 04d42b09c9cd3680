// Stand-in for NGUI's UICamera: the UI's event source. There is no touch screen, so the host hands it
// taps and typing: Click sends what NGUI sends for a tap (OnPress(true), OnPress(false), OnClick) to the
// object and to the generic event handler; Type fills a text field and submits it, or picks a list item.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	private static readonly List<UICamera> s_cameras = new List<UICamera>();

	/// <summary>An object that receives a copy of every event (the game counts clicks with it).</summary>
	public static GameObject genericEventHandler;
	/// <summary>The object under the last tap.</summary>
	public static GameObject hoveredObject;
	/// <summary>Screen position of the last tap.</summary>
	public static Vector2 lastTouchPosition;

	/// <summary>The camera of the first enabled UICamera.</summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera uiCamera in s_cameras)
			{
				if (uiCamera != null && uiCamera.enabled)
				{
					return uiCamera.camera;
				}
			}
			return null;
		}
	}

	private void OnEnable()
	{
		if (!s_cameras.Contains(this))
		{
			s_cameras.Add(this);
		}
	}

	private void OnDisable()
	{
		s_cameras.Remove(this);
	}

	/// <summary>A tap on the object, if a tap could reach it: it must be active, its collider (if any) on,
	/// and no UIButton on it disabled. Returns whether the events were sent.</summary>
	public static bool Click(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}
		Collider col = target.collider;
		if (col != null && !col.enabled)
		{
			return false;
		}
		UIButton button = target.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			return false;
		}
		hoveredObject = target;
		Camera cam = mainCamera;
		if (cam != null)
		{
			Vector3 screen = cam.WorldToScreenPoint(target.transform.position);
			lastTouchPosition = new Vector2(screen.x, screen.y);
		}
		else
		{
			lastTouchPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		}
		Notify(target, "OnPress", true);
		Notify(target, "OnPress", false);
		Notify(target, "OnClick", null);
		return true;
	}

	/// <summary>Typing into the object: the first active UIInput on it or under it gets the text (as if typed
	/// into an empty field) and is submitted as on Enter; without an input, an active UIPopupList there selects
	/// the item with that text, and an active UISlider takes the number (0 to 1) as the thumb dragged there.
	/// Returns whether a field, list or slider took the text.</summary>
	public static bool Type(GameObject target, string text)
	{
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}
		UIInput input = target.GetComponentInChildren<UIInput>();
		if (input != null)
		{
			input.selected = true;
			input.text = text;
			input.Submit();
			return true;
		}
		UIPopupList list = target.GetComponentInChildren<UIPopupList>();
		if (list != null && list.items.Contains(text))
		{
			list.selection = text;
			return true;
		}
		UISlider slider = target.GetComponentInChildren<UISlider>();
		float value;
		if (slider != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
		{
			slider.sliderValue = value;
			slider.ForceUpdate();
			return true;
		}
		return false;
	}

	/// <summary>Sends the message to the object, and a copy to the generic event handler.</summary>
	private static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		if (genericEventHandler != null && genericEventHandler != go)
		{
			genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}
}
