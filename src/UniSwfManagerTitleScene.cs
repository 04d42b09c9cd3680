using UnityEngine;

public class UniSwfManagerTitleScene : UniSwfManager {
	void Awake() {
	}

	public void SetupSwf(GameSwfAnims animID, GameObject swfObj) {
		AddSwf(GameSwfAnims.PAWN_STARS_LOGO, swfObj);
	}
}
