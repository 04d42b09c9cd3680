/*
 * Plays sounds on given frames of a movie clip. InitAudio adds one AudioSource per Trigger, plus
 * one for the optional RandomTrigger in the last slot, and stores each start frame and base
 * volume. While active, Update polls the clip's current frame and, for each matching source, plays
 * that source's clip, volume and pitch through AudioManager.PlaySound. m_lastSoundTriggeredOnFrame
 * stops a frame that lasts several Updates from firing again. InitAudio ends in the inactive
 * state, so ActivateAudio must be called afterwards.
 */
using System;
using UnityEngine;
using BellesWar;

public class MovieClipAudio : MonoBehaviour {

	[Serializable]
	public class RandomTrigger {
		public AudioClip m_audioClip;
		public AudioClipGroupName m_audioClipGroupName;
		public float m_pitch;
		public float m_volume;
		public int m_startFrame;
		public int m_triggerChance;
		public bool m_isVoiceOver;
	}

	[Serializable]
	public class Trigger {
		public AudioClip m_audioClip;
		public AudioClipGroupName m_audioClipGroupName;
		public float m_pitch;
		public float m_volume;
		public int m_startFrame;
		public bool m_loop;
		public bool m_isVoiceOver;
	}

	public MovieClipAudio.Trigger[] m_triggers;
	public MovieClipAudio.RandomTrigger m_randomTrigger;
	 
	
	private ClipAudioSource[] m_clipAudioSources;

	private MovieClipBehaviour m_movieClip;
	private int m_currentFrame;
	private int m_totalSize;
	private int m_lastSoundTriggeredOnFrame;
	private string m_clipName;
	private bool m_playAudio;

	private GameObject m_audioManagerObject;
	private AudioManager m_audioManager = null;

	struct ClipAudioSource {
		public AudioSource audioSrc;
		public int startFrame;
		public float srcVolume;
		public bool m_isVoiceOver;
	}

	public void Shutdown() {
		m_playAudio = false; 
		for(int i=0; i< m_totalSize; i++)
		{
			m_clipAudioSources[i].audioSrc.Stop();
		}
	}

	public void InitAudio(GameObject containingObject, MovieClipBehaviour movieClip) {
		Reset();

		m_movieClip = movieClip;

		m_clipName = (m_movieClip != null ? m_movieClip.name : "No movieclip");
		//get the audio manager
		m_audioManagerObject = GameObject.Find ("AudioManager");
		// InitAudio needs a GameObject named "AudioManager" that carries an AudioManager
		// component.
		m_audioManager = m_audioManagerObject.GetComponent<AudioManager> ();

		m_totalSize = 0;
		if(m_triggers.Length > 0)
		{
			m_totalSize = m_triggers.Length;
		}

		if(m_randomTrigger != null)
		{
			m_totalSize++;
		}

		m_clipAudioSources = new ClipAudioSource[m_totalSize];

		if(m_triggers.Length > 0) {
			for(int i= 0; i< m_totalSize; i++)
			{
				// With a random trigger, the array has one more slot than m_triggers. Example: 3
				// triggers give size 4; this loop fills 0 to 2 and breaks at 3, which
				// PickRandomClip then fills.
				if(m_totalSize > m_triggers.Length && i > (m_totalSize - 2))
				{
					break;
				}

				m_clipAudioSources[i].audioSrc = containingObject.AddComponent<AudioSource>();
				m_clipAudioSources[i].audioSrc.clip = m_triggers[i].m_audioClip;
				m_clipAudioSources[i].audioSrc.volume = m_triggers[i].m_volume;
				m_clipAudioSources[i].audioSrc.pitch = m_triggers[i].m_pitch;
				m_clipAudioSources[i].audioSrc.loop = m_triggers[i].m_loop;
				m_clipAudioSources[i].audioSrc.playOnAwake = false;
				m_clipAudioSources[i].startFrame = m_triggers[i].m_startFrame;
				m_clipAudioSources[i].srcVolume = m_triggers[i].m_volume;
				m_clipAudioSources[i].m_isVoiceOver = m_triggers[i].m_isVoiceOver;

				//starting on a frame of 1 doesnt work
				if(m_clipAudioSources[i].startFrame == 1)
				{
					// So a trigger set for frame 1 fires on frame 2.
					m_clipAudioSources[i].startFrame = 2;
				}
			}
		}

		PickRandomClip(containingObject);

		DeactivateAudio();
	}


