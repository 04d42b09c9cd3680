// Stand-in for KGF's KGFConsole: the on-screen command console; it keeps whether it is shown and, while shown, lays out its window in the immediate-mode GUI.
using UnityEngine;

public class KGFConsole : MonoBehaviour
{
	[System.Serializable]
	public class KGFDataConsole
	{
		public bool itsVisible;
	}

	public KGFDataConsole itsDataModuleConsole = new KGFDataConsole();

	// Shown as a window of the immediate-mode GUI while visible.
	private void OnGUI()
	{
		if (itsDataModuleConsole.itsVisible) GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height / 2f), "KGF console");
	}
}
