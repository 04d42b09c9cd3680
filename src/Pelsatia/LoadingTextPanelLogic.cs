/*
 * Panel for loading text whose only setup raises the render queue of its inspector-assigned label.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;

namespace Pelsatia {
    public class LoadingTextPanelLogic : PanelLogicBase {

        #region Constants

        public const string PREFAB_PATH = "Common/LoadingTextPanel";

        #endregion

        #region Variables
        #endregion

        #region Externally Settable
        
        public UILabel loadingLabel;
        
        #endregion

        #region Constructor

        public LoadingTextPanelLogic() { }

        #endregion

        #region Events
        #endregion

        #region Methods

        public override void Initialize() {
            // 4002 is one above the fade curtain's 4001, so the label renders on top of it.
            // loadingLabel must be assigned before Initialize runs.
            loadingLabel.material.renderQueue = 4002;
        }
        #endregion
    }
}
