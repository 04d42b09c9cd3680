/*
 * Drives the two weapon buttons of the combat HUD for the local player. Initialize caches the
 * scene controller and hooks each button click to a state message. It also subscribes to the
 * action-input start and end events, the pause event and both fighters' refresh events, and
 * Uninitialize removes the same subscriptions. When action input starts, each button is enabled
 * according to the attack and defense flags. Update then pulses the glow of any enabled button
 * every frame and forces both buttons off in other combat states. Refresh events decide, per
 * weapon, whether the glow sprite is shown and whether the weapon image is drawn white or gray.
 */
using UnityEngine;
using Pelsatia;

public class WeaponInputPanelLogic : PanelLogicBase
{	
	[SerializeField]
	GameObject m_leftArrow;
	[SerializeField]
	GameObject m_rightArrow;
	
	[SerializeField] UITexture m_primaryWeaponTexture;
	[SerializeField] UITexture m_primaryWeaponGlowSprite;
	[SerializeField] UIButton m_primaryWeaponButton;
	[SerializeField] UITexture m_primaryWeaponRefreshSprite;
	[SerializeField] UILabel m_primaryWeaponCountLabel;
	
	[SerializeField] UITexture m_secondaryWeaponTexture;
	[SerializeField] UITexture m_secondaryWeaponGlowSprite;
	[SerializeField] UIButton m_secondaryWeaponButton;	
	[SerializeField] UITexture m_secondaryWeaponRefreshSprite;
	[SerializeField] UILabel m_secondaryWeaponCountLabel;
	
	/// <summary>
	/// Both disabled alphas are 1.0, so the buttons and weapon images keep full opacity even when
	/// disabled; only the count labels and refresh sprites take the configured disabled alpha.
	/// </summary>
	private const float PRIMARY_DISABLED_ALPHA = 1.0f;
	private const float SECONDARY_DISABLED_ALPHA = 1.0f;
	
	
	
	
	GameSceneController m_sceneController;
	
	public override void Initialize()
	{
		m_primaryWeaponCountLabel.enabled = false;
		m_secondaryWeaponCountLabel.enabled = false;
		
		LoadAssetBundleTextures();
		
		// The scene must contain an object named SceneController carrying a GameSceneController;
		// every later call goes through this reference.
		m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();
		
		// init button events
		UIEventListener.Get(m_primaryWeaponButton.gameObject).onClick = PrimaryClicked;
		UIEventListener.Get(m_secondaryWeaponButton.gameObject).onClick = SecondaryClicked;
		

		// Refresh and glow sprites take player 0's color; the glow starts invisible and only
		// becomes visible through UpdateWeaponButtons.
		Color playerColor = m_sceneController.GetPlayerColor(0);
		m_primaryWeaponRefreshSprite.color = playerColor;
		m_secondaryWeaponRefreshSprite.color = playerColor;
		
		m_primaryWeaponGlowSprite.color = playerColor;
		m_secondaryWeaponGlowSprite.color = playerColor;
		
		
		m_sceneController.SetTransparency(m_primaryWeaponGlowSprite, 0.0f);
		m_sceneController.SetTransparency(m_secondaryWeaponGlowSprite, 0.0f);
	
		UIEventListener.Get(m_primaryWeaponButton.gameObject).onClick = PrimaryClicked;
		UIEventListener.Get(m_secondaryWeaponButton.gameObject).onClick = SecondaryClicked;		
		
		// show or hide weapon buttons
		m_sceneController.actionInputState.RegisterStateEvent( OnActionInputStateStart, StateEventType.START );
		m_sceneController.actionInputState.RegisterStateEvent( OnActionInputStateEnd, StateEventType.END );
		
		// pause button
		m_sceneController.BroadcastPauseGame += OnPauseGame;
		
		// Both fighters raise the same events, but the handlers ignore anything not tagged as the
		// local player, so the opponent's refreshes change nothing on these buttons.
		m_sceneController.player.BroadcastRefreshGun += OnRefreshPrimaryWeaponButton;
		m_sceneController.player.BroadcastRefreshKnife += OnRefreshSecondaryWeaponButton;
		
		m_sceneController.opponent.BroadcastRefreshGun += OnRefreshPrimaryWeaponButton;
		m_sceneController.opponent.BroadcastRefreshKnife += OnRefreshSecondaryWeaponButton;
		
		// Applies the player's current cooldowns once, so the buttons are correct before the first
		// refresh event arrives.
		OnRefreshPrimaryWeaponButton(Player.Who.PLAYER, m_sceneController.player.primaryCount, m_sceneController.player.primaryCooldown, m_sceneController.player.primaryCooldownMax);
		OnRefreshSecondaryWeaponButton(Player.Who.PLAYER, m_sceneController.player.secondaryCount, m_sceneController.player.secondaryCooldown, m_sceneController.player.secondaryCooldownMax);
		
		SetupWeaponTextures();
		
		NGUITools.SetActive(m_leftArrow, false);
		NGUITools.SetActive(m_rightArrow, false);
	}
	
