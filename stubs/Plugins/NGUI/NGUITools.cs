// Stand-in for NGUITools: NGUI's helpers for making, showing and destroying UI objects and playing UI sounds.
using UnityEngine;

public static class NGUITools
{
	private static float s_soundVolume = 1f;
	private static AudioSource s_soundSource;

	/// <summary>Volume of the UI sounds (0 mutes them).</summary>
	public static float soundVolume
	{
		get { return s_soundVolume; }
		set { s_soundVolume = Mathf.Clamp(value, 0f, 1f); }
	}

	/// <summary>Copies the prefab under the parent, at the parent's origin with no rotation and unit scale.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}

	/// <summary>Destroys the object at the end of the frame; a GameObject leaves its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
		{
			Object.DestroyImmediate(obj);
		}
	}

	/// <summary>Whether the object exists and is active in the hierarchy.</summary>
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Activates or deactivates the object. Activating an object none of whose children is active
	/// activates the children too (all the way down), as NGUI does for prefabs stored with inactive children.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
		{
			return;
		}
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	private static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		foreach (Transform child in t)
		{
			if (child.gameObject.activeSelf)
			{
				return;
			}
		}
		foreach (Transform child in t)
		{
			Activate(child);
		}
	}

	/// <summary>Tells the widgets under the object that their parent changed (NGUI then rebuilds them).</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>())
		{
			widget.MarkAsChanged();
		}
	}

	/// <summary>Plays the clip once at the given volume (scaled by soundVolume) and pitch on the UI's sound source.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= s_soundVolume;
		if (clip == null || volume <= 0.01f)
		{
			return null;
		}
		if (s_soundSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			s_soundSource = go.AddComponent<AudioSource>();
		}
		s_soundSource.pitch = pitch;
		s_soundSource.volume = volume;
		s_soundSource.PlayOneShot(clip);
		return s_soundSource;
	}
}
