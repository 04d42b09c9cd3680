/*
 * Sets the camera's field of view from the screen orientation: the widescreen value in landscape
 * and the original value otherwise. Start applies it once, and Update applies it again only when
 * the orientation changes.
 */
using UnityEngine;
using Pelsatia;

public class VariableFov : MonoBehaviour
{
	/// <summary>
	/// Integer fields, so each field of view is a whole number of degrees.
	/// </summary>
	public int m_originalFov;
	public int m_widescreenFov;

	private Camera m_camera;
	Pelsatia.AspectRatio lastOrientation;
	void Update()
	{
		Pelsatia.AspectRatio orientation = PanelManager.GetAspectRatio().GetOrientation();
		if (lastOrientation != orientation)
		{
			SetFov();
			lastOrientation = orientation;
		}
	}

	// Use this for initialization
	void Start()
	{
		m_camera = gameObject.GetComponent<Camera>();
		SetFov();
	}


	private void SetFov()
	{
		if (m_camera != null)
		{
			Pelsatia.AspectRatio orientation = PanelManager.GetAspectRatio().GetOrientation();
			// Recording the orientation here means the call from Start also sets the baseline that
			// Update checks for changes.
			lastOrientation = orientation;
			if (orientation == Pelsatia.AspectRatio.LANDSCAPE)
			{
				m_camera.fieldOfView = m_widescreenFov;
			}
			else
			{
				m_camera.fieldOfView = m_originalFov;
			}
		}
		else
		{
			Debug.LogWarning("Camera was null");
		}
	}
}
