// Stand-in for KGF's KGFConsole: the on-screen command console; it keeps whether it is shown.
using UnityEngine;

public class KGFConsole : MonoBehaviour
{
	[System.Serializable]
	public class KGFDataConsole
	{
		public bool itsVisible;
	}

	public KGFDataConsole itsDataModuleConsole = new KGFDataConsole();
}
