/*
 * Extension helpers that check an Animator layer by state or tag hash. Companion helpers build
 * those hashes once with Animator.StringToHash, so per-frame checks only compare integers.
 */
using UnityEngine;

public static class AnimationHelper
{
	/// <summary>
	/// Determines whether the specified Mecanim anim is entering next state the specified stateHash layer.
	/// </summary>
	/// <returns><c>true</c> if the specified anim is entering next state the specified stateHash layer;  otherwise, <c>false</c>.</returns>
	/// <param name="anim">Animator.</param>
	/// <param name="stateHash">State hash.</param>
	/// <param name="layer">Layer</param>
	public static bool IsEnteringNextState( this Animator anim, int stateHash, int layer )
	{
		// Only the next state of an active transition is checked, so this turns false once the
		// transition finishes and the state becomes current; IsInState covers that case.
		return anim.IsInTransition( layer ) && anim.GetNextAnimatorStateInfo( layer ).nameHash == stateHash;
	}
	
	/// <summary>
	/// Determines whether the specified Mecanim anim is entering state by tag the specified tagHash layer.
	/// </summary>
	/// <returns><c>true</c> if the specified anim is entering state by tag the specified tagHash layer;  otherwise, <c>false</c>.</returns>
	/// <param name="anim">Animator.</param>
	/// <param name="tagHash">Tag hash.</param>
	/// <param name="layer">Layer.</param>
	public static bool IsEnteringStateByTag( this Animator anim, int tagHash, int layer )
	{
		// Like IsEnteringNextState, but matches the tag of the next state instead of its name.
		return anim.IsInTransition( layer ) && anim.GetNextAnimatorStateInfo( layer ).tagHash == tagHash;
	}
	
	/// <summary>
	/// Determines whether the Mecanim is in a specified tag.
	/// </summary>
	/// <returns><c>true</c> if the specified anim is in tagged state tagHash layer; otherwise, <c>false</c>.</returns>
	/// <param name="anim">Animator.</param>
	/// <param name="tagHash">Tag hash.</param>
	/// <param name="layer">Layer.</param>
	public static bool IsInTaggedState( this Animator anim, int tagHash, int layer )
	{
		// Reads only the current state, so during a transition this still reports the state being
		// left.
		return anim.GetCurrentAnimatorStateInfo( layer ).tagHash == tagHash;
	}
	
	/// <summary>
	/// Determines whether the specified Mecanim anim is in state the specified stateHash layer.
	/// </summary>
	/// <returns><c>true</c> if the specified anim is in state the specified stateHash layer;  otherwise, <c>false</c>.</returns>
	/// <param name="anim">Animator.</param>
	/// <param name="stateHash">State hash.</param>
	/// <param name="layer">Layer.</param>
	public static bool IsInState( this Animator anim, int stateHash, int layer )
	{
		return anim.GetCurrentAnimatorStateInfo( layer ).nameHash == stateHash;
	}
	
	//Stores the hash of the state name in an int to avoid converting it with Animator.StringToHash every frame
	public static void CacheProperty(string stateName, out int hash )
	{
		hash = Animator.StringToHash( stateName );
	}
	
	//Generates a transition hash by combining both state names into one string
	public static void CreateTransitionProperty(string firstState, string targetState, out int hash )
	{
		// Both names must be the exact state names used in the Animator, or the hash will not
		// match.
		hash = Animator.StringToHash( firstState + " -> " + targetState );
	}
	
	/// <summary>
	/// Gets the normalized time of the current Mecanim state.
	/// </summary>
	/// <returns>The normalized time of the current state.</returns>
	/// <param name="anim">Animator.</param>
	/// <param name="layer">Layer.</param>
	public static float GetCurrentStateTime(this Animator anim, int layer)
	{
		// Normalized time counts whole loops, so a looping state can return values above 1.
		return anim.GetCurrentAnimatorStateInfo( layer ).normalizedTime;
	}

	public static int GetCurrentStateHash(this Animator anim, int layer)
	{
		// Returns -1 while the layer is in a transition, so callers can tell a settled state from
		// a blend.
		return anim.IsInTransition( layer ) ? -1 : anim.GetCurrentAnimatorStateInfo( layer ).nameHash;
	}

	public static float GetStateTime(this Animator anim, int stateHash, int layer)
	{
		// Returns -1 when the current state is not stateHash, and callers must check for that
		// before treating the result as a time.
		if(anim.GetCurrentAnimatorStateInfo( layer ).nameHash == stateHash)
		{
			return anim.GetCurrentAnimatorStateInfo( layer ).normalizedTime;
		}
		return -1;
	}
}
