using UnityEngine;
using Pelsatia;
using BellesWar;

public class BirdChirp : MonoBehaviour // For events on animation clip
{
	public void Chirp()
	{
		AppMonoManagerBase<AudioManager>.instance.Play(AudioClipGroupName.SFX_BIRD_CHIRP);
	}
}