	void Update() {
		if(!m_playAudio)
		{
			// While inactive, every Update stops any playing source and resets frame tracking.
			DeactivateAudio();
			return;
		}

		if(m_movieClip != null)
		{
			bool soundTriggered = false;
			for(int i=0; i< m_totalSize; i++) {
				if(m_movieClip.movieClip != null)
				{
					// The frame is read again for each source, inside the loop.
					m_currentFrame = m_movieClip.movieClip.currentFrame;
				}
				else
				{
					Debug.LogWarning("m_movieClip.movieClip is null: " + m_clipName );
					m_currentFrame = -1;
				}

				// Example: two sources on frame 10 both fire in the same Update, because the guard
				// is only updated after the loop; later Updates still on frame 10 are skipped.
				if(m_clipAudioSources[i].startFrame == m_currentFrame && m_lastSoundTriggeredOnFrame != m_currentFrame) {
					if(m_clipAudioSources[i].audioSrc.clip == null)
					{
						Debug.LogWarning("Empty audio clip: " + m_movieClip.name + " frame " + m_currentFrame);
						continue;
					}

					if(!m_clipAudioSources[i].audioSrc.isPlaying) {
						// The sound is played by the manager, so the local AudioSource serves only
						// as a record of clip, volume and pitch.
						m_audioManager.PlaySound(m_clipAudioSources[i].audioSrc.clip, 
					                         m_clipAudioSources[i].audioSrc.volume,
					                         m_clipAudioSources[i].audioSrc.pitch,
							 				 m_clipAudioSources[i].m_isVoiceOver);

						soundTriggered = true;
					}
					else
					{
						Debug.LogWarning("Already playing: " + m_clipAudioSources[i].audioSrc.clip.name);
					}
				}
			} //for
			if(soundTriggered)
			{
				m_lastSoundTriggeredOnFrame = m_currentFrame;
			}
		} //movieClip null

	} //update


	public void ActivateAudio() {
		m_playAudio = true;
	}

	public void DeactivateAudio() {
		m_playAudio = false;
		// Sources are stopped only when a movie clip was set, but frame tracking is reset in every
		// case.
		if(m_movieClip != null) {
			for(int i=0; i< m_totalSize; i++)
			{
				if(m_clipAudioSources[i].audioSrc.isPlaying) {
					m_clipAudioSources[i].audioSrc.Stop();
				}
			}
		}
		Reset();
	}

	public void PickRandomClip(GameObject containingObject)
	{
		if(m_randomTrigger == null)
		{
			return;
		}

		int arrayIndex = 0;
		if(m_triggers.Length > 0)
		{
			// With no plain triggers the random trigger takes slot 0; otherwise it takes the last
			// slot.
			arrayIndex = m_totalSize - 1;
		}

		// The clip comes from AudioManager by group name; this trigger's m_audioClip field is not
		// read here.
		AudioClip clip = m_audioManager.GetClip (m_randomTrigger.m_audioClipGroupName);

		m_clipAudioSources[arrayIndex].audioSrc = containingObject.AddComponent<AudioSource>();
		m_clipAudioSources[arrayIndex].audioSrc.clip = clip;
		m_clipAudioSources[arrayIndex].audioSrc.volume = m_randomTrigger.m_volume;
		m_clipAudioSources[arrayIndex].srcVolume = m_randomTrigger.m_volume;
		m_clipAudioSources[arrayIndex].audioSrc.pitch = m_randomTrigger.m_pitch;
		m_clipAudioSources[arrayIndex].audioSrc.playOnAwake = false;
		m_clipAudioSources[arrayIndex].startFrame = m_randomTrigger.m_startFrame;
		m_clipAudioSources[arrayIndex].m_isVoiceOver = m_randomTrigger.m_isVoiceOver;

	}

	private void Reset() {
		m_lastSoundTriggeredOnFrame = -1;
		m_currentFrame = -1;
	}

	public void SetAudioSourceVolume(bool volumeEnabled) {
		foreach (ClipAudioSource cas in m_clipAudioSources) {
			// AudioSource is a component reference, so changing it through the foreach copy still
			// changes the source. Because Update passes audioSrc.volume to PlaySound, a volume of
			// 0 here also silences later triggers.
			cas.audioSrc.volume = volumeEnabled ? cas.srcVolume : 0.0f;
		}
	}

	public bool IsPlaying() {
		bool isPlaying = false;
		foreach (ClipAudioSource cas in m_clipAudioSources) {
			// Slots never filled by InitAudio have a null source and are skipped.
			if (cas.audioSrc != null && cas.audioSrc.isPlaying) {
				isPlaying = true;
				break;
			}
		}
		return isPlaying;
	}
}
