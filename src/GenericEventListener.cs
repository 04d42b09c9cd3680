/*
 * Registers itself as NGUI's generic event handler, survives scene loads, and reports each click
 * to analytics before raising ClickReceived.
 */
using System;
using UnityEngine;
using Pelsatia;

public class GenericEventListener : MonoBehaviour {
	public Action<GameObject> ClickReceived;
	 
	private void Start() {
		UICamera.genericEventHandler = this.gameObject;
		DontDestroyOnLoad(transform.gameObject);
	}

	private void OnClick() {
		// A click that hovers this listener itself is named "Empty" instead of by object name.
		Debug.Log("GENERIC CLICK " + (UICamera.hoveredObject == this.gameObject ? "Empty" : UICamera.hoveredObject.name) + " "+ AppMonoManagerBase<PanelManager>.instance.senderPanelName);
		AppManagerBase<AnalyticsManager>.instance.ReportButton(UICamera.hoveredObject == this.gameObject ? "Empty" : UICamera.hoveredObject.name, UICamera.lastTouchPosition);

		if (ClickReceived != null) {
			ClickReceived(UICamera.hoveredObject);
		}
	}
}
