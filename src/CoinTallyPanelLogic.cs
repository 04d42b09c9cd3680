/*
 * Shows the post-match coin and score tally, then waits for the player to continue. Initialize
 * derives the coins earned and bonus points from the bet, adds the bonus to the player's score,
 * starts the purse update, and starts the balance banner. Banner drop and raise events advance
 * m_tallyType: a drop flies the counter value in and tweens m_tallyValue, which Update writes into
 * the active banner each frame. A raise either moves on to the score tally after a win or reveals
 * the continue button, which invokes every registered dismiss action.
 */
using BellesWar;
using Holoville.HOTween;
using System;
using Pelsatia;
using UnityEngine;

public class CoinTallyPanelLogic : PanelLogicBase
{
	private enum TallyType
	{
		NONE,
		CURRENCY,
		SCORE
	}

	private const int SCORE_BONUS_SCALE = 5;

	private const string WIN_MSG = "Coins Earned";

	private const string SCORE_BONUS_MSG = "Score Bonus";

	[SerializeField]
	private GameObject m_continueButton;

	[SerializeField]
	private UILabel m_coinCounter;

	[SerializeField]
	private UILabel m_tallyTypeLabel;

	[SerializeField]
	private PopDownPanel m_balancePopDown;

	[SerializeField]
	private PopDownPanel m_scorePopDown;

	[SerializeField]
	private GameObject m_animatedValueContainer;

	private int m_coinsEarned;

	private bool m_playerWin;

	private int m_initialBalance;

	private int m_finalBalance;

	private int m_initialScore;

	private int m_finalScore;

	private int m_betAmount;

	private int m_pointsFromCoins;

	/// <summary>
	/// Tweened by name in OnPopDownDrop and read by Update each frame.
	/// </summary>
	public float m_tallyValue;

	private CoinTallyPanelLogic.TallyType m_tallyType = CoinTallyPanelLogic.TallyType.CURRENCY;

	/// <summary>
	/// Multicast delegate built up by RegisterCoinTallyDismissAction.
	/// </summary>
	private Action CoinTallyDismissAction;

	public override void Initialize()
	{
		this.m_animatedValueContainer.SetActive(false);
		this.m_balancePopDown.Initialize();
		this.m_scorePopDown.Initialize();
		int playerScore = AppMonoManagerBase<GlobalManager>.instance.player.score;
		int opponentScore = AppMonoManagerBase<GlobalManager>.instance.opponent.player.score;
		this.m_betAmount = AppMonoManagerBase<GlobalManager>.instance.player.GetBetAmount();
		AppManagerBase<AnalyticsManager>.instance.AppFlowBettingValueSelected(this.m_betAmount);
		// A tie counts as a win.
		this.m_playerWin = (playerScore >= opponentScore);
		this.m_coinsEarned = 0;
		// A win earns twice the bet in coins plus bet / 5 bonus points, using integer division. A
		// bet of 100 gives 200 coins and 20 points, and a bet of 4 gives 8 coins and 0 points. A
		// loss gives nothing.
		this.m_coinsEarned = ((!this.m_playerWin) ? 0 : (2 * this.m_betAmount));
		this.m_tallyTypeLabel.text = "Coins Earned";
		this.m_pointsFromCoins = ((!this.m_playerWin) ? 0 : (this.m_betAmount / 5));
		UIEventListener.Get(this.m_continueButton).onClick = new UIEventListener.VoidDelegate(this.OnContinueClicked);
		NGUITools.SetActive(this.m_continueButton, false);
		this.m_initialBalance = AppManagerBase<CurrencyManager>.instance.goldCoinBalance;
		this.m_finalBalance = this.m_initialBalance + this.m_coinsEarned;
		this.m_initialScore = playerScore;
		this.m_finalScore = this.m_initialScore + this.m_pointsFromCoins;
		// The score is raised here, before any animation. This is why the results panel rereads
		// player.score after dismissal.
		AppMonoManagerBase<GlobalManager>.instance.player.AddScore(this.m_pointsFromCoins, GameResultIndex.MATCH_POINTS);
		if (this.m_playerWin)
		{
			LeaderboardManager.Instance.ReportWin(this.m_finalScore);
		}
		CoroutineTracker routines = AppMonoManagerBase<CoroutineManager>.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
		// The purse coroutine receives the coins earned, which is 0 on a loss.
		AppMonoManagerBase<CoroutineManager>.instance.AddCoroutine(routines, (!this.m_playerWin) ? 0 : this.m_coinsEarned, 0, new CoroutineManager.Iterator(AppManagerBase<CurrencyManager>.instance.UpdatePurse));
		this.m_coinCounter.text = this.m_coinsEarned.ToString();
		this.m_scorePopDown.SetText("Final Score: " + this.m_initialScore);
		this.m_tallyValue = (float)this.m_initialBalance;
		// Only the balance banner is wired now. The score banner gets its events in
		// OnPopDownRaise, and only after a win.
		this.m_balancePopDown.RegisterPopDownDropEvent(new Action(this.OnPopDownDrop));
		this.m_balancePopDown.RegisterPopDownRaiseEvent(new Action(this.OnPopDownRaise));
		this.m_balancePopDown.SetText("Balance: " + this.m_initialBalance);
		this.m_balancePopDown.StartAnimation();
		// Bullet holes are hidden in portrait and restored by Uninitialize under the same
		// orientation check.
		if (PanelExtensionMethods.GetOrientation(PanelManager.GetAspectRatio()) == AspectRatio.PORTRAIT)
		{
			ResultScreenPanelBreaker.ToggleBulletHoles(false);
		}
	}

