// Stand-in for the Unity engine's immediate-mode GUI (debug overlays): nothing is drawn, but the controls that
// the OnGUI pass of a frame lays out are kept as a list of text lines (EngineHost.GuiText), and the input
// device can press a button by its text or type into the text area that follows a label; the press or the
// text is taken by the next OnGUI pass, as a tap is in Unity.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public class GUISkin : Object
	{
		readonly GUIStyle m_label = new GUIStyle();
		public GUIStyle label { get { return m_label; } }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		static readonly GUISkin s_skin = new GUISkin();
		static List<string> s_drawing = new List<string>();
		static List<string> s_drawn = new List<string>();
		static string s_press;
		static string s_typeAfter, s_typeText;
		static string s_lastLabel;

		public static GUISkin skin { get { return s_skin; } }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static void Label(Rect position, string text) { Labelled(text); }

		internal static void BeginFrame() { s_drawing = new List<string>(); s_lastLabel = null; }

		internal static void EndFrame()
		{
			s_drawn = s_drawing;
			s_press = null;
			s_typeAfter = null;
		}

		internal static string Text()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string line in s_drawn) sb.Append("[gui] ").Append(line.Replace("\n", "\\n")).Append('\n');
			return sb.ToString();
		}

		// A button of the last frame whose text, or the first line of it, is the given text.
		internal static bool Press(string text)
		{
			foreach (string line in s_drawn)
				if (line.StartsWith("button ") && Matches(line.Substring(7), text)) { s_press = text; return true; }
			return false;
		}

		internal static bool Type(string label, string text)
		{
			foreach (string line in s_drawn)
				if (line == "label " + label) { s_typeAfter = label; s_typeText = text; return true; }
			return false;
		}

		static bool Matches(string button, string text)
		{
			return button == text || button.Split('\n')[0] == text;
		}

		internal static bool Pressed(string text)
		{
			s_drawing.Add("button " + text);
			if (s_press == null || !Matches(text, s_press)) return false;
			s_press = null;
			return true;
		}

		internal static void Labelled(string text)
		{
			s_drawing.Add("label " + text);
			s_lastLabel = text;
		}

		internal static string TextArea(string text)
		{
			if (s_typeAfter != null && s_typeAfter == s_lastLabel) { text = s_typeText; s_typeAfter = null; }
			s_drawing.Add("text " + text);
			return text;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Labelled(text); }
		public static void Space(float pixels) { }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.TextArea(text); }
	}
}
