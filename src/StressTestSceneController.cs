/*
 * Runs a test scene for weapon effects. Awake finds the button, labels, lists and sliders by name,
 * Start builds two players sharing one deck, and OnGenerate plays the effect chosen in the popups.
 * Smoke bomb and dynamite effects take emission and particle multipliers from the sliders and are
 * kept in m_weaponAnims. Every frame, Update feeds frame times into a sliding window, and at the
 * HUD refresh rate it shows FPS and the particle totals of the effects still alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  StressTestSceneController
/// 
/// This class controls operations in the StressTest scene.
/// </summary>
public class StressTestSceneController : MonoBehaviour
{
	// Private Member Variables
	// ---------------------------------------------------
	// Uninitialized variables.
	private UIButton m_btnGenerate;
	/// <summary>
	/// Frame times inside the last m_fpsWindow seconds, oldest first; m_frameDeltaTotal is their
	/// sum.
	/// </summary>
	private Queue<float> m_frameDeltas;
	private float m_frameDeltaTotal;
	private float m_hudRefreshRateRem;
	/// <summary>
	/// The most recent frame time dropped from the window, used to count the part of that frame
	/// still inside it.
	/// </summary>
	private float m_lastFrameDelta;
	private UILabel m_lblFPS;
	private UILabel m_lblParticles;
	private UILabel m_lblSliderParticleMax;
	private UILabel m_lblSliderParticleRate;
	private UIPopupList m_listAnimation;
	private UIPopupList m_listOwner;
	private UIPopupList m_listResult;
	private UISlider m_sliderParticleMax;
	private UISlider m_sliderParticleRate;
	/// <summary>
	/// Effects whose particle counts feed the HUD; entries destroyed since they were added are
	/// pruned in ShowParticles.
	/// </summary>
	private List<WeaponAnimation> m_weaponAnims;
	
	// Initialized variables.
	private CardDeck m_deck;
	private Player m_player;
	private Player m_opponent;
	private GameObject m_currentFirework;
	
	// Public Member Variables
	// ---------------------------------------------------
	/// <summary>
	/// The time window for computing FPS, 1.0 = 1 second.
	/// </summary>
	[Range(0.001f, 5f)]
	public float m_fpsWindow = 1.0f;
	
	/// <summary>
	/// The refresh rate for the HUD, 1.0 = every second.
	/// </summary>
	[Range(0.001f, 1f)]
	public float m_hudRefreshRate = 0.2f;
	public Transform fireworkAimTarget, fireworkSpawnLocation;
	public GameObject[] fireworks;
	public UILabel fireworkLabel;
	// ---------------------------------------------------
	
	// Private Functions
	// ---------------------------------------------------
	// MonoBehaviour Methods
	// -----------------------------

	/** Awake()
	 */
	private void Awake()
	{
		m_btnGenerate = GameObject.Find("GenerateButton").GetComponent<UIButton>();
		UIEventListener.Get(m_btnGenerate.gameObject).onClick = OnGenerate;
		m_btnGenerate.GetComponent<UIAnchor>().panelContainer = m_btnGenerate.transform.parent.GetComponent<UIPanel>();
		m_frameDeltas = new Queue<float>();
		m_hudRefreshRateRem = m_hudRefreshRate;
		m_lblFPS = GameObject.Find("FpsLabel").GetComponent<UILabel>();
		m_lblParticles = GameObject.Find("ParticlesLabel").GetComponent<UILabel>();
		m_listAnimation = GameObject.Find("AnimationList").GetComponent<UIPopupList>();
		m_listOwner = GameObject.Find("OwnerList").GetComponent<UIPopupList>();
		m_listResult = GameObject.Find("ResultList").GetComponent<UIPopupList>();
		m_sliderParticleMax = GameObject.Find("ParticleMaxSlider").GetComponent<UISlider>();
		m_sliderParticleRate = GameObject.Find("ParticleRateSlider").GetComponent<UISlider>();
		m_lblSliderParticleMax = m_sliderParticleMax.transform.Find("Label").GetComponent<UILabel>();
		m_lblSliderParticleRate = m_sliderParticleRate.transform.Find("Label").GetComponent<UILabel>();
		WeaponAnimation.m_stressTestScene = true;
		m_weaponAnims = new List<WeaponAnimation>();
	}

	/** Start()
	 */
	private void Start()
	{
		Pelsatia.ConfigManager.instance.m_cardData = Pelsatia.ConfigManager.instance.GetConfig<CardConfig>(CardConfig.AssetInfo());
		WeaponLoadOut loadout = new WeaponLoadOut(WeaponLoadOut.InitMethod.AI);
		m_deck = new CardDeck();
		// Both players share one deck and pass the same loadout object for both loadout arguments;
		// they are dealt from the deck and then draw one card each.
		m_player = new Player(0, Player.Who.PLAYER, m_deck, loadout, loadout);
		m_opponent = new Player(0, Player.Who.OPPONENT, m_deck, loadout, loadout);
		m_deck.DealCards(0, m_player, m_opponent);
		m_player.DrawCard();
		m_opponent.DrawCard();
	}
	
	/** Update()
	 */
	private void Update()
	{
		UpdateFrames();
		m_hudRefreshRateRem -= Time.deltaTime;
		if(m_hudRefreshRateRem <= 0f)
		{
			ShowFPS();
			ShowParticles();
			
			// Carries the overshoot into the next interval rather than resetting: with a 0.2 rate
			// and -0.05 left, the next refresh comes in 0.15 seconds. The loop adds as many
			// intervals as a long frame skipped, so the HUD still refreshes only once.
			while(m_hudRefreshRateRem <= 0f)
				m_hudRefreshRateRem += m_hudRefreshRate;
		}
	}
	
	// -----------------------------
	
	/** GetTranslatedSliderValue()
	 */
	private float GetTranslatedSliderValue(float sliderValue)
	{
		// Maps the slider to eleven steps by its tenths: 0.35 floors to 3 and gives 0.5, 0.5 gives
		// 1, and only a value of 1 reaches 16. A step outside 0 to 10 logs an error and gives 1.
		switch(Mathf.FloorToInt(sliderValue * 10f))
		{
		case 0:
			return 0f;
		case 1:
			return 0.125f;
		case 2:
			return 0.25f;
		case 3:
			return 0.5f;
		case 4:
			return 0.75f;
		case 5:
			return 1f;
		case 6:
			return 1.5f;
		case 7:
			return 2f;
		case 8:
			return 4f;
		case 9:
			return 8f;
		case 10:
			return 16f;
		}
		
		Debug.LogError("Unsupported sliderValue.");
		return 1f;
	}
	
	/** OnGenerate()
	 */
	private void OnGenerate(GameObject sender)
	{
		// Selecting "Player" makes the player the owner and the opponent the enemy; any other
		// selection reverses them.
		Player owner = m_listOwner.selection == "Player" ? m_player : m_opponent;
		Player enemy = m_listOwner.selection == "Player" ? m_opponent : m_player;
		WeaponResult result = m_listResult.selection == "Success" ? WeaponResult.SUCCESS : WeaponResult.FAILURE;
		WeaponActionLogic action = WeaponActionLogic.CreateFakeAction(owner, result, GameResultIndex.NONE);
		if(m_listAnimation.selection.Contains("Firework"))
		{
			int index;
			// The prefab index is the last character of the selection, so a name ending in 2 plays
			// fireworks[2]. Only indices 0 to 9 can be chosen, and a non-digit ending or an index
			// past the array returns without playing.
			if(!int.TryParse(m_listAnimation.selection[m_listAnimation.selection.Length - 1].ToString(), out index))
				return;
			if(index >= fireworks.Length)
				return;
			// Only one firework plays at a time; the previous one is destroyed first.
			if(m_currentFirework != null)
				GameObject.Destroy(m_currentFirework);
			Quaternion rotation = Quaternion.LookRotation((fireworkAimTarget.position - fireworkSpawnLocation.position).normalized, fireworkSpawnLocation.up);
			m_currentFirework = GameObject.Instantiate(fireworks[index], fireworkSpawnLocation.position, rotation) as GameObject;
			m_currentFirework.particleSystem.Play();
			fireworkLabel.text = "Playing : " + m_currentFirework.name;
		}
		else
		{
			switch(m_listAnimation.selection)
			{
			case "Lasso":
				if(result == WeaponResult.SUCCESS && enemy.PileCount(Player.Pile.DRAW) < CardDeck.CARD_COUNT) m_deck.DealCards(0, enemy);	// a fresh deck before the lassos still running can take the last card
				if(result == WeaponResult.SUCCESS) enemy.DrawCard();	// a card for this lasso to steal, so the effects it overlaps still find one
				LassoAnimation.Play(GameObject.Find("CenterAnchor"), owner, enemy, action, null, null);
				break;
			case "Tequila":
				// The callback receives the spawned animation, whose drunk displacement is cut to
				// a fifth here.
				TequilaAnimation.Play(GameObject.Find("CenterAnchor"), owner, enemy, action, (object o, System.EventArgs e) => {
					TequilaAnimation animation = o as TequilaAnimation;
					animation.drunkDisplaceFactor /= 5f;
				}, null);
				break;
			case "Smoke Bomb":
				SmokebombAnimation.Play(GameObject.Find("CenterAnchor"), owner, enemy, action, (object o, System.EventArgs e) => {
					SmokebombAnimation animation = o as SmokebombAnimation;
					// Multipliers are read from the sliders at spawn time, and the effect is
					// registered so ShowParticles counts it.
					animation.emissionRateMultiplier = GetTranslatedSliderValue(m_sliderParticleRate.sliderValue);
					animation.maxParticlesMultiplier = GetTranslatedSliderValue(m_sliderParticleMax.sliderValue);
					m_weaponAnims.Add(animation);
				}, null);
				break;
			case "Dynamite":
				DynamiteAnimation.Play(GameObject.Find("CenterAnchor"), owner, enemy, action, (object o, System.EventArgs e) => {
					DynamiteAnimation animation = o as DynamiteAnimation;
					animation.emissionRateMultiplier = GetTranslatedSliderValue(m_sliderParticleRate.sliderValue);
					animation.maxParticlesMultiplier = GetTranslatedSliderValue(m_sliderParticleMax.sliderValue);
					m_weaponAnims.Add(animation);
				}, null);
				break;
			default:
				Debug.LogError("Unsupported animation selection.");
				break;
			}
		}
	}
	
	/** OnParticleMaxSliderChange()
	 */
	private void OnParticleMaxSliderChange(float sliderValue)
	{
		m_lblSliderParticleMax.text = string.Format("{0}x Max", GetTranslatedSliderValue(sliderValue));
	}
	
	/** OnParticleRateSliderChange()
	 */
	private void OnParticleRateSliderChange(float sliderValue)
	{
		m_lblSliderParticleRate.text = string.Format("{0}x Rate", GetTranslatedSliderValue(sliderValue));
	}
	
	/** OnSelectionChange()
	 */
	private void OnSelectionChange(string selectedItem)
	{
		// Any popup change replays the current selection at once, with this object as sender.
		OnGenerate(this.gameObject);
	}
	
	/** ShowFPS()
	 */
	private void ShowFPS()
	{
		float manualPartialRatio = 0f;
		if(m_lastFrameDelta > 0f)
		{
			// Estimates the fraction of the last dropped frame that still lies inside the window.
			// With a 1-second window, 58 frames totalling 0.98 and a dropped frame of 0.02, the
			// ratio is 1, so fps = (58 + 1) / 1 = 59, which falls in the green band.
			manualPartialRatio = (m_fpsWindow - m_frameDeltaTotal) / m_lastFrameDelta;
		}
		
		float fps = (m_frameDeltas.Count + manualPartialRatio) / m_fpsWindow;
		m_lblFPS.text = string.Format("FPS: {0:F2}", fps);
		// Colour bands: 60 and up is light grey, 31 to 60 green, 29 to 31 yellow, 27 to 29 orange,
		// and below 27 red.
		if(fps >= 60)
		{
			m_lblFPS.color = new Color(0.9f, 0.9f, 0.9f);
		}
		else if(fps >= 31)
		{
			m_lblFPS.color = new Color(0f, 0.9f, 0f);
		}
		else if(fps >= 29)
		{
			m_lblFPS.color = new Color(0.9f, 0.9f, 0f);
		}
		else if(fps >= 27)
		{
			m_lblFPS.color = new Color(0.9f, 0.45f, 0f);
		}
		else
		{
			m_lblFPS.color = new Color(0.9f, 0f, 0f);
		}
	}
	
	/** ShowParticles()
	 */
	private void ShowParticles()
	{
		int particles = 0;
		for(int i = 0; i < m_weaponAnims.Count; ++i)
		{
			// Destroyed effects test false and are removed; i-- keeps the index on the element
			// that slid into this slot.
			if(m_weaponAnims[i])
			{
				particles += m_weaponAnims[i].particleCount;
			}
			else
			{
				m_weaponAnims.RemoveAt(i--);
			}
		}
		
		m_lblParticles.text = string.Format("{0} particles", particles);
		int systems = m_weaponAnims.Count;
		m_lblParticles.text += string.Format("\n{0} systems", systems);
		float ppsAvg = 0f;
		if(systems > 0)
		{
			// Average particles per system; it stays 0 when there are no systems, so there is no
			// division by zero.
			ppsAvg = (float)particles / systems;
		}
		
		m_lblParticles.text += string.Format("\n{0} pps", ppsAvg);
	}
	
	/** UpdateFrames()
	 */
	private void UpdateFrames()
	{
		m_frameDeltas.Enqueue(Time.deltaTime);
		m_frameDeltaTotal += Time.deltaTime;
		
		// Drops the oldest frames until the window sums to at most m_fpsWindow; the last one
		// dropped is kept for the partial-frame estimate in ShowFPS.
		while(m_frameDeltaTotal > m_fpsWindow)
		{
			m_lastFrameDelta = m_frameDeltas.Dequeue();
			m_frameDeltaTotal -= m_lastFrameDelta;
		}
	}
	// -----------------------------
}
