/*
 * Makes the attached camera render a depth texture when it starts.
 */
using UnityEngine;
using Pelsatia;


[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Set();
	}

	void Set()
	{
		// Any depth mode already set is kept, not overwritten.
		if(transform.camera.depthTextureMode == DepthTextureMode.None)
		{
			transform.camera.depthTextureMode = DepthTextureMode.Depth;
        }
    }
}
