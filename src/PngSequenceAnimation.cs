/*
 * Shows and hides a one-off sprite animation on this object: enabling spawns the serialized prefab
 * as a child at this object's position and plays the configured audio group, and disabling
 * destroys the spawned instance.
 */
using UnityEngine;
using Pelsatia;
using DeckManager = BellesWar.DeckManager;
using BellesWar;

public class PngSequenceAnimation : MonoBehaviour
{
	[SerializeField]
	private GameObject				m_pngAnimationPrefab;
	[SerializeField]
	private AudioClipGroupName m_audioClipGroupName;

	// Local variables
	private SpriteRenderer			m_pngAnimation;

	public void HandleAnimation(bool isEnabled)
	{
		if(isEnabled)
		{
			// Instantiate the req'd animation instance
			m_pngAnimation = NGUITools.AddChild(gameObject, m_pngAnimationPrefab).GetComponent<SpriteRenderer>();
			if(m_pngAnimation != null) m_pngAnimation.transform.position = transform.position;
			AppMonoManagerBase<AudioManager>.instance.Play(m_audioClipGroupName);

			// The sound has already played by this point even if the prefab had no SpriteRenderer;
			// only the error log marks that case.
			if(m_pngAnimation == null)
			{
				Debug.LogError("invalid prefab associated with this PngSequenceAnimation instance");
			}
		}
		else
		{
			NGUITools.DestroyImmediate(m_pngAnimation.gameObject);
			m_pngAnimation = null;
		}
	}
}
