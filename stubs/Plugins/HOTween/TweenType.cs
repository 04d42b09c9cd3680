// Stand-in for HOTween's TweenType (Holoville.HOTween): whether a tween goes to its values or comes from them.
namespace Holoville.HOTween
{
	public enum TweenType
	{
		To,
		From
	}
}
