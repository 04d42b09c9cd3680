/*
 * Plays one audio clip group through the AudioManager, either when the object wakes or when it is
 * clicked (WorldSpaceButton calls OnClick on every AudioEvent of the button it raises).
 */
using UnityEngine;
using Pelsatia;

namespace BellesWar
{
	public class AudioEvent : MonoBehaviour
	{
		public AudioClipGroupName m_groupName = AudioClipGroupName.NONE;
		public AudioEventTrigger m_trigger = AudioEventTrigger.CLICK;

		private void Awake()
		{
			if (m_trigger == AudioEventTrigger.AWAKE)
			{
				Play();
			}
		}

		public void OnClick()
		{
			if (m_trigger == AudioEventTrigger.CLICK)
			{
				Play();
			}
		}

		private void Play()
		{
			if (m_groupName != AudioClipGroupName.NONE && AppMonoManagerBase<AudioManager>.instance != null)
			{
				AppMonoManagerBase<AudioManager>.instance.Play(m_groupName);
			}
		}
	}
}
