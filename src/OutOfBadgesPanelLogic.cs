using System;
using Pelsatia;
using BellesWar;
using UnityEngine;

/// <summary>
/// The panel logic used for the panel shown when the player has run out of badges.
/// 
/// Resources/Scene/TitleScene/OutOfBadgesPanel
/// </summary>
public class OutOfBadgesPanelLogic : PanelLogicBase {

	/// <see cref="OutOfBadgesButtonPanelLogic"/> The panel used for the display of the badge refill buy button.
	private GameObject m_buyButtonPanel;
	private GameObject m_backButtonPanel;
	
	[SerializeField] private GameObject m_paperBg;
	
	private UILabel m_outBadgeLabel;
	private UILabel m_outTimerLabel;
	private UILabel m_quoteLabel;
	
	private string[] m_outOfBadgesQuotes;
	
	private PopDownPanel m_balancePopdown;

	/// <summary>
	/// Initialize this instance of the panel logic.
	/// Resources/Scene/TitleScene/OutOfBadgesPanel
	/// </summary>
	public override void Initialize()
    {
		this.LoadAssetBundleTextures();
		
		m_outOfBadgesQuotes = new string[] {
			"I'm gonna get some fresh air.",
			"I'll go read a book.",
			"I'm gonna listen to a bird.",
			"I'm gonna go commune with nature.",
			"I'm gonna go play my piano.",
			"I'm gonna go dancing.",
			"I'm gonna go to the old swim'n hole.",
			"I'm gonna go learn some new jokes.",
			"I'm gonna go write a poem.",
			"I'm gonna go harvest some lettuce.",
			"I'm gonna go practice my guitar.",
			"I'm gonna go chop down a tree.",
			"I'm gonna go slaughter some cattle.",
			"I'm gonna go rustle up some grub.",
			"I'm gonna take my dog for a walk.",
			"I'm gonna go shear my sheep.",
			"I'm gonna go to the park.",
			"I'm gonna paint my fence.",
			"I'm gonna can some fruit.",
			"I'm gonna bake a loaf of bread.",
			"I'm gonna do the dishes.",
			"I'm gonna go pick some asparagus.",
			"I'm gonna go catch some spiders.",
			"I'm gonna go wrangle some earthworms.",
			"I'm gonna go catch fish.",
			"I'm gonna go ride my pig.",
			"I'm gonna go boil an egg.",
			"I'm gonna feed my goldfish.",
			"I'm gonna round up some firewood.",
			"I'm gonna go out and muck the stable.",
			"I'm gonna go milk the cow.",
			"I'm gonna go churn me some butter.",
			"I'm gonna go pick me some strawberries.",
			"I'm gonna go scour the kitchen sink.",
			"I'm gonna go set my bear trap.",
			"I'm gonna go bark at the moon.",
			"I'm gonna go skin a possum if it's possible.",
			"I'm gonna go slop the hogs.",
			"I'm gonna go spit some watermelon pits.",
			"I'm gonna go catch some lightning bugs.",
			"I'm gonna ride my horse.",
			"I'm gonna fetch me some water.",
			"I'm gonna go close the door.",
			"I'm gonna go write a note.",
			"I'm gonna go fix my wagon.",
		};

        m_backButtonPanel = this.Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
        
        // Do the buy button one next, based on if the player can buy more badge refills or not.
        if (ProfileManager.instance.GetBool(ProfileEnum.LIFE_PURCHASE_AVAILABLE))
        {
            m_buyButtonPanel = this.Attach("TitleScene/BottomRightOOBPanel", UIAnchor.Side.BottomRight);
        }
        
        m_outBadgeLabel = this.transform.Find("BadgeLabel").gameObject.GetComponent<UILabel>();
		m_outTimerLabel = this.transform.Find("BadgeTimerLabel").gameObject.GetComponent<UILabel>();
		m_quoteLabel = this.transform.Find("DescriptionLabel").gameObject.GetComponent<UILabel>();
		
		m_balancePopdown = PanelManager.instance.
			Attach(this.gameObject, null, "Common/PopDownPanel", UIAnchor.Side.Center).GetComponent<PopDownPanel>();
		
		m_balancePopdown.Initialize();
		m_balancePopdown.SetText("Balance: " + CurrencyManager.instance.goldCoinBalance);
		m_balancePopdown.StartAnimation();
		
		int quoteCount = m_outOfBadgesQuotes.Length;
		
		if (quoteCount > 0)
		{
			UILabel label = m_quoteLabel.GetComponent<UILabel>();
			int choice = UnityEngine.Random.Range(0, quoteCount);
			label.text = m_outOfBadgesQuotes[choice];
		}
		
		this.audioManager.Play(AudioClipGroupName.VO_OUT_OF_BADGES);
	}
	
	private void Update() {
		if (m_buyButtonPanel != null && (!ProfileManager.instance.GetBool(ProfileEnum.LIFE_PURCHASE_AVAILABLE)))
		{
			this.Detach(ref m_buyButtonPanel, "TitleScene/BottomRightOOBPanel", UIAnchor.Side.BottomRight);
		}
		
		int lives = ProfileManager.instance.GetInt(ProfileEnum.LIVES);

		m_balancePopdown.SetText("Balance: " + CurrencyManager.instance.goldCoinBalance);
		m_outBadgeLabel.text = lives.ToString();

		TimeSpan time = ConfigManager.instance.nextLivesRefill;

		if (lives < ConfigManager.instance.gameConfig.m_livesMaximum)
        {
			string refillTime = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
			m_outTimerLabel.text = refillTime;
		}
		else
        {
			m_outTimerLabel.text = ConfigManager.instance.m_stringData.m_badgesText;
		}
	}

    public override void Uninitialize()
    {
		if (m_buyButtonPanel != null)
        {
			this.Detach(ref m_buyButtonPanel, "TitleScene/BottomRightOOBPanel", UIAnchor.Side.BottomRight);
		}
		
		this.Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
		
		int lives = ProfileManager.instance.GetInt(ProfileEnum.LIVES);
		// Check for lives greater than zero and check for the invite invitationState
		if (lives > 0 && RematchManager.invitationState == InvitationState.INVITE)
		{
			RematchManager.ShowRecentPopDown();
		}
	}
	
	/// <summary>
	/// Sets the layout by the given aspect ratio for this panel, prepared for the screen reset event.
	/// </summary>
	/// <param name="aspect">
	/// A <see cref="AspectRatio"/> which determines if the layout will be done for portrait or landscape.
	/// </param>
	public override void SetLayout(AspectRatio aspect)
    {
		AspectRatio orientation = aspect.GetOrientation();
		
	    if (orientation == AspectRatio.LANDSCAPE)
        {
			this.m_paperBg.Rotate(90f);
			this.m_paperBg.Scale(706f, 912f);
		}
		else
        {
			this.m_paperBg.Rotate(0f);
			this.m_paperBg.Scale(543f, 700f);
		}
	}
}
