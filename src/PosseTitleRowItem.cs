/*
 * Shows one group record as a list row. The row is attached under a grid object with its local
 * transform reset, and the group's title and win/tie/loss line are displayed.
 */
using UnityEngine;

public class PosseTitleRowItem : MonoBehaviour {
	private const string STATUS_LABEL_FORMAT = "Wins:{0} Ties:{1} Losses:{2}";

	[SerializeField] private UILabel m_titleName;
	[SerializeField] private UILabel m_stats;

	public string titleName { get { return m_titleName.text; } }
	public string statsName { get { return m_stats.text; } }

	public void Initialize(string posseTitle, string wins, string ties, string losses, GameObject parent){
		AttachToGrid (parent);

		m_titleName.text = posseTitle;
		// The counts arrive as strings and are inserted verbatim. For example, "3", "1", "2"
		// become "Wins:3 Ties:1 Losses:2".
		m_stats.text = string.Format (STATUS_LABEL_FORMAT, wins, ties, losses);
	}

	private void AttachToGrid(GameObject parent){
		gameObject.transform.parent = (parent != null) ? parent.transform : null;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;
	}

}
