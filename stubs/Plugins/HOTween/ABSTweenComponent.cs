// Stand-in for HOTween's ABSTweenComponent (Holoville.HOTween): what tweens and sequences share:
// their clock, play state and the Play/Pause/Kill/Complete controls.
namespace Holoville.HOTween
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal bool isPaused;
		internal bool isKilled;
		internal bool isComplete;
		/// <summary>Set while a Sequence drives this component instead of HOTween's own loop.</summary>
		internal bool inSequence;
		/// <summary>Time run since the component was made or reset (delay included).</summary>
		internal float elapsed;

		/// <summary>Duration of one loop, in seconds.</summary>
		public abstract float duration { get; }

		/// <summary>Length of the whole run (delay and all loops; one loop when it loops for ever).</summary>
		internal abstract float fullDuration { get; }

		public void Play()
		{
			isPaused = false;
		}

		public void Pause()
		{
			isPaused = true;
		}

		/// <summary>Stops the component where it is; no further callback runs.</summary>
		public void Kill()
		{
			isKilled = true;
		}

		/// <summary>Jumps to the end and runs the complete callback.</summary>
		public void Complete()
		{
			if (isKilled || isComplete)
			{
				return;
			}
			GoTo(fullDuration, true);
		}

		/// <summary>Moves the clock on by deltaTime unless paused.</summary>
		internal void Advance(float deltaTime)
		{
			if (isPaused || isKilled || isComplete)
			{
				return;
			}
			GoTo(elapsed + deltaTime, false);
		}

		/// <summary>Puts the component at the given time of its run; forceEnd finishes it there.</summary>
		internal abstract void GoTo(float time, bool forceEnd);

		/// <summary>Whether this component animates the given target (directly or inside a sequence).</summary>
		internal abstract bool Animates(object target);

		/// <summary>Kills the parts that animate the given target; returns how many tweens it killed.</summary>
		internal abstract int KillTarget(object target);
	}
}
