/*
 * Plays configured sounds for NGUI button events. Each UIButtonSoundData entry pairs a trigger
 * with a set of clips. Awake and each NGUI event handler pass CheckPlaySound a callback, which
 * runs only for entries that have clips and whose platform is All or Google and whose edition is
 * All or Full. PlaySound picks a clip, choosing at random and avoiding the last index when there
 * are several. It plays the clip through AudioManager once that is initialized and through
 * NGUITools otherwise.
 */
using System;
using UnityEngine;
using Pelsatia;
using BellesWar;

[AddComponentMenu("NGUI/Interaction/Button Sound Advance")]
public class UIButtonSoundAdvance : MonoBehaviour
{
	public enum Edition
	{
		All,
		Full,
		Zero
	}

	public enum Platform
	{
		All,
		iOS,
		Google,
		Amazon
	}

	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnAwake
	}
	
	public UIButtonSoundData[] buttonSounds = new UIButtonSoundData[1];

	/// <summary>
	/// One field is shared by all entries, so the repeat check can compare indices from different
	/// entries.
	/// </summary>
	private int previousRandomIndex = -1;

	AudioManager audioManager
	{
		get
		{
			return AudioManager.isInitialized ? AudioManager.instance : null;
		}
	}

	void Awake()
	{
		CheckPlaySound(delegate(UIButtonSoundData data)
		{
			if (data.trigger == Trigger.OnAwake)
			{
				PlaySound(data);
			}
		});
	}

	void OnHover(bool isOver)
	{
		CheckPlaySound(delegate(UIButtonSoundData data)
		{
			if ((isOver && data.trigger == Trigger.OnMouseOver) || (!isOver && data.trigger == Trigger.OnMouseOut))
			{
				PlaySound(data);
			}		
		});
	}

	void OnPress(bool isPressed)
	{
		CheckPlaySound(delegate(UIButtonSoundData data)
		{
			if ((isPressed && data.trigger == Trigger.OnPress) || (!isPressed && data.trigger == Trigger.OnRelease))
			{
				PlaySound(data);
			}				
		});
	}

	void OnClick()
	{
		CheckPlaySound(delegate(UIButtonSoundData data)
		{
			if (data.trigger == Trigger.OnClick)
			{
				PlaySound(data);
			}		
		});
	}

	void CheckPlaySound(Action<UIButtonSoundData> callback)
	{
		// A disabled component plays nothing, OnAwake sounds included.
		if (!enabled)
		{
			return;
		}

		if (buttonSounds == null || buttonSounds.Length <= 0)
		{
			return;
		}

		foreach (UIButtonSoundData data in buttonSounds)
		{
			if (data.audioClips == null || data.audioClips.Length <= 0)
			{
				continue;
			}

			// Entries marked iOS or Amazon are skipped, as are entries of the Zero edition.
			if (data.platform != Platform.All && data.platform != Platform.Google)
			{
				continue;
			}

			if (data.edition != Edition.All && data.edition != Edition.Full)
			{
				continue;
			}

			callback(data);
		}
	}

	private void PlaySound(UIButtonSoundData data)
	{
		int index = 0;

		if (data.audioClips.Length > 1)
		{
			// Example: with two clips and a previous index of 0, this loop repeats until it draws
			// 1, so the two clips alternate.
			do
			{
				index = UnityEngine.Random.Range(0, data.audioClips.Length);
			}
			while (index == previousRandomIndex);
			previousRandomIndex = index;
		}

		AudioClip audioClip = data.audioClips[index];
		if (audioManager)
		{
			audioManager.PlaySound(audioClip, data.volume, data.pitch, data.isVoiceOver);
		}
		else
		{
			NGUITools.PlaySound(audioClip, data.volume, data.pitch);
		}
	}
}

[Serializable]
public class UIButtonSoundData
{
	public string label;
	public UIButtonSoundAdvance.Platform platform = UIButtonSoundAdvance.Platform.All;
	public UIButtonSoundAdvance.Edition edition = UIButtonSoundAdvance.Edition.All;
	public UIButtonSoundAdvance.Trigger trigger = UIButtonSoundAdvance.Trigger.OnClick;
	public bool isVoiceOver = false;
	/// <summary>
	/// By default an entry holds one empty clip slot and fires on click at volume and pitch 1 on
	/// every platform and edition.
	/// </summary>
	public AudioClip[] audioClips = new AudioClip[1];
	public float volume = 1.0f;
	public float pitch = 1.0f;
};
