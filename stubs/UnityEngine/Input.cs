// Stand-in for the Unity engine's Input: keys come from EngineHost.PressKey; a touch comes from EngineHost.Tap (one
// finger in the middle of the screen, phase Began, for one frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static bool s_tapped;
		static Touch[] s_touches = new Touch[0];

		internal static void Press(KeyCode key) { s_pressed.Add(key); }
		internal static void Tap() { s_tapped = true; }

		// Keys pressed since the last frame are down during this frame and up during the next.
		internal static void NextFrame()
		{
			s_up.Clear();
			s_up.UnionWith(s_down);
			s_down.Clear();
			s_down.UnionWith(s_pressed);
			s_pressed.Clear();
			s_touches = s_tapped ? new[] { new Touch { position = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), phase = TouchPhase.Began } } : new Touch[0];
			s_tapped = false;
		}

		internal static void Clear()
		{
			s_pressed.Clear();
			s_down.Clear();
			s_up.Clear();
			s_tapped = false;
			s_touches = new Touch[0];
		}

		/// <summary>
		/// True only in the frame after the press, the same as GetKeyDown; Unity's GetKey stays
		/// true for every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		/// <summary>
		/// Always 0 for any name; Unity returns the axis value and throws an ArgumentException for
		/// an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_touches[index];
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
		JoystickButton18, JoystickButton19
	}
}
