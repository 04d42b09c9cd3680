/*
 * Bundlable data that holds an array of prefab GameObjects.
 */
using UnityEngine;

public class AddonData : BundlableData
{
	// -------------------------------------------------------------------------

	public GameObject[] m_prefabs = null;
}
