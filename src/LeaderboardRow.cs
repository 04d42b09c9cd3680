/*
 * Fills one leaderboard row made of LeaderboardStat widgets. Initialize writes an image, alias,
 * rank and score into the widget at index, then resets the row's local transform under its parent.
 * The posse board shows a fixed panel texture; other boards show the avatar for avatarId. m_count
 * is never raised in this class, so statsLeft equals the widget count and RemoveRemainingStats
 * removes every widget.
 */
using UnityEngine;
using Pelsatia;

public class LeaderboardRow : MonoBehaviour
{
	public LeaderboardStat[] m_stats;
	public GameObject firstPlaceRibbon;
	public GameObject rankingGroup;

	private int m_count = 0;
	private bool m_init = false;

	public int statsLeft
	{ 
		get 
		{
			return m_stats != null ? Mathf.Max( m_stats.Length - m_count, 0 ) : 0;
		}
	}
	
	// Consumes the widgets in the row and assigns values.
	public void Initialize(LeaderboardType leaderboard, string avatarId, int rank, string name, string score, int index = 0)
	{
		// An index outside m_stats skips the widget writes, but the transform reset below still
		// runs.
		if( m_stats != null && index < m_stats.Length )
		{
			if (firstPlaceRibbon != null && rankingGroup != null )
			{
				// The first-place ribbon replaces the ranking digits only for rank 1.
				firstPlaceRibbon.SetActive(rank == 1 ? true : false);
				rankingGroup.SetActive (rank == 1 ? false : true);
			}
			LeaderboardStat stat = m_stats[index];
			if (stat)
			{
				if (leaderboard == LeaderboardType.TOP_13_POSSES)
				{
					stat.m_imageRenderer.mainTexture = AppMonoManagerBase<PanelManager>.instance.GetTexture("BW_Posse_Button_SD");
				}
				else
				{
					stat.m_imageRenderer.mainTexture = AppManagerBase<AvatarManager>.instance.GetAvatarImageById(avatarId);
				}
				stat.m_imageRenderer.MarkAsChanged();
				stat.m_playerAliasLabel.text = name;
				stat.m_playerAliasLabel.MarkAsChanged();
				// Ranks of zero or below are shown as 0; the rank setter redraws the digit labels.
				if (rank > 0)
					stat.rank = rank;
				else
					stat.rank = 0;
				stat.m_scoreLabel.text = score;
				stat.m_scoreLabel.MarkAsChanged();
			}
		}
		GameObject rowObject = this.gameObject as GameObject;
		NGUITools.MarkParentAsChanged( rowObject );
		rowObject.transform.localPosition = Vector3.zero;
		rowObject.transform.localRotation = Quaternion.identity;
		rowObject.transform.localScale = Vector3.one;
	}
	
	public void RemoveRemainingStats()
	{
		for (int i = m_count; i < m_stats.Length; i++)
		{
			if( m_stats[i] )
			{
				m_stats[i].gameObject.transform.parent = null;
				NGUITools.Destroy( m_stats[i].gameObject );
			}
		}
	}

	void Update()
	{
		// On its first frame the row removes any UIPanel it carries, and later frames do nothing.
		if( m_init == false )
		{
			UIPanel myPanel = gameObject.GetComponent<UIPanel>();
			if( myPanel )
			{
				Destroy( myPanel );
			}
			m_init = true;
		}
	}
}
