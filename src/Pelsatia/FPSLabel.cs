using UnityEngine;
using System.Collections.Generic;

namespace Pelsatia
{
	/// <summary>
	/// Displays the FPS on the screen with a label
	/// </summary>
	[RequireComponent( typeof( UILabel ) )]
	public class FPSLabel : MonoBehaviour
	{
		[Range( 0.001f, 5f )]
		public float
		fpsWindow = 1.0f;
		[Range( 0.001f, 1f )]
		public float
		hudRefreshRate = 0.2f;

		float
		m_frameDeltaTotal = 0f;
		float
		m_hudRefreshRateRem;
		float
		m_lastFrameDelta;
		Queue< float > m_frameDeltas;
		UILabel
		m_lblFPS;

		// Use this for initialization
		void Start ()
		{
			m_hudRefreshRateRem = hudRefreshRate;
			m_lblFPS = GetComponent< UILabel > ();
			m_frameDeltas = new Queue< float > ();
		}
	
		// Update is called once per frame
		void Update ()
		{
			UpdateFrames ();

			// Only update the FPS display when the refresh rate has expired
			m_hudRefreshRateRem -= Time.deltaTime;
			if ( m_hudRefreshRateRem <= 0f )
			{
				ShowFPS ();
				while ( m_hudRefreshRateRem <= 0f )
				{
					m_hudRefreshRateRem += hudRefreshRate;
				}
			}
		}

		// Updates the frame collection
		void UpdateFrames ()
		{
			// Add the current frame delta
			m_frameDeltas.Enqueue ( Time.deltaTime );
			m_frameDeltaTotal += Time.deltaTime;

			// Remove the oldest frame delta from the collection
			while ( m_frameDeltaTotal > fpsWindow )
			{
				m_lastFrameDelta = m_frameDeltas.Dequeue ();
				m_frameDeltaTotal -= m_lastFrameDelta;
			}
		}

		void ShowFPS ()
		{
			float rem = 0f;
			if ( m_lastFrameDelta > 0f )
			{
				rem = ( fpsWindow - m_frameDeltaTotal ) / m_lastFrameDelta;
			}

			// Add together the number of frames in the full frames collected
			// and the fractional remainder of the earliest frame
			// Calc the average FPS based on the FPS window set
			float fps = ( m_frameDeltas.Count + rem ) / fpsWindow;
			m_lblFPS.text = string.Format ( "FPS: {0:F2}", fps );

			// Change the color of the HUD text based on the framerate
			if ( fps >= 60f )
			{
				m_lblFPS.color = new Color ( .9f, .9f, .9f );
			}
			else if ( fps >= 31f )
			{
				m_lblFPS.color = new Color ( 0, .9f, 0 );
			}
			else if ( fps >= 29f )
			{
				m_lblFPS.color = new Color ( .9f, .9f, 0 );
			}
			else if ( fps >= 27f )
			{
				m_lblFPS.color = new Color ( .9f, .45f, 0 );
			}
			else
			{
				m_lblFPS.color = new Color ( .9f, 0, 0 );
			}
		}
	}
}