	public void RegisterCoinTallyDismissAction(Action action)
	{
		// Each registration is appended, so all registered actions run in order on continue.
		this.CoinTallyDismissAction = (Action)Delegate.Combine(this.CoinTallyDismissAction, action);
	}

	private void OnContinueClicked(GameObject sender)
	{
		if (this.CoinTallyDismissAction != null)
		{
			this.CoinTallyDismissAction.Invoke();
		}
	}

	/// <summary>
	/// After the currency banner rises, a win switches to the score tally and starts the score
	/// banner. A loss, or the end of the score tally, shows the continue button.
	/// </summary>
	private void OnPopDownRaise()
	{
		switch (this.m_tallyType)
		{
		case CoinTallyPanelLogic.TallyType.CURRENCY:
			if (this.m_playerWin)
			{
				this.m_tallyType = CoinTallyPanelLogic.TallyType.SCORE;
				this.m_tallyValue = (float)this.m_initialScore;
				this.m_tallyTypeLabel.text = "Score Bonus";
				this.m_coinCounter.text = this.m_pointsFromCoins.ToString();
				this.m_scorePopDown.RegisterPopDownDropEvent(new Action(this.OnPopDownDrop));
				this.m_scorePopDown.RegisterPopDownRaiseEvent(new Action(this.OnPopDownRaise));
				this.m_scorePopDown.StartAnimation();
			}
			else
			{
				NGUITools.SetActive(this.m_continueButton, true);
			}
			break;
		case CoinTallyPanelLogic.TallyType.SCORE:
			NGUITools.SetActive(this.m_continueButton, true);
			break;
		}
	}

	/// <summary>
	/// Picks the target for the active tally and flies a copy of the counter text in from the
	/// counter's position over 0.75 s. It spins the copy through 16 yoyo loops of 0.046875 s, also
	/// 0.75 s in total. After that it tweens m_tallyValue to the target, then brings the active
	/// banner back up; that banner's raise event is the one registered to OnPopDownRaise.
	/// </summary>
	private void OnPopDownDrop()
	{
		float value = 0f;
		switch (this.m_tallyType)
		{
		case CoinTallyPanelLogic.TallyType.CURRENCY:
			value = (float)this.m_finalBalance;
			break;
		case CoinTallyPanelLogic.TallyType.SCORE:
			value = (float)this.m_finalScore;
			break;
		}
		this.m_animatedValueContainer.SetActive(true);
		this.m_animatedValueContainer.transform.Find("AnimatedValue").GetComponent<UILabel>().text = this.m_coinCounter.text;
		Sequence sequence = new Sequence();
		float time = 0f;
		this.m_animatedValueContainer.transform.rotation = Quaternion.identity;
		sequence.Insert(time, HOTween.From(this.m_animatedValueContainer.transform, 0.75f, new TweenParms().Prop("localPosition", this.m_coinCounter.transform.localPosition).OnComplete(delegate
		{
			this.audioManager.Play(AudioClipGroupName.SFX_POINTS);
			this.m_animatedValueContainer.SetActive(false);
		})));
		sequence.Insert(time, HOTween.To(this.m_animatedValueContainer.transform, 0.046875f, new TweenParms().Prop("rotation", new Vector3(0f, 0f, 180f)).Loops(16, LoopType.YoyoInverse)));
		// AppendInterval(0) returns the sequence's current end, so the value tween starts after
		// the fly-in and spin.
		time = sequence.AppendInterval(0f);
		sequence.Insert(time, HOTween.To(this, 0.75f, new TweenParms().Prop("m_tallyValue", value).OnComplete(delegate(TweenEvent p_callbackData)
		{
			switch (this.m_tallyType)
			{
			case CoinTallyPanelLogic.TallyType.CURRENCY:
				this.m_balancePopDown.BringBannerBackUp(1f);
				break;
			case CoinTallyPanelLogic.TallyType.SCORE:
				this.m_scorePopDown.BringBannerBackUp(1f);
				break;
			}
		}, new object[0])));
		sequence.Play();
	}

	/// <summary>
	/// Writes the truncated tween value into whichever banner matches the current tally type.
	/// </summary>
	private void Update()
	{
		switch (this.m_tallyType)
		{
		case CoinTallyPanelLogic.TallyType.CURRENCY:
			this.m_balancePopDown.SetText("Balance: " + (int)this.m_tallyValue);
			break;
		case CoinTallyPanelLogic.TallyType.SCORE:
			this.m_scorePopDown.SetText("Final Score: " + (int)this.m_tallyValue);
			break;
		}
	}

	public override void Uninitialize()
	{
		if (PanelExtensionMethods.GetOrientation(PanelManager.GetAspectRatio()) == AspectRatio.PORTRAIT)
		{
			ResultScreenPanelBreaker.ToggleBulletHoles(true);
		}
	}
}
