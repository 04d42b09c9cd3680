// Stand-in for HOTween's path component HOPath (Holoville.HOTween.Path): a path the game looks up by name
// and hands on; nothing in the game reads a member of it.
using UnityEngine;

namespace Holoville.HOTween.Path
{
	public class HOPath : MonoBehaviour
	{
	}
}