	void SetupWeaponTextures()
	{
		
		m_primaryWeaponTexture.mainTexture = Pelsatia.AppMonoManagerBase<PanelManager>.instance.GetTexture(WeaponItemManager.instance.GetWeaponItem((PrimaryWeapon)ProfileManager.instance.GetInt(ProfileEnum.PRIMARY_WEAPON)).m_weaponTexture.name);
		m_secondaryWeaponTexture.mainTexture = Pelsatia.AppMonoManagerBase<PanelManager>.instance.GetTexture(WeaponItemManager.instance.GetWeaponItem((SecondaryWeapon)ProfileManager.instance.GetInt(ProfileEnum.SECONDARY_WEAPON)).m_weaponTexture.name);
		
	}
	
	/// <summary>
	/// percent is the cooldown as a percentage of maxCooldown rounded up, so it is 0 only when
	/// cooldown is 0; then the glow sprite is enabled and the image drawn white. Cooldown 3 of 10
	/// gives 30, which hides the glow and grays the image. A maxCooldown of 0
	/// keeps percent at 0.
	/// </summary>
	void OnRefreshPrimaryWeaponButton(Player.Who who, int count, int cooldown, int maxCooldown)
	{
		if(who == Player.Who.PLAYER)
		{
			int percent = 0;
			
			if(maxCooldown > 0)
			{
				percent = Mathf.CeilToInt((float)cooldown * 100 / maxCooldown);
			}
			
			if(percent == 0)
			{
				m_primaryWeaponGlowSprite.enabled = true;
				m_primaryWeaponTexture.color = Color.white;
			}
			else
			{
				m_primaryWeaponGlowSprite.enabled = false;
				m_primaryWeaponTexture.color = Color.gray;
			}
		
		}
		
	}
	
	/// <summary>
	/// Same rule as the primary handler, applied to the secondary button's glow and image.
	/// </summary>
	void OnRefreshSecondaryWeaponButton(Player.Who who, int count, int cooldown, int maxCooldown)
	{
		if(who == Player.Who.PLAYER)
		{
			int percent = 0;
			
			if(maxCooldown > 0)
			{
				percent = Mathf.CeilToInt((float)cooldown * 100 / maxCooldown);
			}
			
			if(percent == 0)
			{
				m_secondaryWeaponGlowSprite.enabled = true;
				m_secondaryWeaponTexture.color = Color.white;
			}
			else
			{
				m_secondaryWeaponGlowSprite.enabled = false;
				m_secondaryWeaponTexture.color = Color.gray;
			}
		
		}
	}
	

	void OnPauseGame()
	{
		m_sceneController.SetTransparency(m_primaryWeaponCountLabel, 0.0f);
		m_sceneController.SetTransparency(m_primaryWeaponRefreshSprite, 0.0f);
		m_sceneController.SetTransparency(m_secondaryWeaponCountLabel, 0.0f);
		m_sceneController.SetTransparency(m_secondaryWeaponRefreshSprite, 0.0f);
	}
	
	/// <summary>
	/// A missing flag defaults to false, which disables that button. The glow alpha is reset to 0
	/// here and then driven each frame by UpdateWeaponButtons while the button stays enabled.
	/// </summary>
	void OnActionInputStateStart(Parameters parameters)
	{
		bool hasAttack;
		bool hasDefense = false;
		parameters.GetBool ("hasAttack", out hasAttack, false);
		parameters.GetBool ("hasDefense", out hasDefense, false);

		m_primaryWeaponButton.isEnabled = hasAttack;
		m_secondaryWeaponButton.isEnabled = hasDefense;

		m_sceneController.SetTransparency(m_primaryWeaponButton, hasAttack ? 1.0f : PRIMARY_DISABLED_ALPHA );
		m_sceneController.SetTransparency(m_secondaryWeaponButton, hasDefense ? 1.0f : SECONDARY_DISABLED_ALPHA  );


		m_sceneController.SetTransparency(m_primaryWeaponCountLabel, hasAttack ? 1.0f : AppManagerBase<ConfigManager>.instance.gameConfig.m_weaponButtonDisabledAlpha);
		m_sceneController.SetTransparency(m_primaryWeaponRefreshSprite, hasAttack ? 1.0f : AppManagerBase<ConfigManager>.instance.gameConfig.m_weaponButtonDisabledAlpha);
		m_sceneController.SetTransparency(m_primaryWeaponTexture, hasAttack ? 1.0f : PRIMARY_DISABLED_ALPHA); 
		m_sceneController.SetTransparency(m_primaryWeaponGlowSprite, 0.0f);


		m_sceneController.SetTransparency(m_secondaryWeaponCountLabel, hasDefense ? 1.0f : AppManagerBase<ConfigManager>.instance.gameConfig.m_weaponButtonDisabledAlpha);
		m_sceneController.SetTransparency(m_secondaryWeaponTexture, hasDefense ? 1.0f : SECONDARY_DISABLED_ALPHA);
		m_sceneController.SetTransparency(m_secondaryWeaponRefreshSprite, hasDefense ? 1.0f : AppManagerBase<ConfigManager>.instance.gameConfig.m_weaponButtonDisabledAlpha);
		m_sceneController.SetTransparency(m_secondaryWeaponGlowSprite, 0.0f);
	}
	
