/*
 * Registers nothing on Awake; callers supply each animation through SetupSwf.
 */
using UnityEngine;

public class UniSwfManagerTitleScene : UniSwfManager {
	void Awake() {
	}

	public void SetupSwf(GameSwfAnims animID, GameObject swfObj) {
		AddSwf(animID, swfObj);
	}
}
