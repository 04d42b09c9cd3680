/*
 * Plays a short shake-and-grow animation on a lock image when Shake is called. Awake records the
 * image's original scale and rotation and builds both tweens once. Shake restores those originals
 * before replaying, so repeated calls always start from the same pose.
 */
using UnityEngine;
using Pelsatia;
using Holoville.HOTween;

public class ShakyLock : MonoBehaviour {

	const float ROT_TIME = 0.15f;
	const float SCALE_TIME = 0.25f;
	const float TARGET_SCALE = 1.3f;

	[SerializeField]
	private UITexture m_lockTexture;
	private TweenParms m_scaleTweenParms;
	private TweenParms m_rotTweenParms;

	private Vector3 m_toRot;
	private Vector3 m_ogScale;
	private Quaternion m_ogRot;

	// Use this for initialization
	void Awake () {
		m_ogScale = m_lockTexture.transform.localScale;
		m_ogRot = m_lockTexture.transform.localRotation;
		m_toRot = new Vector3(0.0f, 0.0f, 20.0f);

		// Five Yoyo loops make the rotation swing back and forth around a 20-degree tilt on z.
		m_rotTweenParms = new TweenParms().Prop("localRotation", m_toRot);
		m_rotTweenParms.Loops(5, LoopType.Yoyo);

		Vector3 og = m_lockTexture.transform.localScale;
		// The scale target is 1.3 times the original on every axis, for example 1 becomes 1.3. Two
		// Yoyo loops bring it back.
		m_scaleTweenParms = new TweenParms().Prop("localScale", new Vector3(og.x * TARGET_SCALE, og.y * TARGET_SCALE, og.z * TARGET_SCALE));
		m_scaleTweenParms.Loops(2, LoopType.Yoyo);
	}

	public void Shake() {
		// The null check covers a call to Shake before Awake has built the tweens.
		if (m_scaleTweenParms != null && m_rotTweenParms != null) {
			HOTween.Kill(m_lockTexture.transform);

			m_lockTexture.transform.localScale = m_ogScale;
			m_lockTexture.transform.localRotation = m_ogRot;

			HOTween.To(m_lockTexture.transform, SCALE_TIME, m_scaleTweenParms);
			// From plays the rotation from the tilted value back to the current one, while the
			// scale tween runs alongside it.
			HOTween.From(m_lockTexture.transform, ROT_TIME, m_rotTweenParms);
		} else {
			Debug.LogWarning("ShakyLock not yet initialized");
		}
	}
}
