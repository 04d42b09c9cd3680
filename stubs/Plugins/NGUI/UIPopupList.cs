// Stand-in for NGUI's UIPopupList: a drop-down list of items. Choosing an item (UICamera.Type with the
// item's text) sets the selection, which sends OnSelectionChange(item) to the event receiver.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	[SerializeField] private string m_selection = "";

	public string selection
	{
		get { return m_selection; }
		set
		{
			if (m_selection == value)
			{
				return;
			}
			m_selection = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, m_selection, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
