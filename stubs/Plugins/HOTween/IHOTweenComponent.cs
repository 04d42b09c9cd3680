// Stand-in for HOTween's IHOTweenComponent (Holoville.HOTween): what a Sequence accepts (tweens and sequences).
namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
		float duration { get; }
		void Play();
		void Pause();
		void Kill();
		void Complete();
	}
}
