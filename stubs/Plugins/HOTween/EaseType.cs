// Stand-in for HOTween's EaseType (Holoville.HOTween): the eases the game's tweens name, plus the default one.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseInQuad,
		EaseOutQuad,
		EaseInQuint,
		EaseInExpo,
		EaseInElastic,
		EaseOutBounce
	}
}
