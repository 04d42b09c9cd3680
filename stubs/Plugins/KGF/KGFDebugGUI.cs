// Stand-in for KGF's KGFDebugGUI: the on-screen log window; it keeps whether it is shown.
using UnityEngine;

public class KGFDebugGUI : MonoBehaviour
{
	[System.Serializable]
	public class KGFDataDebugGUI
	{
		public bool itsVisible;
	}

	public KGFDataDebugGUI itsDataModuleGUILogger = new KGFDataDebugGUI();
}
