/*
 * Switches a particle system's emission on and off in alternating phases whose lengths are drawn
 * at random from the serialized on and off ranges. The first phase is always on. Each time the
 * elapsed counter reaches the current phase length, the counter resets, the phase flips and the
 * next phase's length is drawn.
 */
using UnityEngine;

public class RandomEmit : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem  m_particleSystem;
    [SerializeField]
    private float           m_onTimeMin;
    [SerializeField]
    private float           m_onTimeMax;
    [SerializeField]
    private float           m_offTimeMin;
    [SerializeField]
    private float           m_offTimeMax;

    private float           m_counter;
    private float           m_onTime;
    private float           m_offTime;
    private bool            m_isOn      = true;

    private void Awake()
    {
        // Falls back to a ParticleSystem on the same GameObject when none is assigned.
        if (m_particleSystem == null)
        {
            m_particleSystem = gameObject.GetComponent<ParticleSystem>();
        }

        m_onTime    = Random.Range(m_onTimeMin, m_onTimeMax);
        m_offTime   = Random.Range(m_offTimeMin, m_offTimeMax);
    }

    private void Update()
    {
        m_counter   += Time.deltaTime;

        // Emission is written only when it differs from the wanted state, and it is checked every
        // frame, so a change made elsewhere is undone on the next frame.
        if (m_isOn)
        {
            if (!m_particleSystem.enableEmission)
            {
                m_particleSystem.enableEmission = true;
            }

            if (m_counter >= m_onTime)
            {
                // Resetting to zero drops any overshoot; with on times of 1 to 3 and a draw of 2,
                // emission stops on the first frame where the counter reaches 2 seconds.
                m_counter       = 0.0f;
                m_isOn          = false;
                m_offTime       = Random.Range(m_offTimeMin, m_offTimeMax);
            }
        }
        else
        {
            if (m_particleSystem.enableEmission)
            {
                m_particleSystem.enableEmission = false;
            }

            if (m_counter >= m_offTime)
            {
                m_counter   = 0.0f;
                m_isOn      = true;
                m_onTime    = Random.Range(m_onTimeMin, m_onTimeMax);
            }
        }
    }
}
