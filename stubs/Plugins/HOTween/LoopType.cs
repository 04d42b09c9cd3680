// Stand-in for HOTween's LoopType (Holoville.HOTween): how a tween runs its second and later loops.
namespace Holoville.HOTween
{
	public enum LoopType
	{
		/// <summary>Every loop starts again from the start value.</summary>
		Restart,
		/// <summary>Every other loop plays backwards (the same ease, reversed in time).</summary>
		Yoyo,
		/// <summary>Every other loop plays backwards with the inverted ease.</summary>
		YoyoInverse,
		/// <summary>Every loop goes on from where the last one ended, by the same change.</summary>
		Incremental
	}
}
