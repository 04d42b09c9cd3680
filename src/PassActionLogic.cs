/// <summary>
/// Represents a pass. SetResult always sets both the result and the result index to NONE, whatever
/// the opponent did. The three timing helpers all return FAILURE, but this class's SetResult never
/// calls them.
/// </summary>
public class PassActionLogic : WeaponActionLogic
{
	public PassActionLogic(float time, Player owner, Player.Action a)
	{
		this.action = Player.Action.PASS;
		actionTime = time;
		m_owner = owner;
	}
	
	public override void SetResult (WeaponActionLogic opposingWeapon)
	{
		this.actionResult = WeaponResult.NONE;
		this.actionResultIndex = GameResultIndex.NONE;
	}
	
	protected override WeaponResult GetFasterResult (WeaponActionLogic opposingWeapon)
	{
		return WeaponResult.FAILURE;
	}

	protected override WeaponResult GetSlowerResult (WeaponActionLogic opposingWeapon)
	{
		return WeaponResult.FAILURE;
	}

	protected override WeaponResult GetEqualResult (WeaponActionLogic opposingWeapon)
	{
		return WeaponResult.FAILURE;
	}
}
