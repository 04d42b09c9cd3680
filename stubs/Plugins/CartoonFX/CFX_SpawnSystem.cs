// Stand-in for Cartoon FX's CFX_SpawnSystem: a pool of effect objects per prefab. GetNextObject hands out
// an instance of the prefab that is not in use (inactive), making a new one when all are in use.
using System.Collections.Generic;
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
	private static readonly Dictionary<GameObject, List<GameObject>> s_pools = new Dictionary<GameObject, List<GameObject>>();

	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
	{
		if (sourceObj == null)
		{
			Debug.LogError("CFX_SpawnSystem: no prefab given");
			return null;
		}
		List<GameObject> pool;
		if (!s_pools.TryGetValue(sourceObj, out pool))
		{
			pool = new List<GameObject>();
			s_pools[sourceObj] = pool;
		}
		pool.RemoveAll(o => o == null);
		GameObject next = pool.Find(o => !o.activeSelf);
		if (next == null)
		{
			next = Object.Instantiate(sourceObj) as GameObject;
			pool.Add(next);
		}
		if (activateObject)
		{
			next.SetActive(true);
		}
		return next;
	}
}
