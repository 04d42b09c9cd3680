/*
 * Loops a bird through fly-in, a random number of idle animations, fly-out and a timed wait. Each
 * state has a bool animator parameter named in m_stateIDs, and the code keeps only the current one
 * set true. Update acts only once the current state has played past one full cycle. If the holiday
 * config is active, Awake hides the bird and SetEnabled then does nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BellesWar;

public class BirdController : MonoBehaviour
{
	public Animator animator;

	int m_flyInState;
	int m_flyOutState;
	int m_idle1;
	int m_idle2;
	int m_idle3;
	/// <summary>
	/// -1 means no state bool has been set yet.
	/// </summary>
	int m_currentID = -1;

	Dictionary<int, string> m_stateIDs;

	/// <summary>
	/// -1 marks the fly-out and waiting phase, during which idles are not counted.
	/// </summary>
	int m_idleLoops;
	int m_maxIdleLoops;
	
	float m_flyInDelay;
	float m_randomDelay;

	bool m_isHoliday;

	void Awake() {
		BellesWar.HolidayConfig holidayConfig = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.GetConfig<HolidayConfig>(HolidayConfig.AssetInfo());
		if(holidayConfig != null && holidayConfig.m_isActive) {
			m_isHoliday = true;
			// This runs before Start, so m_stateIDs is still null and SetEnabledInternal skips its
			// animation reset.
			SetEnabledInternal(false);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		m_flyInState = Animator.StringToHash("Base Layer.Fly In");
		m_flyOutState = Animator.StringToHash("Base Layer.Fly Out");
		m_idle1 = Animator.StringToHash("Base Layer.Idle1");
		m_idle2 = Animator.StringToHash("Base Layer.Idle2");
		m_idle3 = Animator.StringToHash("Base Layer.Idle3");

		m_stateIDs = new Dictionary<int, string>();
		m_stateIDs.Add(m_flyInState, "FlyIn");
		m_stateIDs.Add(m_flyOutState, "FlyOut");
		m_stateIDs.Add(m_idle1, "Idle1");
		m_stateIDs.Add(m_idle2, "Idle2");
		m_stateIDs.Add(m_idle3, "Idle3");

		FlyIn();

		// The integer Range excludes its upper bound, so 3 to 9 idle loops are allowed.
		m_maxIdleLoops = UnityEngine.Random.Range(3,10);
	}
	
	void Update ()
	{
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// The hash check ignores frames where the animator is still blending into the newly
		// requested state.
		if (stateInfo.nameHash == m_currentID && stateInfo.normalizedTime > 1.0f)
		{
			if (m_idleLoops == -1 && stateInfo.nameHash == m_flyOutState)
			{
				// Counts seconds after fly-out ends until the delay of 2 to 7 seconds picked in
				// FlyOut has passed.
				m_flyInDelay += Time.deltaTime;
				if (m_flyInDelay > m_randomDelay)
				{
					FlyIn();
				}
			}
			else if (m_idleLoops == m_maxIdleLoops)
			{
				FlyOut();
			}
			else
			{
				SwitchToRandomIdleState();
			}
		}
	}

	void SwitchToRandomIdleState()
	{
		animator.SetBool(m_stateIDs[m_currentID], false);

		// Gives 1, 2 or 3, so the same idle can be picked twice in a row.
		int randomIdle = UnityEngine.Random.Range(1, 4);

		switch (randomIdle)
		{
		case 1:
			m_currentID = m_idle1;
			break;
		case 2:
			m_currentID = m_idle2;
			break;
		case 3:
			m_currentID = m_idle3;
			break;
		}

		animator.SetBool(m_stateIDs[m_currentID], true);
		// Example: with m_maxIdleLoops at 4, the fly-in is followed by four idles, and when the
		// fourth ends Update calls FlyOut.
		m_idleLoops += 1;
	}

	void FlyIn()
	{
		m_idleLoops = 0;
		// The first FlyIn, called from Start, has no earlier bool to clear.
		if (m_currentID != -1)
		{
			animator.SetBool(m_stateIDs[m_currentID], false);
		}
		m_currentID = m_flyInState;
		animator.SetBool(m_stateIDs[m_currentID], true);
	}

	void FlyOut()
	{
		m_idleLoops = -1; // disable idle switching while flying out
		m_flyInDelay = 0;
		m_randomDelay = UnityEngine.Random.Range(2f, 7f); // pick new random delay
		m_maxIdleLoops = UnityEngine.Random.Range(3,10); // pick new random idle count
		animator.SetBool(m_stateIDs[m_currentID], false);
		m_currentID = m_flyOutState;
		animator.SetBool(m_stateIDs[m_currentID], true);
	}

	/// <summary>
	/// Sets the enabled for this bird, only if it is not currently part of a holiday.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enables the bird.</param>
	public void SetEnabled(bool enabled)
	{
		if(m_isHoliday) {
			return;
		}
		SetEnabledInternal(enabled);
	}

	/// <summary>
	/// Sets the enabled.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enables the bird.</param>
	private void SetEnabledInternal(bool enabled)
	{
		gameObject.SetActive(enabled);
		animator.enabled = enabled;
		if (enabled && m_stateIDs != null)
		{
			// Because m_idleLoops is -1 and the state is not fly-out, the end of this fly-in leads
			// to an idle, and counting then starts at 0.
			m_idleLoops = -1;
			m_flyInDelay = 0;
			m_currentID = m_flyInState;
			animator.Play(m_flyInState, 0, 0f);
		}
	}
}
