/*
 * Holds the panel manager's shared state: variant names, handler shapes, a queued-action record, a
 * per-panel record, read-only properties, and the fields for the panel stack, action queue,
 * texture bundles and scene anchors. Public requests such as Push, Replace and Back wrap a handler
 * and its arguments in a PanelAction and enqueue it. Update then drains the queue, and each
 * handler builds or tears down PanelData entries on m_panels. PanelData looks up the panel's logic
 * component on every InvokeLogic call and runs the callback only when that component exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pelsatia;
using Object = UnityEngine.Object;

namespace Pelsatia
{
    /// <summary>
    /// Manages the game's UI panels.
    /// </summary>
    public partial class PanelManager : AppMonoManagerBase<PanelManager>
    {
        #region Constants

        // feature name
        public const string FEATURE = "Panel";

        // variant names
        public const string EMBEDDED_VARIANT = "Embedded";
        public const string DEFAULT_VARIANT = "Default";
        public const string ELVIRA_VARIANT = "Elvira";
        public const string HOLIDAY_VARIANT = "Holiday";

        // panel layers
        public const string PANEL_LAYER_HIDDEN = "Default";
        public const string PANEL_LAYER_VISIBLE = "UI";

        // prefab path root
        public const string PREFAB_PATH_ROOT = "Prefabs/UIPanels/";

        // debug data
        private const DebugFilter.Level  DEBUG_LEVEL  = DebugFilter.Level.WARNINGS;
        private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
        private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

        // download timeout
        private const int DOWNLOAD_TIMEOUT = 0;

        #endregion

        #region Delegates

        private delegate void PanelLogicBaseHandler(PanelLogicBase panelLogic);
        /// <summary>
        /// HandleEnable and HandleDisable match this shape, with PanelEnabling or PanelDisabling as
        /// the reason.
        /// </summary>
        private delegate void PanelLogicManagerVarsHandler<ReasonT>(PanelLogicBase panelLogic, PanelLogicManagerVars managerVars, ReasonT reason);
        private delegate void SpecialBasePanelLogicHandler(SpecialBasePanelLogic panelLogic);

        /// <summary>
        /// Every queued handler takes this full argument set, even when it ignores most of it, so
        /// one PanelAction record can carry any request.
        /// </summary>
        private delegate void PanelActionHandler(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback);

        #endregion

        #region Structures

        // structure of a queued up panel action
        private class PanelAction
        {
            /// <summary>
            /// ProcessActionQueue compares this against HandleFadeOut and HandleShowLoadingText to
            /// leave those actions out of analytics reporting.
            /// </summary>
            public PanelActionHandler Call;
            public string PrefabPath;
            public UIAnchor.Side Anchor;
            public bool DeactivateMe;
            public Parameters SenderParams;
            /// <summary>
            /// Only some handlers use this: HandleBackTo calls it with null sender and args, and
            /// HandleFadeOut subscribes it to the fade panel's FadeOutDone.
            /// </summary>
            public EventHandler Callback;

            public PanelAction(PanelActionHandler call, string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
            {
                Call = call;
                PrefabPath = prefabPath;
                Anchor = anchor;
                DeactivateMe = deactivateMe;
                SenderParams = senderParams;
                Callback = callback;
            }
        }

        // structure of stored panel data
        private class PanelData
        {
            // panel game object
            public GameObject Panel;

            // required construct variables
            public Object PrefabObject;
            /// <summary>
            /// Stack panels are stored with a null PrefabObject, so IsMatchingPanel identifies them
            /// by this path plus Anchor alone. The dynamic-content helpers also compare its last
            /// '/' segment with the holiday names.
            /// </summary>
            public string PrefabPath;
            public UIAnchor.Side Anchor;
            /// <summary>
            /// When true, a missing logic component is not reported, and Attach and Detach skip the
            /// lifecycle calls.
            /// </summary>
            public bool IsDynamicBundleContent;
            /// <summary>
            /// ShowPanel does not reparent child panels; it only toggles whether they are active.
            /// </summary>
            public bool IsChild;
            /// <summary>
            /// DeactivateCurrent clears this and ActivateCurrent sets it again, each acting only
            /// when the flag differs, so repeated calls do nothing.
            /// </summary>
            public bool IsActive;

            // cached manager vars
            public PanelLogicManagerVars ManagerVars;

            // any child panels
            public ArrayList ChildPanels;

            /// <summary>
            /// Panel must be assigned before InvokeLogic runs below. If the panel has no
            /// PanelLogicBase, ManagerVars stays null, and later reason-based InvokeLogic calls log
            /// and skip.
            /// </summary>
            public PanelData(GameObject panel, Object prefabObject, string prefabPath, UIAnchor.Side anchor, bool isDynamicBundleContent, bool isChild, Parameters senderParams)
            {
                Panel = panel;
                PrefabObject = prefabObject;
                PrefabPath = prefabPath;
                Anchor = anchor;
                IsDynamicBundleContent = isDynamicBundleContent;
                IsChild = isChild;
                IsActive = true;

                // cache the manager vars
                InvokeLogic(delegate(PanelLogicBase pl)
                {
                    // HandleEnable and HandleDisable read and write isPanelEnabled on this cached
                    // object.
                    ManagerVars = pl.GetManagerVars();
                    // Holds the sender parameters from Push or Replace; it is null for attached
                    // children and the built-in panels.
                    ManagerVars.senderParams = senderParams;
                });

                // initialize the child panel list
                ChildPanels = new ArrayList();
            }

            /// <summary>
            /// Matches on SpecialBasePanelLogic rather than PanelLogicBase; the lambda's parameter
            /// type picks this overload for the special base panel.
            /// </summary>
            public void InvokeLogic(SpecialBasePanelLogicHandler callback)
            {
                SpecialBasePanelLogic panelLogic = Panel.GetComponent<SpecialBasePanelLogic>();
                if (panelLogic != null)
                {
                    callback(panelLogic);
                }
                else
                {
                    // dynamic content like snow can be null, so don't report errors
                    if (!IsDynamicBundleContent)
                    {
                        // With IsChild true, a null PrefabObject, path "Common/FadePanel" and
                        // anchor Center, this logs "The child panel Common/FadePanel anchored at
                        // Center has no logic script."
                        instance.m_debug.LogError(PanelManager.FormatError("The{0}panel {1} anchored at {2} has no logic script.", prefabObject: PrefabObject, prefabPath: PrefabPath, anchor: Anchor, isChild: IsChild), 0);
                    }
                }
            }
            public void InvokeLogic(PanelLogicBaseHandler callback)
            {
                PanelLogicBase panelLogic = Panel.GetComponent<PanelLogicBase>();
                if (panelLogic != null)
                {
                    callback(panelLogic);
                }
                else
                {
                    // dynamic content like snow can be null, so don't report errors
                    if (!IsDynamicBundleContent)
                    {
                        instance.m_debug.LogError(PanelManager.FormatError("The{0}panel {1} anchored at {2} has no logic script.", prefabObject: PrefabObject, prefabPath: PrefabPath, anchor: Anchor, isChild: IsChild), 0);
                    }
                }
            }
            /// <summary>
            /// Both the component and the cached ManagerVars must exist; if either is missing, the
            /// callback is skipped and one combined message is logged.
            /// </summary>
            public void InvokeLogic<ReasonT>(PanelLogicManagerVarsHandler<ReasonT> callback, ReasonT reason)
            {
                PanelLogicBase panelLogic = Panel.GetComponent<PanelLogicBase>();
                if ((panelLogic != null) && (ManagerVars != null))
                {
                    callback(panelLogic, ManagerVars, reason);
                }
                else
                {
                    // dynamic content like snow can be null, so don't report errors
                    if (!IsDynamicBundleContent)
                    {
                        instance.m_debug.LogError(PanelManager.FormatError("The{0}panel {1} anchored at {2} either has no logic script, or there is a problem accessing the ManagerVars.", prefabObject: PrefabObject, prefabPath: PrefabPath, anchor: Anchor, isChild: IsChild), 0);
                    }
                }
            }
        };

        #endregion

        #region Properties

        /// <summary>
        /// CheckCachedBundles sets this once every variant has been requested. The per-variant
        /// complete flags are set separately, in the load callbacks or on the skip paths.
        /// </summary>
        public static bool isInitialized { get { return s_isInitialized; } }

        /// <summary>
        /// Queuing an action clears the manager flag and Disable() clears the panel flag, so either
        /// one can hold input off.
        /// </summary>
        public bool isInputEnabled { get { return m_isInputEnabledFromManager && m_isInputEnabledFromPanel; } }

        public int panelCount { get { return m_panels.Count; } }

        /// <summary>
        /// Returns the top panel's m_panelName, or an empty string when the stack is empty or its
        /// top panel has no logic. ProcessActionQueue reports this value before and after each
        /// reportable action.
        /// </summary>
        public string senderPanelName
        {
            get
            {
                string name = string.Empty;
                if (m_panels.Count > 0)
                {
                    Peek().InvokeLogic(delegate(PanelLogicBase pl)
                    {
                        name = pl.m_panelName;
                    });
                }
                return name;
            }
        }

        public GameObject uiRoot { get { return m_uiRoot; } }

        public float zIncrement { get { return m_zIncrement; } }

        /// <summary>
        /// Looked up on every access; the aspect-ratio add and remove methods need this component
        /// on the same GameObject.
        /// </summary>
        private PanelUpdater panelUpdater { get { return gameObject.GetComponent<PanelUpdater>(); } }

        #endregion

        #region Member Variables

        // texture bundle variables
        private static TextureConfig s_embeddedConfig = null;
        private static AssetBundle s_embeddedTextureBundle = null;
        /// <summary>
        /// Each variant's complete flag is set whether its load succeeded, failed or was skipped.
        /// GetTexture logs "not ready" only while the bundle is null and this flag is still false.
        /// </summary>
        private static bool s_isEmbeddedDownloadComplete = false;
        private static TextureConfig s_defaultConfig = null;
        private static AssetBundle s_defaultTextureBundle = null;
        private static bool s_isDefaultDownloadComplete = false;
        private static TextureConfig s_holidayConfig = null;
        private static AssetBundle s_holidayTextureBundle = null;
        private static bool s_isHolidayDownloadComplete = false;
        private static TextureConfig s_elviraConfig = null;
        private static AssetBundle s_elviraTextureBundle = null;
        private static bool s_isElviraDownloadComplete = false;
        private static bool s_isInitialized = false;

        // construct variables
        public bool m_enableTextureSwap = false;
        /// <summary>
        /// Each UIAnchor.Side maps to one on-screen and one off-screen anchor, and ShowPanel moves
        /// a root panel between the pair. An unassigned anchor makes the lookup log an error and
        /// return null.
        /// </summary>
        [SerializeField] private GameObject m_anchorOnScreenBottom = null;
        [SerializeField] private GameObject m_anchorOnScreenBottomLeft = null;
        [SerializeField] private GameObject m_anchorOnScreenBottomRight = null;
        [SerializeField] private GameObject m_anchorOnScreenCenter = null;
        [SerializeField] private GameObject m_anchorOnScreenTop = null;
        [SerializeField] private GameObject m_anchorOnScreenTopLeft = null;
        [SerializeField] private GameObject m_anchorOnScreenTopRight = null;
        [SerializeField] private GameObject m_anchorOffScreenBottom = null;
        [SerializeField] private GameObject m_anchorOffScreenBottomLeft = null;
        [SerializeField] private GameObject m_anchorOffScreenBottomRight = null;
        [SerializeField] private GameObject m_anchorOffScreenCenter = null;
        [SerializeField] private GameObject m_anchorOffScreenTop = null;
        [SerializeField] private GameObject m_anchorOffScreenTopLeft = null;
        [SerializeField] private GameObject m_anchorOffScreenTopRight = null;
        /// <summary>
        /// If this is left unassigned, ResetGameObjects looks for a "Camera" child under the UI
        /// root.
        /// </summary>
        [SerializeField] private GameObject m_uiRootCamera = null;
        [SerializeField] private float m_zRoot = 0.0f;
        /// <summary>
        /// A root panel's z is m_zRoot + m_zIncrement * (stack count + 1), added to its local
        /// position. With the defaults 0 and -10, a panel pushed onto a stack of two gets -30.
        /// </summary>
        [SerializeField] private float m_zIncrement = -10.0f;
        /// <summary>
        /// Used instead when the parent object has a PanelLogicBase, so a child is offset -5 in z
        /// from its parent by default.
        /// </summary>
        [SerializeField] private float m_zIncrementChild = -5.0f;

        // cache variables
        private Stack<PanelData> m_panels = null;
        /// <summary>
        /// QueuePanelChange fills this and Update drains it through ProcessActionQueue. CleanUp
        /// also drains it at once, and a scene load clears pending actions first.
        /// </summary>
        private Queue<PanelAction> m_panelActionQueue = null;
        /// <summary>
        /// Kept outside m_panels, so clearing the stack never destroys it; the fade and
        /// loading-text panels attach to it as children.
        /// </summary>
        private PanelData m_specialBasePanelData = null;
        /// <summary>
        /// Shown whenever input is disabled, and hidden again only when both input flags are true.
        /// </summary>
        private PanelData m_inputGrabberPanelData = null;
        private bool m_isInputEnabledFromManager = false;
        private bool m_isInputEnabledFromPanel = true;
        /// <summary>
        /// CreatePopup refuses to make a second popup while this is set, so each Show method
        /// destroys the current one first.
        /// </summary>
        private PopupBase m_currentPopup = null;
        private GameObject m_uiRoot = null;

        #endregion
    }
}
