using UnityEngine;

using Pelsatia;

///*****************************///
///KillscreenPanelLogic class
///The Panel that shows the player's name and final rating

public class KillscreenPanelLogic: PanelLogicBase
{		
	public override void Initialize()
	{
		LoadAssetBundleTextures();
		
		var nameLabel = transform.Find("PlayerName").GetComponent<UILabel>();
		var scoreLabel = transform.Find("PlayerScore").GetComponent<UILabel>();
		//Set the player name
		nameLabel.text = AccountManager.instance.deviceName;
		
		//Add the player's score (conveted to marshal rating) 
		int score = GlobalManager.instance.player.GetMarshalRating();		
		string formattedScore = ((ProfileManager)ProfileManager.instance).ConvertRatingToDecimalString(score,true);
		scoreLabel.text = formattedScore;
		
		//Register button events
		//NOTE:Facebook
		GameObject fbButton = transform.Find("FBShare").gameObject;
		if(fbButton != null)
		{
			//Add button callback
			UIEventListener.Get(fbButton).onClick = FacebookClicked;	
		}		
	}
	
	void Update()
	{		
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				//Go back to the results scene
				AppMonoManagerBase<PanelManager>.instance.Back();
			}
		}
		
	}	
	
	void FacebookClicked(GameObject sender)
	{
		Debug.Log("Facebook Button Pressed!");
	}
	
}	
