/*
 * Shows queued achievement notifications one at a time in a pop-down panel, using the state
 * machine in Update. DisplayAchievement only enqueues. When the panel is idle (None), Update
 * dequeues an item, sets the panel contents and starts the bar animation. AnimateIn waits for that
 * animation to finish. Display counts up to m_panelDisplayTime, then plays the out animation.
 * AnimateOut returns to None, which lets the next item in the queue show.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class AchievementPanel : PopDownPanel
{
	private bool										m_introAnimationPlayed				= false;

	private Queue<AchievementDisplay>					m_achievementQue					= new Queue<AchievementDisplay>();

	//------------------------------------------------------------------
	#region Interface
	public void DisplayAchievement(Texture2D icon, string text, Texture2D background = null)
	{
		Debug.Log("Achievement To Display:  icon = " + icon + " , text = " + text + " , background = " + background);
		AchievementDisplay achievementDisplay = new AchievementDisplay(icon, text, background);
		// Every call resets the display time to 3 seconds, and that value applies to whichever
		// item is showing.
		m_panelDisplayTime = 3.0f;
		m_achievementQue.Enqueue(achievementDisplay);
	}
	#endregion

	#region MonoBehaviour
	override protected void Update()
	{
		switch (m_state)
		{
			case State.AnimateIn:
				if (!m_panelBar.animation.isPlaying)
				{
					m_timer = 0;
					m_state = State.Display;
				}
				break;
			case State.AnimateOut:
				if (!m_panelBar.animation.isPlaying)
				{
					m_state = State.None;
				}
				break;
			case State.Display:
				{
					m_timer += Time.deltaTime;
					if (m_timer >= m_panelDisplayTime)
					{
						m_panelBar.animation.Play(OUT_ANIMATION_NAME);
						m_timer = 0;
						m_state = State.AnimateOut;
					}

					// This flag is cleared when an item is dequeued. It makes the tweens start
					// once per item, on the first Display frame, not on every frame. HOTween.From
					// animates from the given values to the current ones: the icon bounces down
					// from double size, and the message slides in from 200 units to the right.
					if (!m_introAnimationPlayed)
					{
						m_introAnimationPlayed = true;
						// Animate
						Vector3 minScale = m_panelIcon.transform.localScale * 2.0f;
						Vector3 workingPos = m_panelMessage.transform.localPosition + new Vector3(200, 0, 0);
						HOTween.From(m_panelIcon.transform, 1.0f, new TweenParms()
							.Prop("localScale", minScale)
							.OnStart(() => m_panelIcon.alpha = 1.0f)
							.Ease(EaseType.EaseOutBounce)
						);
						HOTween.From(m_panelMessage.transform, 1.0f, new TweenParms()
							.Prop("localPosition", workingPos)
							.Delay(0.5f)
							.OnStart(() => m_panelMessage.alpha = 1.0f)
							.Ease(EaseType.EaseOutBounce)
						);
					}
				}
				break;
			case State.None:
				{
					if (m_achievementQue.Count > 0)
					{
						AchievementDisplay achievementToDisplay = m_achievementQue.Dequeue();
						SetAttributes(achievementToDisplay.m_icon, achievementToDisplay.m_text, achievementToDisplay.m_background);
						StartAnimation();	// set to animate in
						m_state = State.AnimateIn;
						m_introAnimationPlayed = false;
						// The icon and message start hidden. The tweens' OnStart callbacks set
						// their alpha to 1, and the message appears half a second after the icon.
						m_panelIcon.alpha = 0.0f;
						m_panelMessage.alpha = 0.0f;
					}
				}
				break;
			default:
				break;
		}
	}
	#endregion

	#region util
	struct AchievementDisplay
	{
		public Texture2D	m_icon;
		public string		m_text;
		public Texture2D	m_background;

		public AchievementDisplay(Texture2D icon, string text, Texture2D background)
		{
			m_icon = icon;
			m_text = text;
			m_background = background;
		}
	}
	#endregion
}
