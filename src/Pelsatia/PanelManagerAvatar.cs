using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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
        #region MonoManager Lifecycle

        protected override void OnConstruct(
            ref DebugFilter.Level level,
            ref DebugFilter.Detail detail,
            ref DebugFilter.Output output,
            ref string spacer)
        {
            level  = DebugFilter.Level.WARNINGS;
            detail = DebugFilter.Detail.FUNCTION;
            output = DebugFilter.Output.UI_LOG;
        }

        protected override void OnAwake()
        {
            // create stack
            m_panels = new Stack<PanelData>();

            // create panel action queue
            m_panelActionQueue = new Queue<PanelAction>();

            // reset game objects
            ResetGameObjects();
        }

        protected override void OnStart()
        {
        }

        protected override void OnDuplicateDetected()
        {
            // copy construct variables from the new oe
            instance.m_enableTextureSwap = m_enableTextureSwap;
            instance.m_anchorOnScreenBottom = m_anchorOnScreenBottom;
            instance.m_anchorOnScreenBottomLeft = m_anchorOnScreenBottomLeft;
            instance.m_anchorOnScreenBottomRight = m_anchorOnScreenBottomRight;
            instance.m_anchorOnScreenCenter = m_anchorOnScreenCenter;
            instance.m_anchorOnScreenTop = m_anchorOnScreenTop;
            instance.m_anchorOnScreenTopLeft = m_anchorOnScreenTopLeft;
            instance.m_anchorOnScreenTopRight = m_anchorOnScreenTopRight;
            instance.m_anchorOffScreenBottom = m_anchorOffScreenBottom;
            instance.m_anchorOffScreenBottomLeft = m_anchorOffScreenBottomLeft;
            instance.m_anchorOffScreenBottomRight = m_anchorOffScreenBottomRight;
            instance.m_anchorOffScreenCenter = m_anchorOffScreenCenter;
            instance.m_anchorOffScreenTop = m_anchorOffScreenTop;
            instance.m_anchorOffScreenTopLeft = m_anchorOffScreenTopLeft;
            instance.m_anchorOffScreenTopRight = m_anchorOffScreenTopRight;
            instance.m_uiRootCamera = m_uiRootCamera;
            instance.m_zRoot = m_zRoot;
            instance.m_zIncrement = m_zIncrement;
            instance.m_zIncrementChild = m_zIncrementChild;

            // flag ourselves as destroyed
            m_isDestroyed = true;

            // destroy ourselves
            DestroyImmediate(gameObject);
        }

        #endregion

        #region Common Resources

        // function called when the level has been loaded
        private void OnLevelWasLoaded(int level)
        {
            // reset the game objects
            ResetGameObjects();
        }

        // reset the game objects
        private void ResetGameObjects()
        {
            // find the ui root
            m_uiRoot = GameObject.Find("UI Root (2D)");
            if (m_uiRoot == null)
            {
                m_debug.LogError("The PanelManager is unable to find the UI Root.");
            }
            // find the ui root camera
            else if (m_uiRootCamera == null)
            {
                Transform objectTransform = m_uiRoot.transform.Find("Camera");
                if (objectTransform == null)
                {
                    m_debug.LogError("The PanelManager is unable to find the UI Root Camera.");
                }
                else
                {
                    m_uiRootCamera = objectTransform.gameObject;
                }
            }

            // check that special base panel is not null
            if ((m_specialBasePanelData == null) ||
                (m_specialBasePanelData.Panel == null))
            {
                // instaniate a special base panel
                GameObject specialBasePanel =
                    NewPanel(
                        parent: GetAnchorOnScreen(UIAnchor.Side.Center),
                        prefabObject: GetPrefab("Common/SpecialBasePanel"));

                // create the panel data for this special base panel
                m_specialBasePanelData = new PanelData(panel: specialBasePanel, prefabObject: null, prefabPath: "Common/SpecialBasePanel", anchor: UIAnchor.Side.Center, isDynamicBundleContent: false, isChild: false, senderParams: null);

                // execute Awake-like method(s)
                m_specialBasePanelData.InvokeLogic(delegate(SpecialBasePanelLogic pl)
                {
                    pl.Initialize();
                    pl.SetLayoutAndDynamicUi(GetAspectRatio());
                    AddAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                });
            }

            // check that input grabber panel is not null
            if ((m_inputGrabberPanelData == null) ||
                (m_inputGrabberPanelData.Panel == null))
            {
                // instaniate a special base panel
                GameObject inputGrabberPanel =
                    NewPanel(
                        parent: GetAnchorOffScreen(UIAnchor.Side.Center),
                        prefabObject: GetPrefab("Common/InputGrabberPanel"));

                // create the panel data for this input grabber panel
                m_inputGrabberPanelData = new PanelData(panel: inputGrabberPanel, prefabObject: null, prefabPath: "Common/InputGrabberPanel", anchor: UIAnchor.Side.Center, isDynamicBundleContent: false, isChild: false, senderParams: null);
                m_inputGrabberPanelData.InvokeLogic(delegate(PanelLogicBase pl)
                {
                    pl.Initialize();
                    pl.SetLayoutAndDynamicUi(GetAspectRatio());
                    AddAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                });
            }

            // clear the panel action queue
            m_panelActionQueue.Clear();

            // clean up the panels for the new scene
            CleanUp();

            // enable input
            EnableInput(isFromManager: true, overridePanel: true);
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Initialize the PanelManager.
        /// </summary>
        /// <param name="tracker">Optional tracker to use for the operation.</param>
        /// <param name="parameter">Parameters that are returned to the callback via the coroutine interface.</param>
        /// <param name="callback">Callback to be executed after the operation is complete.</param>
        public void Initialize(CoroutineTracker tracker, System.Object parameter = null, CoroutineManager.Callback callback = null)
        {
            CoroutineManager.instance.AddCoroutineCallback(tracker, parameter, DOWNLOAD_TIMEOUT,
                new CoroutineManager.Iterator(CheckCachedBundles), callback);
        }

        // coroutine to determine if the texture bundles are cached and ready to load
        private IEnumerator CheckCachedBundles(CoroutineIterator iterator)
        {
            // create the child tracker
            CoroutineTracker childTracker = iterator.childOrNewTracker;

            AppManager.State currentState = AppManager.instance.currentState;

            // load the embedded background loops
            s_embeddedConfig = ConfigManager.instance.GetConfig<TextureConfig>(TextureConfig.AssetInfo(FEATURE, EMBEDDED_VARIANT));
            if (s_embeddedConfig != null)
            {
                AppBundleInfo embeddedBundle = AppBundleInfo.GetBundle(s_embeddedConfig.m_bundles, currentState);
                if (embeddedBundle != null)
                {
                    AppManager.instance.LoadBundleResource(childTracker, NewLoadParameters(EMBEDDED_VARIANT, embeddedBundle), DOWNLOAD_TIMEOUT, delegate(CoroutineInterface routine)
                    {
                        AppManager.LoadBundleParameters parameters = routine.parameter as AppManager.LoadBundleParameters;
                        if (!routine.failed && (parameters.bundle != null))
                        {
                            s_embeddedTextureBundle = parameters.bundle;

                            if (Debug.isDebugBuild)
                            {
                                UnityEngine.Object[] objects = s_embeddedTextureBundle.LoadAll(typeof(Texture2D));
                                foreach (UnityEngine.Object obj in objects)
                                {
                                    m_debug.LogVerbose("Embedded " + obj.GetType().ToString() + ": " + obj.name);
                                }
                            }
                        }
                        else
                        {
                            m_debug.LogError("Embedded panel texture download failed: " + parameters.assetInfo.name);
                        }
                        s_isEmbeddedDownloadComplete = true;
                    });
                }
                else
                {
                    m_debug.LogError("Embedded panel texture bundle missing: " + currentState);
                    s_isEmbeddedDownloadComplete = true;
                }
            }
            else
            {
                m_debug.LogError("Embedded panel config missing: " + currentState);
                s_isEmbeddedDownloadComplete = true;
            }

            // load the default background loops
            s_defaultConfig = ConfigManager.instance.GetConfig<TextureConfig>(TextureConfig.AssetInfo(FEATURE, DEFAULT_VARIANT));
            if (s_defaultConfig != null)
            {
                AppBundleInfo defaultBundle = AppBundleInfo.GetBundle(s_defaultConfig.m_bundles, currentState);
                if (defaultBundle != null)
                {
                    AppManager.instance.LoadBundleCacheOrCdn(childTracker, NewLoadParameters("Default", defaultBundle), DOWNLOAD_TIMEOUT, delegate(CoroutineInterface routine)
                    {
                        AppManager.LoadBundleParameters parameters = routine.parameter as AppManager.LoadBundleParameters;
                        if (!routine.failed && (parameters.bundle != null))
                        {
                            s_defaultTextureBundle = parameters.bundle;
                            if (Debug.isDebugBuild)
                            {
                                UnityEngine.Object[] objects = s_defaultTextureBundle.LoadAll(typeof(Texture2D));
                                foreach (UnityEngine.Object obj in objects)
                                {
                                    m_debug.LogVerbose("Default " + obj.GetType().ToString() + ": " + obj.name);
                                }
                            }
                        }
                        else
                        {
                            m_debug.LogWarning("Default panel texture download failed: " + parameters.assetInfo.name);
                        }
                        s_isDefaultDownloadComplete = true;
                    });
                }
                else
                {
                    m_debug.LogError("Default panel texture bundle missing: " + currentState);
                    s_isDefaultDownloadComplete = true;
                }
            }
            else
            {
                m_debug.LogError("Default panel config missing: " + currentState);
                s_isDefaultDownloadComplete = true;
            }

            // load the elvira background loops
            s_elviraConfig = ConfigManager.instance.GetConfig<TextureConfig>(TextureConfig.AssetInfo(FEATURE, ELVIRA_VARIANT));
            if (s_elviraConfig != null)
            {
                AppBundleInfo elviraBundle = AppBundleInfo.GetBundle(s_elviraConfig.m_bundles, currentState);
                if (elviraBundle != null)
                {
                    AppManager.instance.LoadBundleCacheOrCdn(childTracker, NewLoadParameters(ELVIRA_VARIANT, elviraBundle), DOWNLOAD_TIMEOUT, delegate(CoroutineInterface routine)
                    {
                        AppManager.LoadBundleParameters parameters = routine.parameter as AppManager.LoadBundleParameters;
                        if (!routine.failed && (parameters.bundle != null))
                        {
                            s_elviraTextureBundle = parameters.bundle;
                        }
                        else
                        {
                            m_debug.LogWarning("Elvira panel texture download failed: " + parameters.assetInfo.name);
                        }
                        s_isElviraDownloadComplete = true;
                    });
                }
                else
                {
                    m_debug.Log("Elvira panel texture bundle skipped: " + currentState);
                    s_isElviraDownloadComplete = true;
                }
            }
            else
            {
                m_debug.LogError("Elvira panel config missing: " + currentState);
                s_isElviraDownloadComplete = true;
            }

            // load the holiday DLC panels
            BellesWar.HolidayConfig holidayConfig =
                ConfigManager.instance.GetConfig<BellesWar.HolidayConfig>(
                    BellesWar.HolidayConfig.AssetInfo());
            s_holidayConfig = ConfigManager.instance.GetConfig<TextureConfig>(TextureConfig.AssetInfo(FEATURE, HOLIDAY_VARIANT));
            if (holidayConfig == null)
            {
                m_debug.LogError("Holiday config missing: " + currentState);
                s_isHolidayDownloadComplete = true;
            }
            else if (!holidayConfig.m_isActive)
            {
                m_debug.Log("Holiday config is inactive.");
                s_isHolidayDownloadComplete = true;
            }
            else if (s_holidayConfig == null)
            {
                m_debug.LogError("Holiday panel config missing: " + currentState);
                s_isHolidayDownloadComplete = true;
            }
            else
            {
                AppBundleInfo holidayBundle = AppBundleInfo.GetBundle(s_holidayConfig.m_bundles, currentState);
                if (holidayBundle != null)
                {
                    AppManager.instance.LoadBundleCacheOrCdn(childTracker, NewLoadParameters(HOLIDAY_VARIANT, holidayBundle), DOWNLOAD_TIMEOUT, delegate(CoroutineInterface routine)
                    {
                        AppManager.LoadBundleParameters parameters = routine.parameter as AppManager.LoadBundleParameters;
                        if (!routine.failed && (parameters.bundle != null))
                        {
                            s_holidayTextureBundle = parameters.bundle;

                            if (Debug.isDebugBuild)
                            {
                                UnityEngine.Object[] objects = s_holidayTextureBundle.LoadAll(typeof(Texture2D));
                                foreach (UnityEngine.Object obj in objects)
                                {
                                    m_debug.LogVerbose("Holiday " + obj.GetType().ToString() + ": " + obj.name);
                                }
                            }
                        }
                        else
                        {
                            m_debug.LogWarning("Holiday panel texture download failed: " + parameters.assetInfo.name);
                        }
                        s_isHolidayDownloadComplete = true;
                    });
                }
                else
                {
                    m_debug.Log("Holiday panel texture bundle skipped: " + currentState);
                    s_isHolidayDownloadComplete = true;
                }
            }

            // flag initalization complete
            s_isInitialized = true;

            yield return null;
        }

        private AppManager.LoadBundleParameters NewLoadParameters(string variant, AppBundleInfo bundle)
        {
            return new AppManager.LoadBundleParameters(TextureManager.BundleInfo(FEATURE, variant), bundle, null);
        }

        /// <summary>
        /// Gets the texture asset from the cached asset bundle.
        /// </summary>
        /// <returns>Returns the texture asset.</returns>
        /// <param name="textureName">The texture asset name.</param>
        public Texture2D GetTexture(string textureName)
        {
            // first, check for elvira textures
            if (s_elviraTextureBundle != null)
            {
                if (BellesWar.DeckManager.instance.currentDeck.deckType == BellesWar.DeckType.ELVIRA)
                {
                    Texture2D texture = s_elviraTextureBundle.Load(textureName) as Texture2D;
                    if (texture != null)
                    {
                        return texture;
                    }
                }
            }
            else if (!s_isElviraDownloadComplete)
            {
                m_debug.LogError("elvira texture bundle not ready");
            }

            // then check if holiday textures
            if (s_holidayTextureBundle != null)
            {
                Texture2D texture = s_holidayTextureBundle.Load(textureName) as Texture2D;
                if (texture != null)
                {
                    return texture;
                }
            }
            else if (!s_isHolidayDownloadComplete)
            {
                m_debug.LogError("holiday texture bundle not ready");
            }

            // then grab the firstpass textures
            if (s_defaultTextureBundle != null)
            {
                Texture2D texture = s_defaultTextureBundle.Load(textureName) as Texture2D;
                if (texture != null)
                {
                    return texture;
                }
            }
            else if (!s_isDefaultDownloadComplete)
            {
                m_debug.LogError("default texture bundle not ready");
            }

            // finally check embedded textures
            if (s_embeddedTextureBundle != null)
            {
                Texture2D texture = s_embeddedTextureBundle.Load(textureName) as Texture2D;
                if (texture != null)
                {
                    return texture;
                }
            }
            else if (!s_isEmbeddedDownloadComplete)
            {
                m_debug.LogError("embedded texture bundles not ready");
            }

            return null;
        }

        /// <summary>
        /// The method does no operation, it's here so button components have a method to invoke.
        /// </summary>
        public static void NoOperation()
        {
            // the method does no operation, it's here so button components have a method to invoke
        }

        public static string FormatError(string format, Object prefabObject, string prefabPath, UIAnchor.Side anchor)
        {
            return FormatError(format, prefabObject, prefabPath, anchor, false);
        }

        public static string FormatError(string format, Object prefabObject, string prefabPath, UIAnchor.Side anchor, bool isChild)
        {
            return String.Format(format, isChild ? " child " : " ", prefabObject ? prefabObject.ToString() : prefabPath, anchor.ToString());
        }

        /// <summary>
        /// Gets the string representation of the closest common aspect ratio.
        /// </summary>
        /// <returns>The aspect ratio.</returns>
        public static AspectRatio GetAspectRatio()
        {
            float aspectRatio = GetAspectRatioFloat();

            // landscape modes
            // NOTE: don't compare floats with '==' due to rounding errors
            if (aspectRatio > 1.7f && aspectRatio <= 1.85f)
            {
                return AspectRatio.LANDSCAPE_16_9;
            }
            if (aspectRatio > 1.55f && aspectRatio <= 1.7f)
            {
                return AspectRatio.LANDSCAPE_16_10;
            }
            if (aspectRatio > 1.45f && aspectRatio <= 1.55f)
            {
                return AspectRatio.LANDSCAPE_3_2;
            }
            if (aspectRatio > 1.3f && aspectRatio <= 1.37f)
            {
                return AspectRatio.LANDSCAPE_4_3;
            }
            if (aspectRatio > 1.0f)
            {
                return AspectRatio.LANDSCAPE;
            }

            // porttrait modes
            if (aspectRatio >= 0.72f && aspectRatio < 0.78f) // above rounding for 120%, 2048x1536, aspect portrait = 2:2.666 = 0.75
            {
                return AspectRatio.PORTRAIT_3_4;
            }
            if (aspectRatio >= 0.63f && aspectRatio < 0.70f)
            {
                return AspectRatio.PORTRAIT_2_3;
            }
            if (aspectRatio >= 0.60f && aspectRatio < 0.63f) // above rounding for 150%, 1920x1200, aspect portrait = 1.5:2.4 = 0.625
            {
                return AspectRatio.PORTRAIT_10_16;
            }
            if (aspectRatio >= 0.52f && aspectRatio < 0.60f) // above rounding for 375x667, aspect portrait = 9:16 = 0.5625
            {
                return AspectRatio.PORTRAIT_9_16;
            }
            if (aspectRatio < 1.0f)
            {
                return AspectRatio.PORTRAIT;
            }

            return AspectRatio.DEFAULT;
        }

        /// <summary>
        /// Gets the float value of the aspect ratio.
        /// </summary>
        /// <returns>The float value of the aspect ratio.</returns>
        public static float GetAspectRatioFloat()
        {
            return (float)Screen.width / (float)Screen.height;
        }

        /// <summary>
        /// Add an aspect ratio change method.
        /// </summary>
        /// <param name="myMethod">The method to be called.</param>
        public void AddAspectRatioChangeMethod(Action<AspectRatio> myMethod)
        {
            if (myMethod != null)
            {
                panelUpdater.OnAspectRatioChange += myMethod;
            }
            else
            {
                m_debug.LogError("The delegate you wish to add is null.");
            }
        }

        /// <summary>
        /// Remove an aspect ratio change method.
        /// </summary>
        /// <param name="myMethod">The method to be removed.</param>
        public void RemoveAspectRatioChangeMethod(Action<AspectRatio> myMethod)
        {
            if (myMethod != null)
            {
                panelUpdater.OnAspectRatioChange -= myMethod;
            }
            else
            {
                m_debug.LogError("The delegate you wish to remove is null.");
            }
        }

        /// <summary>
        /// Closes the active panel and activates and disables the previous one, if any.
        /// </summary>
        public void Back()
        {
            QueuePanelChange(HandleBack, string.Empty, UIAnchor.Side.Center, false, null, null);
        }

        /// <summary>
        /// Closes the active panel (and all panels in between) until the specified panel is open, then activates and disables the active panel.
        /// </summary>
        /// <param name="prefabPath">The prefab path to a panel to go back to.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        public void BackTo(string prefabPath, UIAnchor.Side anchor = UIAnchor.Side.Center)
        {
            BackTo(prefabPath: prefabPath, anchor: anchor, callback: null);
        }

        /// <summary>
        /// Closes the active panel (and all panels in between) until the specified panel is open, then activates and disables the active panel.
        /// </summary>
        /// <param name="prefabPath">The prefab path to a panel to go back to.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        /// <param name="callback">A callback executed once the queued request has been processed.</param>
        public void BackTo(string prefabPath, UIAnchor.Side anchor, EventHandler callback)
        {
            QueuePanelChange(HandleBackTo, prefabPath, anchor, false, null, callback);
        }

        /// <summary>
        /// Cleans up various panel resources.  Use with care.
        /// </summary>
        public void CleanUp()
        {
            // queue the clean up effort
            QueuePanelChange(HandleCleanUp, string.Empty, UIAnchor.Side.Center, false, null, null);

            // process action queue immediately (for now)
            ProcessActionQueue();
        }

        /// <summary>
        /// Shows the cover-screen fade panel.
        /// </summary>
        public void FadeOut(EventHandler callback)
        {
            QueuePanelChange(HandleFadeOut, "Common/FadePanel", UIAnchor.Side.Center, false, null, callback);
        }

        /// <summary>
        /// Pushes a panel onto the stack.
        /// </summary>
        /// <param name="prefabPath">The panel prefab's path.</param>
        /// <param name="deactivateMe">Whether or not to deactivate the active panel prior to pushing the new panel onto the stack.</param>
        public void Push(string prefabPath, bool deactivateMe = false)
        {
            Push(prefabPath: prefabPath, anchor: UIAnchor.Side.Center, deactivateMe: deactivateMe, senderParams: null);
        }

        /// <summary>
        /// Pushes a panel onto the stack.
        /// </summary>
        /// <param name="prefabPath">The panel prefab's path.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        /// <param name="deactivateMe">Whether or not to deactivate the active panel prior to pushing the new panel onto the stack.</param>
        public void Push(string prefabPath, UIAnchor.Side anchor, bool deactivateMe)
        {
            Push(prefabPath: prefabPath, anchor: anchor, deactivateMe: deactivateMe, senderParams: null);
        }

        /// <summary>
        /// Pushes a panel onto the stack.
        /// </summary>
        /// <param name="prefabPath">The panel prefab's path.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        /// <param name="deactivateMe">Whether or not to deactivate the active panel prior to pushing the new panel onto the stack.</param>
        /// <param name="senderParams">Parameters provided by the sender.</param>
        public void Push(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams)
        {
            QueuePanelChange(HandlePush, prefabPath, anchor, deactivateMe, senderParams, null);
        }

        /// <summary>
        /// Pushes a panel onto the stack, or replaces the panel if it's already in the stack.
        /// </summary>
        /// <param name="prefabPath">The panel prefab's path.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        /// <param name="deactivateMe">Whether or not to deactivate the active panel prior to pushing the new panel onto the stack.</param>
        public void PushReplace(string prefabPath, UIAnchor.Side anchor, bool deactivateMe)
        {
            PushReplace(prefabPath: prefabPath, anchor: anchor, deactivateMe: deactivateMe, senderParams: null);
        }

        /// <summary>
        /// Pushes a panel onto the stack, or replaces the panel if it's already in the stack.
        /// </summary>
        /// <param name="prefabPath">The panel prefab's path.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        /// <param name="deactivateMe">Whether or not to deactivate the active panel prior to pushing the new panel onto the stack.</param>
        /// <param name="senderParams">Parameters provided by the sender.</param>
        public void PushReplace(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams)
        {
            QueuePanelChange(HandlePushReplace, prefabPath, anchor, deactivateMe, senderParams, null);
        }

        /// <summary>
        /// Replaces the currently active panel with a new one.
        /// </summary>
        /// <param name="prefabPath">The panel prefab's path.</param>
        /// <param name="anchor">The desired anchor location of the target panel.</param>
        public void Replace(string prefabPath, UIAnchor.Side anchor)
        {
            Replace(prefabPath: prefabPath, anchor: anchor, senderParams: null);
        }

        public void Replace(string prefabPath, UIAnchor.Side anchor, Parameters senderParams)
        {
            QueuePanelChange(HandleReplace, prefabPath, anchor, false, senderParams, null);
        }

        /// <summary>
        /// Applies the loading text panel in a location.
        /// </summary>
        /// <param name="anchor">Anchor.</param>
        public void ShowLoadingText(UIAnchor.Side anchor)
        {
            QueuePanelChange(HandleShowLoadingText, "Common/LoadingTextPanel", anchor, false, null, null);
        }

        /// <summary>
        /// Attaches (instantiates) the specified panel as a child of the specified panel.
        /// </summary>
        /// <returns>The child panel GameObject.</returns>
        /// <param name="parentPanel">The panel GameObject to attach to.</param>
        /// <param name="prefabObject">The panel's prefab asset.</param>
        /// <param name="prefabPath">The panel's prefab path.</param>
        /// <param name="anchor">The desired anchor location on the on-screen panel.</param>
        public GameObject Attach(GameObject parentPanel, Object prefabObject, string prefabPath, UIAnchor.Side anchor)
        {
            return Attach(parentPanel: parentPanel, prefabObject: prefabObject, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: false);
        }

        /// <summary>
        /// Detaches (destroys) the panel with the same properties as specified from the specified panel.
        /// </summary>
        public GameObject Detach(GameObject parentPanel, Object prefabObject, string prefabPath, UIAnchor.Side anchor)
        {
            return Detach(parentPanel: parentPanel, prefabObject: prefabObject, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: false);
        }

        /// <summary>
        /// Disables input.
        /// </summary>
        public void Disable()
        {
            // disable panel manager input
            DisableInput(isFromManager: false, overridePanel: false);
        }

        /// <summary>
        /// Disables the specified child panel.
        /// </summary>
        /// <param name="parentPanel">The parent panel GameObject that holds the child panel.</param>
        /// <param name="childPanel">The child panel GameObject to be enabled.</param>
        /// <param name="reason">Reason why the panel is being disabled.</param>
        public void Disable(GameObject parentPanel, GameObject childPanel, PanelDisabling reason)
        {
            // get parent panel data
            PanelData parentPanelData = GetParentPanelData(parentPanel);
            if (parentPanelData != null)
            {
                // loop through child panels
                PanelData childPanelData = null;
                foreach (PanelData data in parentPanelData.ChildPanels)
                {
                    if (data.Panel == childPanel)
                    {
                        childPanelData = data;
                        break;
                    }
                }

                // check that child panel was found
                if (childPanelData != null)
                {
                    // invoke disable
                    childPanelData.InvokeLogic<PanelDisabling>(HandleDisable, reason);
                }
                else
                {
                    m_debug.LogError("Could not find child panel for disabling.");
                }
            }
            else
            {
                m_debug.LogError("The calling panel could not be found.");
            }
        }

        /// <summary>
        /// Enables input.
        /// </summary>
        public void Enable()
        {
            // enable panel manager input
            EnableInput(isFromManager: false, overridePanel: false);
        }

        /// <summary>
        /// Enables the specified child panel.
        /// </summary>
        /// <param name="parentPanel">The parent panel GameObject that holds the child panel.</param>
        /// <param name="childPanel">The child panel GameObject to be enabled.</param>
        /// <param name="reason">Reason why the panel is being enabled.</param>
        public void Enable(GameObject parentPanel, GameObject childPanel, PanelEnabling reason)
        {
            // get parent panel data
            PanelData parentPanelData = GetParentPanelData(parentPanel);
            if (parentPanelData != null)
            {
                // loop through child panels
                PanelData childPanelData = null;
                foreach (PanelData data in parentPanelData.ChildPanels)
                {
                    if (data.Panel == childPanel)
                    {
                        childPanelData = data;
                        break;
                    }
                }

                // check that child panel was found
                if (childPanelData != null)
                {
                    // invoke enable
                    childPanelData.InvokeLogic<PanelEnabling>(HandleEnable, reason);
                }
                else
                {
                    m_debug.LogError("Could not find child panel for enabling.");
                }
            }
            else
            {
                m_debug.LogError("The calling panel could not be found.");
            }
        }

        /// <summary>
        /// Handles the back panel request.
        /// </summary>
        private void HandleBack(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            Pop();
            ActivateCurrent();
            EnableCurrent();
        }

        /// <summary>
        /// Handles the back to panel request.
        /// </summary>
        private void HandleBackTo(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            PopUntil(prefabPath, anchor);
            ActivateCurrent();
            EnableCurrent();

            if (callback != null)
            {
                callback(null, null);
            }
        }

        /// <summary>
        /// Handles the clean up panel request.
        /// </summary>
        private void HandleCleanUp(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            // destroy all panels in the stack
            while (m_panels.Count > 0)
            {
                Pop();
            }

            // destroy any popup
            DestroyCurrentPopup();
        }

        /// <summary>
        /// Handles the fade out panel request.
        /// </summary>
        private void HandleFadeOut(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            // check that the special base panel data has been instantiated
            if (m_specialBasePanelData != null)
            {
                // disable input
                DisableInput(isFromManager: true, overridePanel: true);

                // push fade panel onto special base panel
                m_specialBasePanelData.InvokeLogic(delegate(SpecialBasePanelLogic pl)
                {
                    pl.fadePanel = Attach(parentPanelData: m_specialBasePanelData, prefabObject: null, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: false);
                    FadePanelLogic fadePanelLogic = pl.fadePanel.GetComponent<FadePanelLogic>();
                    if (fadePanelLogic != null)
                    {
                        fadePanelLogic.FadeOutDone += callback;
                    }
                    else
                    {
                        m_debug.LogError("The fade panel has no logic script component.");
                    }
                });
            }
            else
            {
                m_debug.LogError("The special base panel data has not been initialized.");
            }
        }

        /// <summary>
        /// Handles the push panel request.
        /// </summary>
        private void HandlePush(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            // disable current panel and deactivate panel if neccessary
            if (m_panels.Count > 0)
            {
                DisableCurrent();
                if (deactivateMe)
                {
                    DeactivateCurrent();
                }
            }
            else if (deactivateMe)
            {
                m_debug.LogError("There is no 'me' to deactivate!");
            }

            // instaniate a new panel
            GameObject newPanel =
                NewPanel(
                    parent: GetAnchorOnScreen(anchor),
                    prefabObject: GetPrefab(prefabPath));

            // create the panel data for this panel
            PanelData newPanelData = new PanelData(panel: newPanel, prefabObject: null, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: false, isChild: false, senderParams: senderParams);

            // push the new panel onto the stack
            m_panels.Push(newPanelData);

            // the PanelData method "InvokeLogic" will not invoke the callback if there's no logic component,
            // so we'll have to handle that situation seperately on our end.
            AddDynamicBundleContent(newPanelData);

            // execute Awake-like method(s)
            newPanelData.InvokeLogic(delegate(PanelLogicBase pl)
            {
                pl.Initialize();
                pl.SetLayoutAndDynamicUi(GetAspectRatio());
                AddAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                pl.Activate(PanelActivation.ACTIVATE);
            });

            // invoke enable for the new panel
            newPanelData.InvokeLogic<PanelEnabling>(HandleEnable, PanelEnabling.ENABLE);
        }

        /// <summary>
        /// Handles the push replace panel request.
        /// </summary>
        private void HandlePushReplace(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            if ((m_panels.Count == 0) || !IsMatchingPanel(Peek(), null, prefabPath, anchor))
            {
                HandlePush(prefabPath, anchor, deactivateMe, senderParams, callback);
            }
            else
            {
                HandleReplace(prefabPath, anchor, deactivateMe, senderParams, callback);
            }
        }

        /// <summary>
        /// Handles the replace panel request.
        /// </summary>
        private void HandleReplace(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            // remove the current panel
            if (m_panels.Count > 0)
            {
                Pop();
            }
            else
            {
                m_debug.LogError("There is nothing to replace!");
            }

            // instaniate a new panel
            GameObject newPanel =
                NewPanel(
                    parent: GetAnchorOnScreen(anchor),
                    prefabObject: GetPrefab(prefabPath));

            // create the panel data for this panel
            PanelData newPanelData = new PanelData(panel: newPanel, prefabObject: null, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: false, isChild: false, senderParams: senderParams);

            // push the new panel onto the stack
            m_panels.Push(newPanelData);

            // the PanelData method "InvokeLogic" will not invoke the callback if there's no logic component,
            // so we'll have to handle that situation seperately on our end
            AddDynamicBundleContent(newPanelData);

            // execute Awake-like method(s)
            newPanelData.InvokeLogic(delegate(PanelLogicBase pl)
            {
                pl.Initialize();
                pl.SetLayoutAndDynamicUi(GetAspectRatio());
                AddAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                pl.Activate(PanelActivation.ACTIVATE);
            });

            // invoke enable for the new panel
            newPanelData.InvokeLogic<PanelEnabling>(HandleEnable, PanelEnabling.ENABLE);
        }

        /// <summary>
        /// Handles the show loading text panel request.
        /// </summary>
        private void HandleShowLoadingText(string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            // check that the special base panel data has been instantiated
            if (m_specialBasePanelData != null)
            {
                // push loading text panel onto special base panel
                m_specialBasePanelData.InvokeLogic(delegate(SpecialBasePanelLogic pl)
                {
                    pl.loadingTextPanel = Attach(parentPanelData: m_specialBasePanelData, prefabObject: null, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: false);
                    pl.loadingTextAnchor = anchor;
                });
            }
            else
            {
                m_debug.LogError("The special base panel data has not been initialized.");
            }
        }

        /// <summary>
        /// Show waiting popup.
        /// </summary>
        public PopupNormal ShowWaitingPopup(string title, string message)
        {
            // destroy current popup (if any)
            DestroyCurrentPopup();

            // disable the current panel
            DisableCurrent();

            // create and show the popup
            PopupNormal popup = CreatePopup<PopupNormal>() as PopupNormal;
            if (popup != null)
            {
                // no buttons, and type of waiting
                popup.initializeDialog(PopupNormalButtonLayout.NoButton, title, message, PopupType.WAITING);
                return popup;
            }
            else
            {
                Debug.LogError("Null Popup!");
                return null;
            }
        }

        /// <summary>
        /// Show normal popup.
        /// </summary>
        public PopupNormal ShowNormalPopup(string title, string message)
        {
            // destroy current popup (if any)
            DestroyCurrentPopup();

            // disable the current panel
            DisableCurrent();

            // create and show the popup
            PopupNormal popup = CreatePopup<PopupNormal>() as PopupNormal;
            if (popup != null)
            {
                // no buttons, and type of generic
                popup.initializeDialog(PopupNormalButtonLayout.NoButton, title, message, PopupType.GENERIC);
                return popup;
            }
            else
            {
                Debug.LogError("Null Popup!");
                return null;
            }
        }

        /// <summary>
        /// Show normal popup.
        /// </summary>
        public PopupNormal ShowNormalPopup(string title, string message, PopupButtonType button, DialogueAction action = null)
        {
            // destroy current popup (if any)
            DestroyCurrentPopup();

            // disable the current panel
            DisableCurrent();

            // create and show the popup
            PopupNormal popup = CreatePopup<PopupNormal>() as PopupNormal;
            if (popup != null)
            {
                // only 1 button
                popup.initializeDialog(PopupNormalButtonLayout.SingleButton, title, message, PopupType.GENERIC);
                SetPopupNormalButton(popup, PopupButtons.LEFT_SINGLE, button, delegate(PopupActionButton result)
                {
                    // go back to the current panel
                    DestroyCurrentPopup();

                    // check if there is a supplied action
                    if (action != null)
                    {
                        action(result);
                    }
                });
                return popup;
            }
            else
            {
                Debug.LogError("Null Popup!");
                return null;
            }
        }

        /// <summary>
        /// Show normal popup.
        /// </summary>
        public PopupNormal ShowNormalPopup(string title, string message, PopupButtonType buttonLeft, DialogueAction actionLeft, PopupButtonType buttonRight, DialogueAction actionRight)
        {
            // destroy current popup (if any)
            DestroyCurrentPopup();

            // disable the current panel
            DisableCurrent();

            // create and show the popup
            PopupNormal popup = CreatePopup<PopupNormal>() as PopupNormal;
            if (popup != null)
            {
                // two buttons
                popup.initializeDialog(PopupNormalButtonLayout.TwoButton, title, message, PopupType.GENERIC);
                SetPopupNormalButton(popup, PopupButtons.LEFT_SINGLE, buttonLeft, delegate(PopupActionButton result)
                {
                    // go back to the current panel
                    DestroyCurrentPopup();

                    // check if there is a supplied action
                    if (actionLeft != null)
                    {
                        actionLeft(result);
                    }
                });
                SetPopupNormalButton(popup, PopupButtons.RIGHT, buttonRight, delegate(PopupActionButton result)
                {
                    // go back to the current panel
                    DestroyCurrentPopup();

                    // check if there is a supplied action
                    if (actionRight != null)
                    {
                        actionRight(result);
                    }
                });
                return popup;
            }
            else
            {
                Debug.LogError("Null Popup!");
                return null;
            }
        }

        private PopupBase CreatePopup<T>()
        {
            // check if we've already got a popup on the scene
            if (m_currentPopup != null)
            {
                m_debug.LogError("Popup is already on the screen!");
                return null;
            }

            // Find the anchor
            GameObject centerAnchor = GameObject.Find("CenterAnchor");
            if (centerAnchor == null)
            {
                m_debug.LogError("centerAnchor is null!");
                return null;
            }

            // grab the secret static prefab path
            PropertyInfo prefabPathProperty = typeof(T).GetProperty("prefabPath");
            if (prefabPathProperty == null)
            {
                m_debug.LogError("prefabPathProperty is null!");
                return null;
            }
            MethodInfo prefabGetMethod = prefabPathProperty.GetGetMethod();
            if (prefabGetMethod == null)
            {
                m_debug.LogError("prefabGetMethod is null!");
                return null;
            }
            string prefabPath = (string)prefabGetMethod.Invoke(null, null);
            if (String.IsNullOrEmpty(prefabPath))
            {
                m_debug.LogError("dialogPrefabPath is null!");
                return null;
            }

            // Find the prefab
            GameObject prefab = Resources.Load(PREFAB_PATH_ROOT + prefabPath) as GameObject;
            if (prefab == null)
            {
                m_debug.LogError("dialogPrefab is null!");
                return null;
            }

            // Instantiate the panel and initialize
            GameObject popupObject = NGUITools.AddChild(centerAnchor, prefab);
            m_currentPopup = popupObject.GetComponent<PopupBase>();
            m_currentPopup.Initialize();
            m_currentPopup.SetLayoutAndDynamicUi(GetAspectRatio());
            AddAspectRatioChangeMethod(m_currentPopup.SetLayoutAndDynamicUi);

            return m_currentPopup;
        }

        private void SetPopupNormalButton(PopupNormal popup, PopupButtons button, PopupButtonType type, DialogueAction action)
        {
            string message;
            switch (type)
            {
                case PopupButtonType.SIGN_IN:
                    message = "SIGN-IN";
                    break;
                case PopupButtonType.BACK:
                    message = "BACK";
                    break;
                case PopupButtonType.QUIT:
                    message = "QUIT";
                    break;
                case PopupButtonType.ACCEPT:
                    message = "ACCEPT";
                    break;
                case PopupButtonType.DECLINE:
                    message = "DECLINE";
                    break;
                case PopupButtonType.UPDATE:
                    message = "UPDATE";
                    break;
                case PopupButtonType.OFFLINE:
                    message = "OFFLINE";
                    break;
                case PopupButtonType.YES:
                    message = "YES";
                    break;
                case PopupButtonType.NO:
                    message = "NO";
                    break;
                default:
                    message = "OK";
                    break;
            }
            popup.SetupButton(button, action, message, type);
        }

        /// <summary>
        /// Destroy the current popup.
        /// </summary>
        public void DestroyCurrentPopup()
        {
            // check that we have a popup
            if (m_currentPopup != null)
            {
                RemoveAspectRatioChangeMethod(m_currentPopup.SetLayoutAndDynamicUi);
                m_currentPopup.Uninitialize();
                UnityEngine.Object.Destroy(m_currentPopup.gameObject);
                m_currentPopup = null;

                // show the back panel; this check is needed for a timeout situation
                if (m_panels.Count > 0)
                {
                    EnableCurrent();
                }
            }
        }

        private void HandleDisable(PanelLogicBase pl, PanelLogicManagerVars mv, PanelDisabling reason)
        {
            if (mv.isPanelEnabled)
            {
                pl.Disable(reason);
                mv.isPanelEnabled = false;
            }
        }

        private void HandleEnable(PanelLogicBase pl, PanelLogicManagerVars mv, PanelEnabling reason)
        {
            if (!mv.isPanelEnabled)
            {
                mv.isPanelEnabled = true;
                pl.Enable(reason);
            }
        }

        /// <summary>
        /// Activates the panel at the top of the stack.
        /// </summary>
        private void ActivateCurrent()
        {
            // use a try block to catch exceptions from the MonoBehaviour functions
            try
            {
                if (m_panels.Count > 0)
                {
                    PanelData current = Peek();
                    if (!current.IsActive)
                    {
                        // make the panel visible
                        ShowPanel(current, true);

                        // send reactivate signal
                        current.InvokeLogic(delegate(PanelLogicBase pl)
                        {
                            pl.Activate(PanelActivation.REACTIVATE);
                        });

                        // flag the panel as active
                        current.IsActive = true;

                        // for each child panel
                        foreach (PanelData child in current.ChildPanels)
                        {
                            // make the child panel visible
                            ShowPanel(child, true);

                            // send reactivate signal
                            child.InvokeLogic(delegate(PanelLogicBase pl)
                            {
                                pl.Activate(PanelActivation.REACTIVATE);
                            });

                            // flag the child panel as active
                            child.IsActive = true;
                        }
                    }
                }
                else
                {
                    m_debug.LogError("No current panel to activate.");
                }
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not activate current panel. " + ue.Message);
            }
        }

        /// <summary>
        /// Closes the specified panel.
        /// </summary>
        private void ClosePanel(PanelData panelData)
        {
            // use a try block to catch exceptions from the MonoBehaviour functions
            try
            {
                // fire the disable event if enabled
                panelData.InvokeLogic<PanelDisabling>(HandleDisable, PanelDisabling.DESTROY);

                // fire the deactivate and destroy events
                panelData.InvokeLogic(delegate(PanelLogicBase pl)
                {
                    pl.Deactivate(PanelDeactivation.DESTROY);
                    RemoveAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                    pl.Uninitialize();
                });

                // the PanelData method "InvokeLogic" will not invoke the callback if there's no logic component,
                // so we'll have to handle that situation seperately on our end
                RemoveDynamicBundleContent(panelData);

                // destroy child panels if any are still open
                if (panelData.ChildPanels.Count > 0)
                {
                    m_debug.LogWarning(
                        FormatError("The{0}panel {1} anchored at {2} has child panels that have not yet been detatched!", prefabObject: panelData.PrefabObject, prefabPath: panelData.PrefabPath, anchor: panelData.Anchor, isChild: panelData.IsChild) +
                        " Count = " + panelData.ChildPanels.Count);
                    while (panelData.ChildPanels.Count > 0)
                    {
                        PanelData childPanelData = (PanelData)panelData.ChildPanels[0];
                        m_debug.LogWarning("Force detach child: " + childPanelData.PrefabPath);
                        Detach(parentPanel: panelData.Panel, prefabObject: childPanelData.PrefabObject, prefabPath: childPanelData.PrefabPath, anchor: childPanelData.Anchor, isDynamicBundleContent: false);
                    }
                }

                // destroy the panel
                NGUITools.Destroy(panelData.Panel);
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not close panel. " + ue.Message);
            }
        }

        /// <summary>
        /// Deactivates the panel at the top of the stack.
        /// </summary>
        private void DeactivateCurrent()
        {
            // use a try block to catch exceptions from the MonoBehaviour functions
            try
            {
                if (m_panels.Count > 0)
                {
                    // get the current panel
                    PanelData current = Peek();

                    // check that the panel is active
                    if (current.IsActive)
                    {
                        // for each child panel
                        foreach (PanelData child in current.ChildPanels)
                        {
                            // flag the child panel as inactive
                            child.IsActive = false;

                            // send the deactivation signal
                            child.InvokeLogic(delegate(PanelLogicBase pl)
                            {
                                pl.Deactivate(PanelDeactivation.DEACTIVATE);
                            });

                            // send the panel to the off-screen location
                            ShowPanel(child, false);
                        }

                        // flag the panel as inactive
                        current.IsActive = false;

                        // send the deactivation signal
                        current.InvokeLogic(delegate(PanelLogicBase pl)
                        {
                            pl.Deactivate(PanelDeactivation.DEACTIVATE);
                        });

                        // send the panel to the off-screen location
                        ShowPanel(current, false);
                    }
                }
                else
                {
                    m_debug.LogError("No current panel to deactivate.");
                }
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not deactivate current panel. " + ue.Message);
            }
        }

        /// <summary>
        /// Disables the panel at the top of the stack if it's not already disabled.
        /// </summary>
        private void DisableCurrent()
        {
            // use a try block to catch exceptions from the MonoBehaviour functions
            try
            {
                if (m_panels.Count > 0)
                {
                    PanelData current = Peek();
                    foreach (PanelData child in current.ChildPanels)
                    {
                        child.InvokeLogic<PanelDisabling>(HandleDisable, PanelDisabling.DISABLE);
                    }
                    current.InvokeLogic<PanelDisabling>(HandleDisable, PanelDisabling.DISABLE);
                }
                else
                {
                    m_debug.LogError("No current panel to disable.");
                }
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not disable current panel. " + ue.Message);
            }
        }

        /// <summary>
        /// Disables input from the panel manager, e.g. for panel transisions.
        /// </summary>
        private void DisableInput(bool isFromManager, bool overridePanel)
        {
            if (isFromManager)
            {
                m_isInputEnabledFromManager = false;
            }
            if (!isFromManager || (isFromManager && overridePanel))
            {
                m_isInputEnabledFromPanel = false;
            }
            ShowPanel(m_inputGrabberPanelData, true);
        }

        /// <summary>
        /// Enables the panel at the top of the stack if it's not already enabled.
        /// </summary>
        private void EnableCurrent()
        {
            // use a try block to catch exceptions from the MonoBehaviour functions
            try
            {
                if (m_panels.Count > 0)
                {
                    PanelData current = Peek();
                    current.InvokeLogic<PanelEnabling>(HandleEnable, PanelEnabling.REENABLE);
                    foreach (PanelData child in current.ChildPanels)
                    {
                        child.InvokeLogic<PanelEnabling>(HandleEnable, PanelEnabling.REENABLE);
                    }
                }
                else
                {
                    m_debug.LogError("No current panel to enable.");
                }
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not enable current panel. " + ue.Message);
            }
        }

        /// <summary>
        /// Enables input from the panel manager, e.g. after panel transisions.
        /// </summary>
        private void EnableInput(bool isFromManager, bool overridePanel)
        {
            if (isFromManager)
            {
                m_isInputEnabledFromManager = true;
            }
            if (!isFromManager || (isFromManager && overridePanel))
            {
                m_isInputEnabledFromPanel = true;
            }
            if (isInputEnabled)
            {
                ShowPanel(m_inputGrabberPanelData, false);
            }
        }

        /// <summary>
        /// Gets the on-screen anchor game object.
        /// </summary>
        /// <returns>The on-screen anchor game object.</returns>
        /// <param name="anchor">The anchor location side.</param>
        private GameObject GetAnchorOnScreen(UIAnchor.Side anchor)
        {
            GameObject anchorObject;
            switch (anchor)
            {
                case UIAnchor.Side.Bottom:
                    anchorObject = m_anchorOnScreenBottom;
                    break;
                case UIAnchor.Side.BottomLeft:
                    anchorObject = m_anchorOnScreenBottomLeft;
                    break;
                case UIAnchor.Side.BottomRight:
                    anchorObject = m_anchorOnScreenBottomRight;
                    break;
                case UIAnchor.Side.Center:
                    anchorObject = m_anchorOnScreenCenter;
                    break;
                case UIAnchor.Side.Top:
                    anchorObject = m_anchorOnScreenTop;
                    break;
                case UIAnchor.Side.TopLeft:
                    anchorObject = m_anchorOnScreenTopLeft;
                    break;
                case UIAnchor.Side.TopRight:
                    anchorObject = m_anchorOnScreenTopRight;
                    break;
                default:
                    m_debug.LogError("Unsupported on-screen anchor type.");
                    return null;
            }

            if (anchorObject != null)
            {
                return anchorObject;
            }

            m_debug.LogError("On-screen anchor is undefined.");
            return null;
        }

        /// <summary>
        /// Gets the off-screen anchor game object.
        /// </summary>
        /// <returns>The off-screen anchor game object.</returns>
        /// <param name="anchor">The anchor location side.</param>
        private GameObject GetAnchorOffScreen(UIAnchor.Side anchor)
        {
            GameObject anchorObject;
            switch (anchor)
            {
                case UIAnchor.Side.Bottom:
                    anchorObject = m_anchorOffScreenBottom;
                    break;
                case UIAnchor.Side.BottomLeft:
                    anchorObject = m_anchorOffScreenBottomLeft;
                    break;
                case UIAnchor.Side.BottomRight:
                    anchorObject = m_anchorOffScreenBottomRight;
                    break;
                case UIAnchor.Side.Center:
                    anchorObject = m_anchorOffScreenCenter;
                    break;
                case UIAnchor.Side.Top:
                    anchorObject = m_anchorOffScreenTop;
                    break;
                case UIAnchor.Side.TopLeft:
                    anchorObject = m_anchorOffScreenTopLeft;
                    break;
                case UIAnchor.Side.TopRight:
                    anchorObject = m_anchorOffScreenTopRight;
                    break;
                default:
                    m_debug.LogError("Unsupported off-screen anchor type.");
                    return null;
            }

            if (anchorObject != null)
            {
                return anchorObject;
            }

            m_debug.LogError("Off-screen anchor is undefined.");
            return null;
        }

        /// <summary>
        /// Gets the parent panel data for the specified game object.
        /// </summary>
        /// <returns>The parent panel data.</returns>
        /// <param name="parentPanel">Parent panel's game object.</param>
        private PanelData GetParentPanelData(GameObject parentPanel)
        {
            if (parentPanel != null)
            {
                // check if special base panel
                if (m_specialBasePanelData != null)
                {
                    if (m_specialBasePanelData.Panel == parentPanel)
                    {
                        return m_specialBasePanelData;
                    }
                }
                else
                {
                    m_debug.LogWarning("Special base panel data is null.");
                }

                // check if current panel on the stack
                if (m_panels.Count > 0)
                {
                    // loop through stack
                    foreach (PanelData data in m_panels)
                    {
                        if (data.Panel == parentPanel)
                        {
                            return data;
                        }
                    }

                    // loop through child panels, just for error message
                    foreach (PanelData data in Peek().ChildPanels)
                    {
                        if (data.Panel == parentPanel)
                        {
                            m_debug.LogError("Child panel passed in where a parent panel was expected.");
                            return data;
                        }
                    }

                    m_debug.LogError("The specified parent panel was not found.");
                }
                else
                {
                    m_debug.LogError("There are no panels on the stack.");
                }
            }
            else
            {
                m_debug.LogError("No parent panel specified.");
            }
            return null;
        }

        /// <summary>
        /// Gets the requested panel prefab resource.
        /// </summary>
        /// <returns>The prefab resource.</returns>
        /// <param name="prefabPath">The panel prefab's relative path.</param>
        private Object GetPrefab(string prefabPath)
        {
            try
            {
                return Resources.Load(PREFAB_PATH_ROOT + prefabPath);
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not load prefab from resources. " + ue.Message);
                return null;
            }
        }

        /// <summary>
        /// Determines which panel to attach/detach based on the passed parameters.  Only one of prefabObject or prefabPath needs to be set.
        /// </summary>
        /// <returns><c>true</c>, if matching panel was ised, <c>false</c> otherwise.</returns>
        /// <param name="panelDataTest">The panel data to compare with.</param>
        /// <param name="prefabObject">The panel's prefab asset.</param>
        /// <param name="prefabPath">The panel's prefab path.</param>
        /// <param name="anchor">The desired anchor location on the on-screen panel.</param>
        private bool IsMatchingPanel(PanelData panelDataTest, Object prefabObject, string prefabPath, UIAnchor.Side anchor)
        {
            bool isMatching1 = (prefabObject != null) && (panelDataTest.PrefabObject == prefabObject);
            bool isMatching2 = (!String.IsNullOrEmpty(prefabPath)) && (panelDataTest.PrefabPath == prefabPath);
            bool isMatching3 = (panelDataTest.Anchor == anchor);
            return (isMatching1 || isMatching2) && isMatching3;
        }

        /// <summary>
        /// Creates a new panel and attaches it to the passed-in parent.
        /// </summary>
        /// <returns>The panel's game object.</returns>
        /// <param name="parent">The parent game object.</param>
        /// <param name="prefabObject">The game object's prefab.</param>
        private GameObject NewPanel(GameObject parent, Object prefabObject)
        {
            if (prefabObject == null)
            {
                m_debug.LogError("Could not create new panel. The prefab could not be loaded.");
                return null;
            }

            try
            {
                GameObject prefab = BellesWar.HolidayManager.instance.GetPanel(prefabObject.name);

                //check if we have a registered holiday DLC prefab for this panel
                GameObject newPanel = null;
                if (prefab == null)
                {
                    newPanel = NGUITools.AddChild(parent, (GameObject)prefabObject);
                }
                else
                {
                    // we have a holiday object to override this panel, but keep the name the same 
                    newPanel = NGUITools.AddChild(parent, prefab);
                }
                
                NGUITools.SetActive(newPanel, true);

                // check that this is a child panel; we don't have logic to determine whether or not
                // the new panel is a child, so we check the parent instead if it's not already a child
                if ((parent != null) && (parent.GetComponent<PanelLogicBase>() != null))
                {
                    // set z for a child panel
                    newPanel.transform.localPosition += new Vector3(0.0f, 0.0f, m_zIncrementChild);
                }
                else
                {
                    // need a new local position for the new panel
                    newPanel.transform.localPosition += new Vector3(0.0f, 0.0f, m_zRoot + m_zIncrement * (m_panels.Count + 1));
                }

                return newPanel;
            }
            catch (UnityException ue)
            {
                m_debug.LogError("Could not create new panel. " + ue.Message);
                return null;
            }
        }

        /// <summary>
        /// Takes a peek at the panel at the top of the stack without removing it.
        /// </summary>
        /// <returns>The panel at the top of the stack.</returns>
        private PanelData Peek()
        {
            return m_panels.Peek();
        }

        /// <summary>
        /// Closes the active panel and removes it from the stack.
        /// </summary>
        private void Pop()
        {
            if (m_panels.Count > 0)
            {
                ClosePanel(Peek());
                m_panels.Pop();
            }
            else
            {
                m_debug.LogError("No panel to pop.");
            }
        }

        /// <summary>
        /// Pops back to the specified panel.
        /// </summary>
        private void PopUntil(string prefabPath, UIAnchor.Side anchor)
        {
            while (true)
            {
                if (m_panels.Count == 0)
                {
                    m_debug.LogError(FormatError("Target{0}panel {1} anchored at {2} not found.", prefabObject: null, prefabPath: prefabPath, anchor: anchor));
                    break;
                }

                PanelData current = Peek();
                if (IsMatchingPanel(current, null, prefabPath, anchor))
                {
                    break;
                }

                Pop();
            }
        }

        /// <summary>
        /// Processes the panel action queue.
        /// </summary>
        private void ProcessActionQueue()
        {
            // check if count is greater than zero
            while (m_panelActionQueue.Count > 0)
            {
                // dequeue an action
                PanelAction action = m_panelActionQueue.Dequeue();

                bool isReportableAction =
                        (action.Call != new PanelActionHandler(HandleFadeOut)) &&
                        (action.Call != new PanelActionHandler(HandleShowLoadingText));

                // report the exit of the current panel if it still exists
                if (isReportableAction && (m_panels.Count > 0))
                {
                    AnalyticsManager.instance.ReportPanelChange(senderPanelName, false);
                }

                // call its enqueued function
                action.Call(action.PrefabPath, action.Anchor, action.DeactivateMe, action.SenderParams, action.Callback);

                // report the enter of the new panel
                if (isReportableAction)
                {
                    AnalyticsManager.instance.ReportPanelChange(senderPanelName, true);
                }

                // if and only if it's the last action, enable input from manager-only
                if (m_panelActionQueue.Count == 0)
                {
                    EnableInput(isFromManager: true, overridePanel: false);
                }
            }
        }

        /// <summary>
        /// Queues up a panel change.
        /// </summary>
        /// <param name="call">The method to handle the panel change.</param>
        /// <param name="prefabPath">The panel asset path.</param>
        /// <param name="anchor">The desired anchor location.</param>
        /// <param name="deactivateMe">Deactivate this panel, e.g. before switching to another panel.</param>
        /// <param name="senderParams">Optional sender runtime parameters.</param>
        /// <param name="callback">Optional function to call when the request is complete.</param>
        private void QueuePanelChange(PanelActionHandler call, string prefabPath, UIAnchor.Side anchor, bool deactivateMe, Parameters senderParams, EventHandler callback)
        {
            // create the new action
            PanelAction action = new PanelAction(call, prefabPath, anchor, deactivateMe, senderParams, callback);

            // enqueue the action
            m_panelActionQueue.Enqueue(action);

            // disable input from manager, as well as panel
            DisableInput(isFromManager: true, overridePanel: false);
        }

        private void QueueTransIn()
        {
        }

        private void QueueTransOut()
        {
        }

        /// <summary>
        /// Moves the panel to the position specifed by the boolean flag isVisible.
        /// </summary>
        /// <param name="panelData">Panel to be hidden/shown.</param>
        /// <param name="isVisible">Panel will be shown if true, or hidden if false.</param>
        private void ShowPanel(PanelData panelData, bool isVisible)
        {
            GameObject panel = panelData.Panel;

            // if the parent is NOT a child panel,
            // then we need to move the panel on- or
            // off-screen, otherwise we should skip the move
            // because it means the asset is being loaded for
            // the first time
            if (!panelData.IsChild)
            {
                if (isVisible)
                {
                    panel.transform.parent = GetAnchorOnScreen(panelData.Anchor).transform;
                }
                else
                {
                    panel.transform.parent = GetAnchorOffScreen(panelData.Anchor).transform;
                }
            }

            // set the panel state
            NGUITools.SetActive(panel, isVisible);
        }

        // Update is called once per frame
        private void Update()
        {
            // process the action queue if there are any actions
            ProcessActionQueue();
        }

        private GameObject Attach(GameObject parentPanel, Object prefabObject, string prefabPath, UIAnchor.Side anchor, bool isDynamicBundleContent)
        {
            return Attach(parentPanelData: GetParentPanelData(parentPanel), prefabObject: prefabObject, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: isDynamicBundleContent);
        }

        /// <summary>
        /// Attaches (instantiates) the specified panel as a child of the specified panel.
        /// </summary>
        /// <returns>The child panel GameObject.</returns>
        /// <param name="parentPanelData">The panel data to attach to.</param>
        /// <param name="prefabObject">The panel's prefab asset.</param>
        /// <param name="prefabPath">The panel's prefab path.</param>
        /// <param name="anchor">The desired anchor location on the on-screen panel.</param>
        private GameObject Attach(PanelData parentPanelData, Object prefabObject, string prefabPath, UIAnchor.Side anchor, bool isDynamicBundleContent)
        {
            if (parentPanelData != null)
            {
                // container for the prefab
                GameObject newPanel;

                // check for specified prefab
                if (prefabObject != null)
                {
                    m_debug.Log("Attach prefabObject " + prefabObject.name);
                    newPanel = NewPanel(parent: parentPanelData.Panel, prefabObject: prefabObject);
                }
                // check for prefab path
                else if (!String.IsNullOrEmpty(prefabPath))
                {
                    m_debug.Log("Attach prefabPath " + prefabPath);
                    newPanel = NewPanel(parent: parentPanelData.Panel, prefabObject: GetPrefab(prefabPath));
                }
                else
                {
                    m_debug.LogError("No prefabObject or prefabPath specfied.");
                    return null;
                }

                // create panel data
                PanelData newPanelData = new PanelData(panel: newPanel, prefabObject: prefabObject, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: isDynamicBundleContent, isChild: true, senderParams: null);

                // register panel data to parent list
                parentPanelData.ChildPanels.Add(newPanelData);

                // like AddDynamicBundleContent(newPanelData)
                // but handles case where there's no logic script
                if (!isDynamicBundleContent)
                {
                    AddDynamicBundleContent(newPanelData, parentPanelData);

                    // execute Awake-like method(s)
                    newPanelData.InvokeLogic(delegate(PanelLogicBase pl)
                    {
                        pl.Initialize();
                        pl.SetLayoutAndDynamicUi(GetAspectRatio());
                        AddAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                    });

                }

                return newPanel;
            }
            else
            {
                m_debug.LogError("The parent panel could not be found.");
            }
            return null;
        }

        /// <summary>
        /// Detaches (destroys) the panel with the same properties as specified from the specified panel.
        /// </summary>
        private GameObject Detach(GameObject parentPanel, Object prefabObject, string prefabPath, UIAnchor.Side anchor, bool isDynamicBundleContent)
        {
            return Detach(parentPanelData: GetParentPanelData(parentPanel), prefabObject: prefabObject, prefabPath: prefabPath, anchor: anchor, isDynamicBundleContent: isDynamicBundleContent);
        }

        /// <summary>
        /// Detaches (destroys) the panel with the same properties as specified from the specified panel.
        /// </summary>
        private GameObject Detach(PanelData parentPanelData, Object prefabObject, string prefabPath, UIAnchor.Side anchor, bool isDynamicBundleContent)
        {
            if (parentPanelData != null)
            {
                // find the first matching panel
                PanelData panelData = null;
                foreach (PanelData data in parentPanelData.ChildPanels)
                {
                    if (IsMatchingPanel(data, prefabObject, prefabPath, anchor))
                    {
                        panelData = data;
                        break;
                    }
                }

                // check that panel was found
                if (panelData != null)
                {
                    // like RemoveDynamicBundleContent(panelData)
                    // but handles case where there's no logic script
                    if (!isDynamicBundleContent)
                    {
                        // execute Destroy-like method(s)
                        panelData.InvokeLogic(delegate(PanelLogicBase pl)
                        {
                            RemoveAspectRatioChangeMethod(pl.SetLayoutAndDynamicUi);
                            pl.Uninitialize();
                        });

                        RemoveDynamicBundleContent(panelData, parentPanelData);
                    }

                    // destroy the child panel
                    NGUITools.Destroy(panelData.Panel);

                    // deregister the panel data
                    parentPanelData.ChildPanels.Remove(panelData);
                }
                else
                {
                    m_debug.LogError(FormatError("Could not find{0}panel {1} anchored at {2} for detaching.", prefabObject, prefabPath, anchor, true));
                }
            }
            else
            {
                m_debug.LogError("The parent panel could not be found.");
            }
            return null;
        }

        private void AddDynamicBundleContent(PanelData panelData)
        {
            AddDynamicBundleContent(panelData, null);
        }

        private void AddDynamicBundleContent(PanelData panelData, PanelData parentPanelData)
        {
            // embedded indicator text and blocker
            string[] panelPathSplit = panelData.PrefabPath.Split('/');
            string panelName = panelPathSplit[panelPathSplit.Length - 1];
            string[] holidayStrings = {"MainMenuPanel_Holiday1"};
            char[] underscoreSpliter = {'_'};

            foreach (string item in holidayStrings)
            {
                if (panelName == item.Split(underscoreSpliter, 1)[0])
                {
                    UnityEngine.Object nullObject = null;
                    if (parentPanelData == null)
                    {
                        Attach(panelData.Panel, nullObject, string.Empty, panelData.Anchor, true);
                    }
                    else
                    {
                        GameObject GO = Attach(parentPanelData.Panel, nullObject, String.Empty, panelData.Anchor, true);
                        GO.transform.parent = panelData.Panel.transform;
                    }
                }
            }
        }

        private void RemoveDynamicBundleContent(PanelData panelData)
        {
            RemoveDynamicBundleContent(panelData, null);
        }

        private void RemoveDynamicBundleContent(PanelData panelData, PanelData parentPanelData)
        {
            // embedded indicator text and blocker
            string[] panelPathSplit = panelData.PrefabPath.Split('/');
            string panelName = panelPathSplit[panelPathSplit.Length - 1];

            string[] holidayStrings = {"MainMenuPanel_Holiday1"};
            char[] underscoreSpliter = {'_'};

            foreach (string item in holidayStrings)
            {
                if (panelName == item.Split(underscoreSpliter, 1)[0])
                {
                    UnityEngine.Object nullObject = null;
                    if (parentPanelData == null)
                    {
                        Detach(panelData.Panel, nullObject, String.Empty, panelData.Anchor, true);
                    }
                    else
                    {
                        Detach(parentPanelData.Panel, nullObject, String.Empty, panelData.Anchor, true);
                    }
                }
            }
        }

        #endregion
    }
}
