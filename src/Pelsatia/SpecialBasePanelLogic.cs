/*
 * Panel that keeps externally set references to a fade panel and a loading-text panel. When it is
 * uninitialized, including on destroy, it detaches whichever of them are present.
 */
namespace Pelsatia {
    public class SpecialBasePanelLogic : PanelLogicBase {

        #region Constants

        public const string PREFAB_PATH = "Common/SpecialBasePanel";
        public const UIAnchor.Side ANCHOR = UIAnchor.Side.Center;

        #endregion

        #region Variables
        #endregion

        #region Externally Settable

        private UnityEngine.GameObject m_fadePanel;
        private UnityEngine.GameObject m_loadingTextPanel;

        public UnityEngine.GameObject fadePanel {
            get { return m_fadePanel; }
            set { m_fadePanel = value; }
        }

        public UnityEngine.GameObject loadingTextPanel {
            get { return m_loadingTextPanel; }
            set { m_loadingTextPanel = value; }
        }

        /// <summary>
        /// Anchor used when detaching the loading-text panel; the fade panel always uses
        /// FadePanelLogic.ANCHOR.
        /// </summary>
        public UIAnchor.Side loadingTextAnchor { set; get; }

        #endregion

        #region Constructor

        public SpecialBasePanelLogic() { }

        #endregion

        #region Events
        #endregion

        #region Methods

        /// <summary>
        /// Clears both references, so fadePanel and loadingTextPanel must be assigned after
        /// Initialize or they are lost.
        /// </summary>
        public override void Initialize() {
            m_fadePanel = null;
            m_loadingTextPanel = null;
        }

        /// <summary>
        /// Unregisters the aspect-ratio handler from PanelManager before Uninitialize detaches the
        /// children.
        /// </summary>
        private void OnDestroy() {
            AppMonoManagerBase<PanelManager>.instance.RemoveAspectRatioChangeMethod(SetLayoutAndDynamicUi);
            Uninitialize();
        }

        public override void Uninitialize() {

            if (m_fadePanel != null) {
                Detach(ref m_fadePanel, FadePanelLogic.PREFAB_PATH, FadePanelLogic.ANCHOR);
            }

            if (m_loadingTextPanel != null) {
                Detach(ref m_loadingTextPanel, LoadingTextPanelLogic.PREFAB_PATH, loadingTextAnchor);
            }
        }

        #endregion
    }
}
