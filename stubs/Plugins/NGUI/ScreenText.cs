// Stands in for NGUI's renderer: a text picture of the screen. Every active object under the UI roots
// (root objects that hold NGUI components), one line each, indented two spaces per level, with what it
// shows: label text, sprite name, texture name, input text, slider value, list selection, and whether
// a button is disabled or a widget or panel fully transparent.
using System.Text;
using UnityEngine;

public static class ScreenText
{
	public static string Render()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in EngineHost.Roots())
		{
			if (root != null && root.activeInHierarchy && IsUiRoot(root))
			{
				Write(sb, root.transform, 0);
			}
		}
		return sb.ToString();
	}

	private static bool IsUiRoot(GameObject root)
	{
		return root.GetComponentsInChildren<UIWidget>().Length > 0
			|| root.GetComponentsInChildren<UIPanel>().Length > 0
			|| root.GetComponentsInChildren<UIAnchor>().Length > 0
			|| root.GetComponentsInChildren<UICamera>().Length > 0;
	}

	private static void Write(StringBuilder sb, Transform t, int depth)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf)
		{
			return;
		}
		sb.Append(' ', depth * 2).Append(go.name);
		Describe(sb, go);
		sb.Append('\n');
		foreach (Transform child in t)
		{
			Write(sb, child, depth + 1);
		}
	}

	private static void Describe(StringBuilder sb, GameObject go)
	{
		foreach (UIWidget widget in go.GetComponents<UIWidget>())
		{
			if (!widget.enabled)
			{
				continue;
			}
			UILabel label = widget as UILabel;
			UISprite sprite = widget as UISprite;
			if (label != null)
			{
				sb.Append(" label ").Append(Quote(label.text));
			}
			else if (sprite != null)
			{
				sb.Append(" sprite ").Append(Quote(sprite.spriteName));
			}
			else if (widget.mainTexture != null)
			{
				sb.Append(" texture ").Append(Quote(widget.mainTexture.name));
			}
			if (widget.alpha <= 0f)
			{
				sb.Append(" [transparent]");
			}
		}
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null && panel.enabled && panel.alpha <= 0f)
		{
			sb.Append(" [transparent]");
		}
		UIInput input = go.GetComponent<UIInput>();
		if (input != null)
		{
			sb.Append(" input ").Append(Quote(input.text));
		}
		UISlider slider = go.GetComponent<UISlider>();
		if (slider != null)
		{
			sb.Append(" slider ").Append(slider.sliderValue.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		}
		UIPopupList list = go.GetComponent<UIPopupList>();
		if (list != null)
		{
			sb.Append(" list ").Append(Quote(list.selection));
		}
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			sb.Append(" [disabled]");
		}
	}

	private static string Quote(string s)
	{
		return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "") + "\"";
	}
}
