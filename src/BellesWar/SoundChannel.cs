/*
 * Wraps a single AudioSource and adds a clip id, a start time, a monophonic flag and a paused
 * flag. PlayClip stops and replaces any current clip before it starts the new one. IsPlaying both
 * reports status and, once the source has stopped without being paused, clears the id, start time,
 * clip and flag, so a caller can poll it to find a free channel. Pause and Unpause work as a pair
 * through m_isPaused.
 */
using System;
using UnityEngine;

namespace BellesWar
{
	public class SoundChannel
	{
		private long m_soundClipId;
		private AudioSource m_soundSource;
		private string m_nowPlayingClip;
		/// <summary>
		/// Holds DateTime.Now ticks (units of 100 ns) taken when the clip started, or -1 once
		/// IsPlaying finds the channel idle.
		/// </summary>
		private long m_playStartTime;
		private bool m_isMonophonic;
		private bool m_isPaused;

		public SoundChannel(AudioSource soundSource)
		{
			m_soundSource = soundSource;
			m_isPaused = false;
		}

		public long startTime
		{
			get { return m_playStartTime; }
		}

		public bool loop
		{
			get { return m_soundSource.loop; }
			set { m_soundSource.loop = value; }
		}

		public bool mute
		{
			get { return m_soundSource.mute; }
			set { m_soundSource.mute = value; }
		}

		public bool isMonophonic
		{
			get { return m_isMonophonic; }
			set { m_isMonophonic = value; }
		}

		public bool IsPlaying()
		{
			bool isPlaying = m_soundSource.isPlaying;
			// A paused source reports that it is not playing, so the paused flag keeps a paused
			// clip's id and start time from being wiped here.
			if( !isPlaying && !m_isPaused )
			{
				m_soundSource.clip = null;
				m_soundClipId = -1;
				m_playStartTime = -1;
				m_isMonophonic = false;
			}
			return isPlaying;
		}

		public long GetNowPlayingClipId()
		{
			return m_soundClipId;
		}

		public void PlayClip(long clipId, AudioClip soundClip, float volume, float pitch, bool isMonophonic)
		{
			m_soundClipId = clipId;
			// Stopping and detaching the old clip first means a channel only ever holds the clip
			// passed to the last PlayClip call.
			if( m_soundSource.clip != null )
			{
				m_soundSource.Stop();
				m_soundSource.clip = null;
			}

			m_soundSource.clip = soundClip;
			m_soundSource.volume = volume;
			m_soundSource.pitch = pitch;
			m_isMonophonic = isMonophonic;

			m_soundSource.Play();
			m_playStartTime = DateTime.Now.Ticks;
		}

		public void Stop()
		{
			if(m_soundSource.clip != null)
			{
				m_soundSource.Stop();
			}
		}

		public void Pause()
		{
			if(m_soundSource.clip != null && m_soundSource.isPlaying) {
				m_soundSource.Pause();
				m_isPaused = true;
			}
		}

		public void Unpause()
		{
			// Resuming uses Play, and it only runs if Pause actually paused something.
			if(m_soundSource.clip != null && m_isPaused) {
				m_soundSource.Play();
				m_isPaused = false;
			}
		}
	}
}
