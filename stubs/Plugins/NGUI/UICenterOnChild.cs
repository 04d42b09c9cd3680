// Stand-in for NGUI's UICenterOnChild: keeps the spring strength and the finished callback that the game
// hands to SpringPanel when it centres the grid on a child itself.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
}
