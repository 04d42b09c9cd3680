/*
 * Base for every scene controller. Unity's Start prepares the global manager, finds the shared
 * UniSwf, network and audio objects and keeps them across loads. It then builds the state manager
 * and calls the subclass's Startup. Each frame and GUI pass runs the state manager before the
 * subclass hook, and OnDestroy shuts the state manager down before Shutdown. The explicit
 * CentralInterface members route core, audio, swf, load and connect to the global manager, and the
 * fade flags let subclasses wait for a fade-out.
 */
using System;
using UnityEngine;
using Pelsatia;
using BellesWar;

public abstract class SceneControllerBase<T> : MonoBehaviour, CentralInterface, SceneInterface<T> where T : struct
{
    public GameObject m_centerAnchor;
    public GameObject m_bottomRightAnchor;
    public GameObject m_offScreenCenterAnchor;
    public GameObject m_offScreenBottomRightAnchor;

    protected GlobalManager m_globalManager;
    private UniSwfManager m_uniSwfManager;

    private StateManager<T> m_stateManager;
    private GameObject m_uniSWFManagerObject;
    private GameObject m_networkManagerObject;
    private GameObject m_audioManagerObject;

    private bool m_unityApplicationPause = false;

    /// <summary>
    /// m_fadeStarted is set at once in StartFade, while m_fadeFinished is set only when
    /// PanelManager's fade callback runs, so a frame can see started without finished.
    /// </summary>
    protected bool m_fadeStarted = false;
    protected bool m_fadeFinished = false;

    protected SceneControllerBase()
    {
    }

    CoreInterface CentralInterface.core { get { return m_globalManager; } }

    AudioManager CentralInterface.audio { get { return m_globalManager.GetAudioManager(); } }

    UniSwfManager CentralInterface.swf { get { return m_uniSwfManager; } }

    LoadInterface CentralInterface.load { get { return m_globalManager.loadManager; } }

    NetworkConnectInterface CentralInterface.connect { get { return m_globalManager.networkBase.connectNetwork; } }

    public abstract void Startup();

    public abstract void Shutdown();

    private void Start()
    {
        m_globalManager = GlobalManager.instance;
        m_globalManager.InitManager();

        m_globalManager.DontDestroyChildrenOnLoad();
        DebugToggleLogic.SetupDebugScene();

        if ( m_uniSWFManagerObject == null)
        {
            m_uniSWFManagerObject = GameObject.Find("UniSwfManager");
            m_uniSwfManager = m_uniSWFManagerObject.GetComponent<UniSwfManager>();
            m_globalManager.uniSwfManager = m_uniSwfManager;
        }

        if ( m_networkManagerObject == null)
        {
            m_networkManagerObject = GameObject.Find("NetworkManager");
        }

        if ( m_audioManagerObject == null)
        {
            m_audioManagerObject = GameObject.Find("AudioManager");
        }

        // Keeps the network and audio objects alive across scene loads.
        GameObject.DontDestroyOnLoad(m_networkManagerObject);
        GameObject.DontDestroyOnLoad(m_audioManagerObject);

        m_stateManager = new StateManager<T>(this, m_globalManager.networkBase.stateNetwork);

        m_unityApplicationPause = false;

        // Startup runs last, so the subclass can already use interfaces and state.
        Startup();
    }

    private void OnDestroy()
    {
        // The state manager is shut down and cleared before the subclass Shutdown, so state is
        // null inside Shutdown.
        m_stateManager.ShutdownManager();
        m_stateManager = null;

        Shutdown();
    }

    private void OnGUI()
    {
        if (m_stateManager != null)
        {
            m_stateManager.RunGui();
        }
        RunGui();
    }

    private void Update()
    {
        if (m_stateManager != null)
        {
            m_stateManager.RunUpdate(Time.deltaTime);
        }
        RunUpdate(Time.deltaTime);
    }

    /// <summary>
    /// After the subclass hook runs, saves the profile, reports the quit to analytics and shuts
    /// down the account service.
    /// </summary>
    private void OnApplicationQuit()
    {
        OnUnityQuit();

        ProfileManager.instance.Save();
        AnalyticsManager.instance.AppFlowQuit();
        AccountManager.instance.ShutdownHydra();
    }

    private void OnApplicationPause(bool pause)
    {
        // Pause events before Start has built the state manager are ignored; pausing saves the
        // profile after OnUnityPause.
        if (m_stateManager == null)
        {
            return;
        }
        m_unityApplicationPause = pause;
        if (m_unityApplicationPause)
        {
            OnUnityPause();
            ProfileManager.instance.Save();
        }
        else
        {
            OnUnityResume();
        }
    }

    public virtual void RunUpdate(float deltaTime)
    {
    }

    public virtual void RunGui()
    {
    }

    public virtual void OnUnityQuit()
    {
    }

    public virtual void OnUnityPause()
    {
    }

    public virtual void OnUnityResume()
    {
    }

    /// <summary>
    /// All four return this, so subclasses reach the explicit CentralInterface members through
    /// interfaces.
    /// </summary>
    public CentralInterface interfaces { get { return this; } }
    public SceneInterface<T> scene { get { return this; } }
    public SceneControllerBase<T> controller { get { return this; } }
    public StateManager<T> state { get { return m_stateManager; } }

    /// <summary>
    /// Each networking switch changes mode on the global manager, then relinks the state manager to
    /// the resulting stateNetwork.
    /// </summary>
    public void UnityNetworking()
    {
        m_globalManager.UnityNetworking();
        if (m_stateManager != null)
        {
            m_stateManager.LinkNetworkInterface(m_globalManager.networkBase.stateNetwork);
        }
    }

    public void BotNetworking()
    {
        m_globalManager.BotNetworking();
        if (m_stateManager != null)
        {
            m_stateManager.LinkNetworkInterface(m_globalManager.networkBase.stateNetwork);
        }
    }

    public void NoNetworking()
    {
        m_globalManager.NoNetworking();
        if (m_stateManager != null)
        {
            m_stateManager.LinkNetworkInterface(m_globalManager.networkBase.stateNetwork);
        }
    }

    public void StartFade()
    {
        m_fadeStarted = true;
        PanelManager.instance.FadeOut(delegate(object o, System.EventArgs e)
        {
            m_fadeFinished = true;
        });
        PanelManager.instance.ShowLoadingText(UIAnchor.Side.BottomRight);
    }

    public void StartPopdown(string text)
    {
		AchievementPanel panel = AchievementManager.instance.AchievementPanel;
		if (panel != null)
		{
			panel.SetAttributes(text);
			panel.StartAnimation();
		}
		else
		{
			Debug.LogWarning("AchievementManager has not yet been initialized!");
		}
    }

    public bool IsFadeFinished()
    {
        return m_fadeFinished;
    }

    /// <summary>
    /// A shown panel is moved under the on-screen anchor and a hidden one under the off-screen
    /// anchor.
    /// </summary>
    protected void SetActive(GameObject panel, bool value, GameObject anchor, GameObject offScreenAnchor)
    {
        NGUITools.SetActive(panel, value);
        if (value)
        {
            panel.transform.parent = anchor.transform;
        }
        else
        {
            panel.transform.parent = offScreenAnchor.transform;
        }
    }
}
