/*
 * Shared groundwork for the panels in this code. Extension methods place, rotate and scale
 * GameObjects, writing to a UITexture's cached transform when one exists and to the plain
 * transform otherwise. A small state object is handed out once to whoever manages a panel.
 * PanelLogicBase wires each panel to the global managers in Awake, offers empty lifecycle hooks,
 * and forwards child attach, detach, enable and disable requests to the PanelManager singleton
 * with the panel as parent. SetLayoutAndDynamicUi pushes a layout to the panel and then to its
 * dynamic and gamepad UI objects.
 */
using Pelsatia;
using BellesWar;
using UnityEngine;
using System.Linq;


namespace Pelsatia {
    public static class PanelExtensionMethods {
        /// <summary>
        /// Writes (x, y) to the UIAnchor's relativeOffset. A null object or a missing UIAnchor is
        /// only logged, and nothing changes.
        /// </summary>
        public static void Anchor(this GameObject go, float x, float y) {    
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to anchor is null." );
                return;
            }

            var anchor = go.GetComponent<UIAnchor>();
            if ( anchor != null ) {
                anchor.relativeOffset = new UnityEngine.Vector2( x, y );
            } else {
                Debug.LogError( "There is no UIAnchor component on " + go.name );
            }
        }


        /// <summary>
        /// Keeps only the ORIENTATION bits so orientation can be compared on its own, as
        /// PopupNormal does against LANDSCAPE.
        /// </summary>
        public static AspectRatio GetOrientation(this AspectRatio aspect) {
            return aspect & AspectRatio.ORIENTATION;
        }

        /// <summary>
        /// Sets local x and y and keeps the current local z. A UITexture's cachedTransform is used
        /// when one is present.
        /// </summary>
        public static void Position(this GameObject go, float x, float y ) {
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to position is null." );
                return;
            }
            
