// Stand-in for NGUI's SpringPanel: moves a panel's object towards a target local position, quickly at
// first and slower as it nears it, then calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Starts (or retargets) the spring of the object towards pos; strength is how fast it closes in.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null)
		{
			spring = go.AddComponent<SpringPanel>();
		}
		spring.target = pos;
		spring.strength = strength;
		spring.onFinished = null;
		spring.enabled = true;
		return spring;
	}

	private void Update()
	{
		Vector3 position = transform.localPosition;
		// Each frame closes the same share of the remaining distance, whatever the frame length.
		float share = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 next = position + (target - position) * share;
		Vector3 left = target - next;
		bool arrived = left.x * left.x + left.y * left.y + left.z * left.z < 0.0001f;
		transform.localPosition = arrived ? target : next;
		if (arrived)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
