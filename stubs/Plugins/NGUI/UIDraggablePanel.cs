// Stand-in for NGUI's UIDraggablePanel: the scrollable panel whose object SpringPanel moves; there is no
// finger to drag it, so it has no behaviour of its own.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
}
