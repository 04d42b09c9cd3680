/*
 * Centered panel whose only logic is cleanup: when destroyed, it unregisters its aspect-ratio
 * handler from PanelManager and then runs Uninitialize.
 */
using Holoville.HOTween;
using BellesWar;

namespace Pelsatia {
	public class InputGrabberPanelLogic : PanelLogicBase {
		public const string PREFAB_PATH = "Common/InputGrabberPanel";
		public const UIAnchor.Side ANCHOR =	UIAnchor.Side.Center;

	#region Destructors
		private void OnDestroy() {
            AppMonoManagerBase<PanelManager>.instance.RemoveAspectRatioChangeMethod(SetLayoutAndDynamicUi);
            Uninitialize();
		}
	#endregion
	}
}
