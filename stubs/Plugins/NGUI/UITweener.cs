// Stand-in for NGUI's UITweener: the base of NGUI's own small tweens. It runs once over its duration
// from Update (by Time.deltaTime) and switches itself off at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	private float m_time;

	/// <summary>Where the tween stands: 0 at the start, 1 at the end.</summary>
	public float factor { get; private set; }

	/// <summary>Restarts the tween from its start; a zero duration lands on the end at once.</summary>
	protected void Restart()
	{
		m_time = 0f;
		factor = 0f;
		enabled = true;
		if (duration <= 0f)
		{
			Sample(1f, true);
		}
	}

	private void Update()
	{
		m_time += Time.deltaTime;
		Sample(duration > 0f ? Mathf.Clamp(m_time / duration, 0f, 1f) : 1f, m_time >= duration);
	}

	private void Sample(float f, bool finished)
	{
		factor = f;
		OnUpdate(f, finished);
		if (finished)
		{
			enabled = false;
		}
	}

	/// <summary>Applies the value at factor f (0..1).</summary>
	protected abstract void OnUpdate(float f, bool finished);
}