            UITexture tex = go.GetComponent<UITexture>();
            if ( tex != null ) {
                tex.cachedTransform.localPosition = new Vector3( x, y, tex.cachedTransform.localPosition.z );
            } else {
                if ( go.transform == null ) {
                    Debug.LogError( "The GameObject's Transform you wish to position is null." );
                    return;
                }
                go.transform.localPosition = new Vector3( x, y, go.transform.localPosition.z );
            }
        }


        /// <summary>
        /// z is a local Euler angle in degrees; the x and y angles are kept.
        /// </summary>
        public static void Rotate(this GameObject go, float z ) {
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to rotate is null." );
                return;
            }
            
            UITexture tex = go.GetComponent<UITexture>();
            if ( tex != null ) {
                tex.cachedTransform.localEulerAngles = new Vector3( tex.cachedTransform.localEulerAngles.x, tex.cachedTransform.localEulerAngles.y, z );
            } else {
                if ( go.transform == null ) {
                    Debug.LogError( "The GameObject's Transform you wish to rotate is null." );
                    return;
                }
                go.transform.localEulerAngles = new Vector3( go.transform.localEulerAngles.x, go.transform.localEulerAngles.y, z );
            }
        }

        /// <summary>
        /// Sets local x and y scale only, leaving the z scale untouched.
        /// </summary>
        public static void Scale(this GameObject go, float x, float y) {
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to scale is null." );
                return;
            }
            
            UITexture tex = go.GetComponent<UITexture>();
            if ( tex != null ) {
                tex.cachedTransform.localScale = new Vector3( x, y, tex.cachedTransform.localScale.z );
            } else {
                if ( go.transform == null ) {
                    Debug.LogError( "The GameObject's Transform you wish to scale is null." );
                    return;
                }
                go.transform.localScale = new Vector3( x, y, go.transform.localScale.z );
            }
        }

        /// <summary>
        /// Sets the label's lineWidth. Without a UILabel, only an error is logged.
        /// </summary>
        public static void SetMaxWidth( this GameObject go, int x ) {
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to modify is null." );
                return;
            }
            
            UILabel label = go.GetComponent<UILabel>();
            if ( label != null ) {
                label.lineWidth = x;
            } else {
                Debug.LogError( "There is no UILabel component on " + go.name );
            }
        }

        /// <summary>
        /// Counterpart of Position that changes only local z and leaves x and y.
        /// </summary>
        public static void SetZIndex(this GameObject go, float z ) {
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to position is null." );
                return;
            }
            
            UITexture tex = go.GetComponent<UITexture>();
            if ( tex != null ) {
                tex.cachedTransform.localPosition = new Vector3( tex.cachedTransform.localPosition.x, tex.cachedTransform.localPosition.y, z );
            } else {
                if ( go.transform == null ) {
                    Debug.LogError( "The GameObject's Transform you wish to position is null." );
                    return;
                }
                go.transform.localPosition = new Vector3( go.transform.localPosition.x, go.transform.localPosition.y, z );
            }
        }

        /// <summary>
        /// Changes only the local z scale, the partner of Scale.
        /// </summary>
        public static void SetZScale(this GameObject go, float z ) {
            if ( go == null ) {
                Debug.LogError( "The GameObject you wish to scale is null." );
                return;
            }
            
            UITexture tex = go.GetComponent<UITexture>();
            if ( tex != null ) {
                tex.cachedTransform.localScale = new Vector3( tex.cachedTransform.localScale.x, tex.cachedTransform.localScale.y, z );
            } else {
                if ( go.transform == null ) {
                    Debug.LogError( "The GameObject's Transform you wish to scale is null." );
                    return;
                }
                go.transform.localScale = new Vector3( go.transform.localScale.x, go.transform.localScale.y, z );
            }
        }
    }

    /// <summary>
    /// Per-panel state held by whoever claimed it through GetManagerVars. New instances start
    /// enabled, with no sender parameters.
    /// </summary>
    public class PanelLogicManagerVars {
        public PanelLogicManagerVars() {
            isPanelEnabled = true;
            senderParams = null;
        }

        public bool isPanelEnabled { get; set; }
        public Parameters senderParams { get; set; }
    }

    /// <summary>
    /// MonoBehaviour base for panel logic. Subclasses override the virtual hooks, and the base
    /// supplies manager accessors, the one-time claim of PanelLogicManagerVars, and helpers that
    /// call PanelManager.
    /// </summary>
    public abstract class PanelLogicBase : MonoBehaviour {
        /// <summary>
        /// Button anchor offsets per layout. The right-side values mirror the left ones with the
        /// opposite sign, and Y is the same in both layouts.
        /// </summary>
        public const float BUTTON_ANCHOR_X_LEFT_LANDSCAPE = 0.1f;
        public const float BUTTON_ANCHOR_X_LEFT_DEFAULT = 0.04f;

        public const float BUTTON_ANCHOR_X_RIGHT_LANDSCAPE = -0.1f;
        public const float BUTTON_ANCHOR_X_RIGHT_DEFAULT = -0.04f;

        public const float BUTTON_ANCHOR_Y_LANDSCAPE = 0.025f;
        public const float BUTTON_ANCHOR_Y_DEFAULT = 0.025f;

        public const float BUTTON_SCALE_LANDSCAPE = 1.65f;
        public const float BUTTON_SCALE_DEFAULT = 1.0f;

        /// <summary>
        /// Cached in Awake; it is null when GlobalManager has no networkBase.
        /// </summary>
        private NetworkConnectInterface m_networkConnectInterface;

        [SerializeField]
        protected bool m_overrideZIncrement = false; //so the UIs can choose to set their own initial z depth if they dont want to use the auto z increment feature if UIPanels system
        [SerializeField]
        protected float m_worldZDepth = 0f;

        public string m_panelName = string.Empty;

        /// <summary>
        /// coreInterface and globalManager both return GlobalManager.instance, seen through
        /// different types.
        /// </summary>
        protected CoreInterface coreInterface {
            get {
                return GlobalManager.instance;
            }
        }

        protected GlobalManager globalManager {
            get {
                return GlobalManager.instance;
            }
        }

        protected BellesWar.AudioManager audioManager {
            get {
                return globalManager.GetAudioManager();
            }
        }

        protected UniSwfManager uniSwfManager {
            get {
                return globalManager.uniSwfManager;
            }
        }

        protected NetworkConnectInterface networkConnectInterface {
            get { return m_networkConnectInterface; }
        }

        /// <summary>
        /// True only when this panel's own flag and PanelManager's global input switch are both on.
        /// It reads m_managerVars, so GetManagerVars must have been called first.
        /// </summary>
        protected bool isPanelEnabled {
            get { return m_managerVars.isPanelEnabled && AppMonoManagerBase<PanelManager>.instance.isInputEnabled; }
        }

        protected Parameters senderParams {
            get { return m_managerVars.senderParams; }
        }

        /// <summary>
        /// Creates the state object on first use and hands it out once. The first caller gets the
        /// instance; every later call logs an error and returns null, so only one owner can write
        /// the panel's enabled flag and sender parameters.
        /// </summary>
        public PanelLogicManagerVars GetManagerVars() {
            if (m_managerVars == null) {
                m_managerVars = new PanelLogicManagerVars();
                return m_managerVars;
            } else {
                Debug.LogError("The ManagerVars instance ref has already been claimed!");
                return null;
            }
        }

        PanelLogicManagerVars m_managerVars = null;

        protected void LoadAssetBundleTextures() {
            if (AppMonoManagerBase<PanelManager>.instance.m_enableTextureSwap) {
                //Swap for any of those bundle textures if any is found
                foreach (Transform child in transform.Cast<Transform>().
                    Where(obj => obj.gameObject.activeSelf != true)) {
                    // Inactive direct children are switched on first, because
                    // GetComponentsInChildren without includeInactive skips them. They stay active
                    // afterwards, and inactive objects deeper in the hierarchy are still skipped.
                    child.gameObject.SetActive(true);
                }

                UITexture[] textures = GetComponentsInChildren<UITexture>();

                for (int i = 0; i < textures.Length; ++i) {
                    if (textures[i].mainTexture != null) {
                        // The lookup uses the current texture's name. When PanelManager returns no
                        // match, the prefab's texture stays.
                        Texture2D newTexture = AppMonoManagerBase<PanelManager>.instance.GetTexture(textures[i].mainTexture.name);

                        if (newTexture != null) {
                            textures[i].mainTexture = newTexture;
                        }
                    }
                }
            } else {
                Debug.LogError("Skip texture swap for panel " + name);
            }
        }

        /// <summary>
        /// Caches the network connect interface. When m_panelName was left empty in the inspector,
        /// it falls back to the GameObject's name.
        /// </summary>
        private void Awake() {
            m_networkConnectInterface = globalManager.networkBase != null ? globalManager.networkBase.connectNetwork : null;

            if (string.IsNullOrEmpty(m_panelName)) {
                m_panelName = name;
            }
        }

        /// <summary>
        /// The world z is replaced by m_worldZDepth, once at Start, only when m_overrideZIncrement
        /// is set; x and y are kept.
        /// </summary>
        private void Start() {
            if (m_overrideZIncrement) {
                transform.position = new UnityEngine.Vector3(transform.position.x, transform.position.y, m_worldZDepth);
            }
        }

        /// <summary>
        /// The lifecycle hooks below are empty here, so overriding any of them is optional and
        /// calling base does nothing.
        /// </summary>
        public virtual void Initialize() {

        }

        public virtual void SetLayout(AspectRatio aspect) {

        }

        public virtual void Activate(PanelActivation reason) {

        }

        public virtual void Enable(PanelEnabling reason) {

        }

        public virtual void Disable(PanelDisabling reason) {

        }

        public virtual void Deactivate(PanelDeactivation reason) {

        }

        public virtual void Uninitialize() {

        }
 
        /// <summary>
        /// Asks PanelManager to attach the prefab at prefabPath to this panel's GameObject with the
        /// given anchor, and returns whatever PanelManager.Attach returns. With no PanelManager, it
        /// logs and returns null.
        /// </summary>
        protected GameObject Attach(string prefabPath, UIAnchor.Side anchor) {
            if (AppMonoManagerBase<PanelManager>.instance != null) {
                return AppMonoManagerBase<PanelManager>.instance.Attach(gameObject, null, prefabPath, anchor);
            } 
            Debug.Log("PanelManager.instance is null!");
            return null;
            
        }

        /// <summary>
        /// Forwards this GameObject, prefabPath and anchor to PanelManager.Detach, passing null as
        /// the second argument just as Attach does. With no PanelManager, it only logs.
        /// </summary>
        protected void Detach(ref GameObject childPanel, string prefabPath, UIAnchor.Side anchor) {
            if (AppMonoManagerBase<PanelManager>.instance != null) {
                AppMonoManagerBase<PanelManager>.instance.Detach(gameObject, null, prefabPath, anchor);
            } else {
                Debug.Log("PanelManager.instance is null!");
            }

        }

        /// <summary>
        /// This overload takes a child GameObject and is distinct from the virtual Disable hook. It
        /// asks PanelManager to disable childPanel with this panel as parent and reason PARENT.
        /// </summary>
        protected void Disable(GameObject childPanel) {
            if (AppMonoManagerBase<PanelManager>.instance != null) {
                AppMonoManagerBase<PanelManager>.instance.Disable(gameObject, childPanel, PanelDisabling.PARENT);
            } else {
                Debug.Log("PanelManager.instance is null!");
            }
        }

        /// <summary>
        /// Mirror of the Disable overload: it enables childPanel with reason PARENT.
        /// </summary>
        protected void Enable(GameObject childPanel) {
            if (AppMonoManagerBase<PanelManager>.instance != null) {
                AppMonoManagerBase<PanelManager>.instance.Enable(gameObject, childPanel, PanelEnabling.PARENT);
            } else {
                Debug.Log("PanelManager.instance is null!");
            }
        }

        /// <summary>
        /// Calls SetLayout, then SetDynamicUi on every DynamicUiController in this hierarchy
        /// (inactive ones included), then SetOriginalScale on each GamepadUiObject. The incoming
        /// aspect is replaced by LANDSCAPE first, so all of them receive LANDSCAPE whatever the
        /// caller passes.
        /// </summary>
        public void SetLayoutAndDynamicUi(AspectRatio aspect) {
            aspect = AspectRatio.LANDSCAPE;
            SetLayout(aspect);

            DynamicUiController[] controllers = GetComponentsInChildren<DynamicUiController>(true);
            foreach (DynamicUiController controller in controllers) {
                controller.SetDynamicUi(aspect);
            }

            GamepadUiObject[] gamepadUiObjects = GetComponentsInChildren<GamepadUiObject>(true);
            foreach (GamepadUiObject gObj in gamepadUiObjects) {
                gObj.SetOriginalScale();
            }
        }
	}
}
