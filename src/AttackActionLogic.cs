public class AttackActionLogic : WeaponActionLogic
{
	public AttackActionLogic(float time, Player owner, Player.Action a)
	{
		this.action = Player.Action.PRIMARY;
		actionTime = time;
		m_owner = owner;
	}
	
	
	public override void SetResult (WeaponActionLogic opposingWeapon)
	{
		WeaponResult actionResult = WeaponResult.NONE;
		
		if(opposingWeapon.action == Player.Action.PASS )
		{
			actionResult = WeaponResult.SUCCESS;
		}
		else if(this.actionTime < opposingWeapon.actionTime)
		{			
			actionResult = GetFasterResult(opposingWeapon);
		}
		else if(this.actionTime > opposingWeapon.actionTime)
		{
			actionResult = GetSlowerResult(opposingWeapon);
		}
		else //(this.actionTime == opposingWeapon.actionTime)
		{
			actionResult = GetEqualResult(opposingWeapon);
		}
		
		if(actionResult == WeaponResult.NONE )
			UnityEngine.Debug.LogError( "Something went seriously wrong in OffenseActionLogic.GetResult, the ActionResultType returned was NONE.  GetResult should always return HIT or MISS");
		
		this.actionResult = actionResult;
		
		GameResultIndex resultIndex = GameResultIndex.NONE;
		
		if( this.actionResult == WeaponResult.SUCCESS)
		{
			switch( opposingWeapon.action )
			{
			case Player.Action.PRIMARY : resultIndex = GameResultIndex.PRIMARY_BEAT_PRIMARY;	break; //This will be me beating primary
			case Player.Action.SECONDARY : resultIndex = GameResultIndex.PRIMARY_BEAT_SECONDARY; break;  //This will be me beating secondary
			default : resultIndex = GameResultIndex.PRIMARY_USED; break;
			}
		}
		
		this.actionResultIndex = resultIndex;
	}
	
	protected override WeaponResult GetFasterResult (WeaponActionLogic opposingWeapon)
	{
		return WeaponResult.SUCCESS;
	}

	protected override WeaponResult GetSlowerResult (WeaponActionLogic opposingWeapon)
	{
		return WeaponResult.FAILURE;
	}

	protected override WeaponResult GetEqualResult (WeaponActionLogic opposingWeapon)
	{
		//we have a dilemma, in a local game, this logic gets instantiated on two devices, and the result for the local player needs to be
		//the opposite of the remote players, so we will just lottery based on this
		if( Pelsatia.AppMonoManagerBase<GlobalManager>.instance.networkBase.disabled )
		{
			return m_owner.whoAmI == Player.Who.PLAYER ? WeaponResult.SUCCESS : WeaponResult.FAILURE;
		}
		else
		{
			if( Pelsatia.AppMonoManagerBase<GlobalManager>.instance.networkBase.connection == Connection.SERVER)
			{
				return m_owner.whoAmI == Player.Who.PLAYER ? WeaponResult.SUCCESS : WeaponResult.FAILURE;
			}
			else
			{
				return m_owner.whoAmI == Player.Who.PLAYER ? WeaponResult.FAILURE : WeaponResult.SUCCESS;
			}
			
		}
	}
}
