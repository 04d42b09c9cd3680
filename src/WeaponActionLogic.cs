/*
 * Base class for one player's chosen action in a round. The factories build the PASS, PRIMARY or
 * SECONDARY subclass. Each subclass's SetResult takes the opponent's action and fills actionResult
 * and actionResultIndex.
 */
using System;
using UnityEngine;

public abstract class WeaponActionLogic
{
	protected Player m_owner;
	
	public float actionTime { get; protected set; }	
	public Player.Action action { get; protected set; }	
	public WeaponResult actionResult { get; protected set; }
	public GameResultIndex actionResultIndex { get; protected set; }
	
	public Player owner { get { return m_owner; } }	
	
	/// <summary>
	/// Builds a zero-time PassActionLogic and writes the result fields directly, so callers can
	/// supply any outcome without running SetResult.
	/// </summary>
	public static WeaponActionLogic CreateFakeAction( Player owner, WeaponResult actionResult, GameResultIndex actionResultIndex )
	{
		WeaponActionLogic fakeAction = new PassActionLogic( 0, owner, Player.Action.PASS );
		fakeAction.actionResult = actionResult;
		fakeAction.actionResultIndex = actionResultIndex;
		
		return fakeAction;
	}
		
	/// <summary>
	/// An action with no case logs an error and returns null.
	/// </summary>
	public static WeaponActionLogic CreatePlayerAction( Player.Action action, float actionTime, Player owner )
	{
		switch( action )
		{
		case Player.Action.PASS: return new PassActionLogic( actionTime, owner, action );
		case Player.Action.PRIMARY: return new AttackActionLogic( actionTime, owner, action );
		case Player.Action.SECONDARY: return new DefendActionLogic( actionTime, owner, action );
		default: Debug.LogError( "Something terribly wrong!" ); return null;
		}
	}
	
	public abstract void SetResult( WeaponActionLogic opposingAction );
	
	protected abstract WeaponResult GetFasterResult( WeaponActionLogic opposingAction );
	protected abstract WeaponResult GetSlowerResult( WeaponActionLogic opposingAction );
	protected abstract WeaponResult GetEqualResult( WeaponActionLogic opposingAction );
}
