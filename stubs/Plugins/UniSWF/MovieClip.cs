// Stand-in for UniSWF's MovieClip (pumpkin.display): a clip of SWF frames played in time. Frames are
// numbered from 0; a playing clip moves on by its frame rate and at the last frame loops or stops.
using System;

namespace pumpkin.display
{
	public class MovieClip
	{
		private readonly int m_totalFrames;
		private readonly float m_frameRate;
		private readonly bool m_loop;
		private int m_currentFrame;
		private bool m_isPlaying;
		private float m_frameTime;

		public MovieClip(int totalFrames, float frameRate, bool loop)
		{
			m_totalFrames = Math.Max(1, totalFrames);
			m_frameRate = frameRate > 0f ? frameRate : 30f;
			m_loop = loop;
		}

		public int currentFrame { get { return m_currentFrame; } }

		public bool isPlaying { get { return m_isPlaying; } }

		public int getTotalFrames()
		{
			return m_totalFrames;
		}

		public void gotoAndPlay(int frame)
		{
			GoTo(frame);
			m_isPlaying = true;
		}

		public void gotoAndStop(int frame)
		{
			GoTo(frame);
			m_isPlaying = false;
		}

		/// <summary>Moves the clip on by the given time if it is playing.</summary>
		internal void Advance(float deltaTime)
		{
			if (!m_isPlaying)
			{
				return;
			}
			m_frameTime += deltaTime;
			float frameLength = 1f / m_frameRate;
			while (m_isPlaying && m_frameTime >= frameLength)
			{
				m_frameTime -= frameLength;
				if (m_currentFrame < m_totalFrames - 1)
				{
					m_currentFrame++;
				}
				else if (m_loop)
				{
					m_currentFrame = 0;
				}
				else
				{
					m_isPlaying = false;
				}
			}
		}

		private void GoTo(int frame)
		{
			m_currentFrame = Math.Max(0, Math.Min(m_totalFrames - 1, frame));
			m_frameTime = 0f;
		}
	}
}