	/// <summary>
	/// Disables both buttons and returns every element to full alpha with the glows at 0; with the
	/// buttons disabled, UpdateWeaponButtons keeps the glows hidden.
	/// </summary>
	void OnActionInputStateEnd(Parameters parameters)
	{
		m_secondaryWeaponButton.isEnabled = false;
		m_primaryWeaponButton.isEnabled = false;
		
		float alpha = 1.0f;
		m_sceneController.SetTransparency(m_primaryWeaponButton, alpha );
		m_sceneController.SetTransparency(m_secondaryWeaponButton, alpha );

		m_sceneController.SetTransparency(m_primaryWeaponCountLabel, alpha);
		m_sceneController.SetTransparency(m_primaryWeaponRefreshSprite, alpha);
		m_sceneController.SetTransparency(m_primaryWeaponTexture, alpha); 
		m_sceneController.SetTransparency(m_primaryWeaponGlowSprite, 0.0f);

		m_sceneController.SetTransparency(m_secondaryWeaponCountLabel, alpha);
		m_sceneController.SetTransparency(m_secondaryWeaponTexture, alpha);
		m_sceneController.SetTransparency(m_secondaryWeaponRefreshSprite, alpha);
		m_sceneController.SetTransparency(m_secondaryWeaponGlowSprite, 0.0f);
	}
	
	/// <summary>
	/// Glow alpha follows PingPong over a one-second span, mapped from 1.0 down to 0.2. At
	/// Time.time 1.5, t is 0.5 and alpha is 0.6; at 2.0, t is 0 and alpha is 1.0. The glow is
	/// visible only when this alpha is nonzero and the refresh handler has enabled the sprite.
	/// </summary>
	void UpdateWeaponButtons()
	{		
		// primary weapon glow
		if( m_primaryWeaponButton.isEnabled )
		{
			// ping pong between 0 and 1		
			var t = Mathf.PingPong(Time.time, 1.0f);
			
			// lerp between 1 and 0.2
			var c = Mathf.Lerp (1.0f, 0.2f, t);			
			m_sceneController.SetTransparency(m_primaryWeaponGlowSprite, c);
		}
		else
		{	
			m_sceneController.SetTransparency(m_primaryWeaponGlowSprite, 0.0f);
		}
	
		// secondary weapon glow
		if( m_secondaryWeaponButton.isEnabled )
		{	
			var t = Mathf.PingPong(Time.time, 1.0f);
			var c = Mathf.Lerp (1.0f, 0.2f, t);			
			m_sceneController.SetTransparency(m_secondaryWeaponGlowSprite, c);
		}
		else
		{
			m_sceneController.SetTransparency(m_secondaryWeaponGlowSprite, 0.0f);
		}
				
	}
	

	/// <summary>
	/// Clicks are passed to the scene state manager as the messages OnKnife and OnGun.
	/// </summary>
	public void SecondaryClicked( GameObject sender )
	{
		
		m_sceneController.state.SendMessage("OnKnife");

	}
	
	public void PrimaryClicked( GameObject sender )
	{
		
		m_sceneController.state.SendMessage("OnGun");

	}
	
	void Update()
	{
		StateManager<GameSceneState> stateManager = m_sceneController.state;
		
		// These comparisons rely on the order of the GameSceneState enum. Any combat state, strictly
		// between READY and GAME_RESULT, except ACTION_INPUT,
		// forces both buttons off every frame.
		if( stateManager.CurrentState() > GameSceneState.READY &&
			stateManager.CurrentState() < GameSceneState.GAME_RESULT &&
			stateManager.CurrentState() < GameSceneState.GAME_RESULT &&
		   	stateManager.CurrentState() != GameSceneState.ACTION_INPUT )
		{
			if(m_primaryWeaponButton != null)
			{
				m_primaryWeaponButton.isEnabled = false;	
			}
	
			if(m_secondaryWeaponButton != null)
			{
				m_secondaryWeaponButton.isEnabled = false;	
			}
				
		}

		
		// Runs every frame whatever the state, so the glow alpha always follows the buttons'
		// current isEnabled.
		UpdateWeaponButtons();
	}

	public override void Uninitialize()
	{
		// cleanup
		
		m_sceneController.actionInputState.UnregisterStateEvent( OnActionInputStateStart, StateEventType.START );
		m_sceneController.actionInputState.UnregisterStateEvent( OnActionInputStateEnd, StateEventType.END );
		
		m_sceneController.BroadcastPauseGame -= OnPauseGame;
		
		m_sceneController.player.BroadcastRefreshGun -= OnRefreshPrimaryWeaponButton;
		m_sceneController.player.BroadcastRefreshKnife -= OnRefreshSecondaryWeaponButton;
		
		m_sceneController.opponent.BroadcastRefreshGun -= OnRefreshPrimaryWeaponButton;
		m_sceneController.opponent.BroadcastRefreshKnife -= OnRefreshSecondaryWeaponButton;
	}
}
