// Stand-in for KGF's KGFDebugGUI: the on-screen log window; it keeps whether it is shown and, while shown, lays out its window in the immediate-mode GUI.
using UnityEngine;

public class KGFDebugGUI : MonoBehaviour
{
	[System.Serializable]
	public class KGFDataDebugGUI
	{
		public bool itsVisible;
	}

	public KGFDataDebugGUI itsDataModuleGUILogger = new KGFDataDebugGUI();

	// Shown as a window of the immediate-mode GUI while visible.
	private void OnGUI()
	{
		if (itsDataModuleGUILogger.itsVisible) GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height / 2f), "KGF log");
	}
}
