// Stand-in for UniSWF's MovieClipBehaviour: the component that shows an SWF clip. The clip's length,
// frame rate and looping come from the asset (the SWF file itself is not shipped); it starts playing
// from frame 0 when the component wakes, and plays while its object is active.
using pumpkin.display;
using UnityEngine;

public class MovieClipBehaviour : MonoBehaviour
{
	public int totalFrames = 1;
	public float fps = 30f;
	public bool loop = true;

	[System.NonSerialized] public MovieClip movieClip;

	private void Awake()
	{
		movieClip = new MovieClip(totalFrames, fps, loop);
		movieClip.gotoAndPlay(0);
	}

	private void Update()
	{
		movieClip.Advance(Time.deltaTime);
	}
}
