// Stand-in for NGUI's UIImageButton: a button drawn with a sprite per state; the game only finds it
// and listens to its clicks.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
}
