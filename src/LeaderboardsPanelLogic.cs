/*
 * The leaderboards: four tabs show the all-time high scores, the top marshals, the top posses and
 * the contest's leaders (under the contest page, which the contest tab opens) from LeaderboardManager's cached boards, one LeaderboardStat of the board row per entry; stats
 * with no entry are hidden. The player's own rank and score head the panel. Opening the panel asks
 * LeaderboardManager for fresh boards and shows them as they arrive. The back-button panel is
 * attached while the panel lives.
 */
using UnityEngine;
using Pelsatia;

public class LeaderboardsPanelLogic : PanelLogicBase
{
	[SerializeField] private LeaderboardRow m_board;
	[SerializeField] private UIButton m_highScoreButton;
	[SerializeField] private UIButton m_marshalButton;
	[SerializeField] private UIButton m_posseButton;
	[SerializeField] private UIButton m_contestButton;
	[SerializeField] private UILabel m_titleLabel;
	[SerializeField] private UILabel m_myRankLabel;

	private GameObject m_backButtonPanel;
	private LeaderboardType m_shown = LeaderboardType.HIGH_SCORE_ALL_TIME;
	private LeaderboardCache m_shownCache;

	public override void Initialize()
	{
		m_backButtonPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

		UIEventListener.Get(m_highScoreButton.gameObject).onClick = delegate(GameObject sender) { Show(LeaderboardType.HIGH_SCORE_ALL_TIME); };
		UIEventListener.Get(m_marshalButton.gameObject).onClick = delegate(GameObject sender) { Show(LeaderboardType.TOP_13_MARSHALS); };
		UIEventListener.Get(m_posseButton.gameObject).onClick = delegate(GameObject sender) { Show(LeaderboardType.TOP_13_POSSES); };
		// the contest tab shows the contest's leaders under the contest page (entry and fee)
		UIEventListener.Get(m_contestButton.gameObject).onClick = delegate(GameObject sender)
		{
			Show(LeaderboardType.TOP_13_CONTEST);
			PanelManager.instance.Push(ContestInfoPanelLogic.prefabPath, UIAnchor.Side.Center, true);
		};

		LeaderboardManager.Instance.UpdateLeaderboards();
		Show(LeaderboardType.HIGH_SCORE_ALL_TIME);
	}

	public override void Uninitialize()
	{
		Detach(ref m_backButtonPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
	}

	private void Update()
	{
		// the boards are replaced when a download finishes
		if (LeaderboardManager.Instance.GetLeaderboard(m_shown) != m_shownCache)
		{
			Show(m_shown);
		}
	}

	private void Show(LeaderboardType board)
	{
		m_shown = board;
		m_shownCache = LeaderboardManager.Instance.GetLeaderboard(board);

		switch (board)
		{
		case LeaderboardType.TOP_13_MARSHALS:
			m_titleLabel.text = "TOP MARSHALS";
			break;
		case LeaderboardType.TOP_13_POSSES:
			m_titleLabel.text = "TOP POSSES";
			break;
		case LeaderboardType.TOP_13_CONTEST:
			m_titleLabel.text = "PREMIER LEAGUE";
			break;
		default:
			m_titleLabel.text = "HIGH SCORES";
			break;
		}

		int count = (m_shownCache != null) ? m_shownCache.itemCount : 0;
		for (int i = 0; i < m_board.m_stats.Length; i++)
		{
			bool used = i < count;
			NGUITools.SetActive(m_board.m_stats[i].gameObject, used);
			if (used)
			{
				LeaderboardItem item = m_shownCache.GetItemIndex(i);
				m_board.Initialize(board, item.avatarId, item.rank, item.name, ((int)item.score).ToString(), i);
			}
		}

		// the player's own entry comes from the user boards, once they are loaded
		int rank = 0, score = 0;
		if (board == LeaderboardType.TOP_13_MARSHALS)
		{
			if (LeaderboardManager.Instance.GetLeaderboard(LeaderboardType.USER_MARSHAL_RATING) != null)
			{
				LeaderboardManager.Instance.GetMyMarshalData(out rank, out score);
			}
		}
		else if (LeaderboardManager.Instance.GetLeaderboard(LeaderboardType.USER_HIGH_SCORE) != null)
		{
			LeaderboardManager.Instance.GetMyOverallData(out rank, out score);
		}
		m_myRankLabel.text = (board == LeaderboardType.TOP_13_POSSES || board == LeaderboardType.TOP_13_CONTEST) ? string.Empty : string.Format("Your rank: {0}  Score: {1}", rank, score);
	}
}
