// Stand-in for NGUI's UIFont: a bitmap font that labels name; the game only finds and assigns it.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
