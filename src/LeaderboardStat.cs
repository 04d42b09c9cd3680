/*
 * Holds the widgets of one leaderboard entry; setting rank, playerAlias or score stores the value
 * and rewrites its label. A missing label leaves the value stored but not shown.
 */
using UnityEngine;

public class LeaderboardStat : MonoBehaviour
{
	public UILabel m_rankOnesLabel;
	public UILabel m_rankTensLabel;
	public UILabel m_rankHundredsLabel;
	public UILabel m_playerAliasLabel;
	public UILabel m_scoreLabel;
	public UITexture m_imageRenderer; // Use this to set the avatar default image in the inspector.
	public Texture2D m_defaultTexture;

	private int m_rank = 0;
	public int rank
	{
		get { return m_rank; }
		set
		{
			m_rank = value;
			UpdateRank();
		}
	}
	private string m_playerAlias = "";
	public string playerAlias
	{
		get { return m_playerAlias; }
		set
		{
			m_playerAlias = value;
			UpdatePlayerAlias();
		}
	}
	private long m_score = 0;
	public long score
	{
		get { return m_score; }
		set
		{
			m_score = value;
			UpdateScore();
		}
	}
	
	private void UpdateRank ()
	{
		// The rank is split into three digit labels only when all three are assigned. For 257 the
		// labels read 2, 5 and 7, and for 1234 the hundreds label reads 12.
		if (m_rankOnesLabel && m_rankTensLabel && m_rankHundredsLabel)
		{
			int d = m_rank;
			m_rankHundredsLabel.text = (d/100).ToString();
			m_rankHundredsLabel.MarkAsChanged();
			d -= 100*(d/100);
			m_rankTensLabel.text = (d/10).ToString();
			m_rankTensLabel.MarkAsChanged();
			d -= 10*(d/10);
			m_rankOnesLabel.text = d.ToString();
			m_rankOnesLabel.MarkAsChanged();
		}
	}
	
	private void UpdatePlayerAlias()
	{
		if (m_playerAliasLabel)
		{
			m_playerAliasLabel.text = m_playerAlias;
			m_playerAliasLabel.MarkAsChanged();
		}
	}
	
	private void UpdateScore ()
	{
		if (m_scoreLabel)
		{
			m_scoreLabel.text = m_score.ToString();
			m_scoreLabel.MarkAsChanged();
		}
	}
}
