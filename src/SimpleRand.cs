/*
 * Seeded linear congruential generator whose Range returns a value from min up to but not
 * including max; the default seed is 0.
 */
using UnityEngine;

public class SimpleRand
{
    private int m_value;
	
	public SimpleRand()
	{
		
	}
	
	public SimpleRand(int seed)
	{
		m_value = seed;
	}
	
    private int Next()
    {
       m_value = m_value * 134775813 + 1;
       return m_value;
    }
	
    public int Range(int min, int max)
    {
        if (max < min)
        {
            Debug.LogError("SimpleRandom max < min");
            max = min;
        }

        if (max == min) { return min; }

        // With seed 1, Next gives 134775814, so Range(0, 10) returns 4.
        return min + Mathf.Abs(Next()) % (max - min);
    }
}
