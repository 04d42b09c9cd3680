/*
 * Drives the boot scene. It keeps the screen awake and runs a version check. It then starts a
 * chain of manager initializations whose callbacks start dependent managers in order. Update shows
 * progress as the count of finished nested coroutine jobs out of those added. It waits until the
 * account manager has left INITIALIZING and the tracker is idle. It then records load time and
 * either loads the main menu or shows a popup, depending on the version check result. LoadMainMenu
 * loads scene 1 with activation held back, so progress can be displayed before the switch.
 */
using Pelsatia;
using BellesWar;
using System;
using System.Collections;
using UnityEngine;

public class LoadingSceneController : MonoBehaviour
{
	/// <summary>
	/// A threshold on elapsed avatar-initialization time; beyond it, isSlowConnectionTextShown
	/// becomes true.
	/// </summary>
	private const int AVATAR_DOWNLOAD_MS = 6000;
	/// <summary>
	/// Unity's progress value stops at 0.9 while allowSceneActivation is false, so 0.9 marks the
	/// point where loading is finished.
	/// </summary>
	private const float ASYNC_LOAD_COMPLETION = 0.9f;

	private GameObject m_globalManagerObject;
	private GlobalManager m_globalManager;

	private bool m_initializing;
	private bool m_routinesCompleted;
	// performed through coroutines; tracker
	private AsyncOperation m_loadAsyncOp;
	private CoroutineTracker m_routines;
	private float m_loadingTime;
	private float m_asyncLoadTime;
	private string m_stageText = "Galloping...";
	private string m_progressText = string.Empty;
	private float m_totalLoadLength = 100f;

	public bool isSlowConnectionTextShown { get; private set; }
	public AsyncOperation loadAsyncOp { get { return m_loadAsyncOp; } }
	
	public string loadingText
	{
		get {
			return m_stageText + m_progressText;
		}
	}

	private void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		DebugToggleLogic.InitializeDebug();
		DebugToggleLogic.SetupDebugScene();

		if (m_globalManagerObject == null) 
		{
			m_globalManagerObject = GameObject.Find("GlobalManager");
			if (m_globalManager == null) 
			{
				m_globalManager = m_globalManagerObject.GetComponent<GlobalManager>();
			}
		}

		AppManager.instance.Initialize();
		InputActionManager.instance.Initialize();
		m_routines = CoroutineManager.instance.CreateTracker(CoroutineManager.LogLevel.NONE);
		// All further initialization waits for the version check callback, whatever its result.
		// Update reads the result later through AppManager.versioning.
		AppManager.instance.VersionVerification(m_routines, (AppManager.Versioning versioning) =>
		{
			StartInitializations();
		});
	}

	private void StartInitializations()
	{
		m_stageText = "Exploring Four Corners...";
		// Nesting expresses the dependencies: Achievement waits for Config, Account for
		// Achievement, Deck and the friend and leaderboard setup for Account, and the panel,
		// animation, audio and purchase managers for Deck.
		ConfigManager.instance.Initialize(m_routines, null, (CoroutineInterface a) =>
		{
			HolidayManager.instance.Initialize(m_routines);
            AvatarManager.instance.Initialize(m_routines, null, (routine) =>
            {
                this.isSlowConnectionTextShown = routine.msElapsed > AVATAR_DOWNLOAD_MS;
            });
			AchievementManager.instance.Initialize(m_routines, null, (d) =>
			{
				AccountManager.instance.Initialize(m_routines, null, (c) =>
				{
					DeckManager.instance.Initialize(m_routines, null, (b) =>
					{
						PanelManager.instance.Initialize(m_routines);
						AnimationManager.instance.Initialize(m_routines);
						AudioManager.instance.Initialize(m_routines);
						PurchaseManager.instance.Initialize(m_routines);
					});
					FriendManager.instance.Initialize(PosseManager.instance.Initialize);
					LeaderboardManager.Instance.Initialize(m_routines, AccountManager.instance.state, null);
				});
			});
			AnalyticsManager.instance.Initialize();
		});
		// Set immediately, before any callback runs. Update starts polling now and relies on the
		// tracker being busy to avoid finishing early.
		m_initializing = true;
	}

	private void Update()
	{
		if (m_initializing && !m_routinesCompleted)
		{
			// multiple coroutines will wait for other promises; this is a correction for showing the total number of outstanding coroutine jobs
			if (m_routines.nestedAdded > 0)
			{
				// For example, 8 nested jobs added with 3 remaining shows "(5 of 8)".
				int nestedDone = m_routines.nestedAdded - m_routines.nestedRemaining;
				m_progressText = "\n(" + nestedDone + " of " + m_routines.nestedAdded + ")";
			}
			else
			{
				m_progressText = string.Empty;
			}
			m_loadingTime += Time.deltaTime;
			if (AccountManager.instance.state != AccountStateEnum.INITIALIZING && !m_routines.isBusy)
			{
				AnalyticsManager.instance.AppFlowGameLoadComplete(m_loadingTime);
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				// Setting this flag makes the completion branch run once, so analytics, the scene
				// load or the popup are not repeated each frame.
				m_routinesCompleted = true;
				switch(AppManager.versioning)
				{
				case AppManager.Versioning.MATCH:
					CoroutineManager.instance.AddCoroutineCallback(m_routines, null, 0, new CoroutineManager.Iterator(LoadMainMenu));
					break;
				case AppManager.Versioning.MISMATCH:
					PanelManager.instance.ShowNormalPopup("New Version Available", "Go to the application page to update or continue playing offline?", PopupButtonType.UPDATE, new DialogueAction(UpdatePageDelegate), PopupButtonType.OFFLINE, new DialogueAction(ContinueOfflineDelegate));
					break;
				default:
					PanelManager.instance.ShowNormalPopup("Online Temporarily Unavailable", "Do you wish to continue playing offline?", PopupButtonType.OFFLINE, new DialogueAction(ContinueOfflineDelegate), PopupButtonType.QUIT, new DialogueAction(QuitDelegate));
					break;
				}
			}
		}
	}

	// coroutine -> LoadMainMenu() -> Scene(1)
	private IEnumerator LoadMainMenu(CoroutineIterator itor)
	{
		m_loadAsyncOp = Application.LoadLevelAsync(1);
		// Holding activation keeps this scene on screen while the progress text updates.
		m_loadAsyncOp.allowSceneActivation = false;
		m_stageText = "Approaching Yorktown...";
		yield return null;
		float loadPercent = 0f;
		while (m_loadAsyncOp.progress < ASYNC_LOAD_COMPLETION && m_asyncLoadTime < m_totalLoadLength)
		{
			// Offsets progress by 0.2 so the display ends near 100. For example, progress 0.5
			// gives 70 and shows "(70 of 100)". The loop also ends once this value reaches
			// m_totalLoadLength, that is, at progress 0.8.
			m_asyncLoadTime = (m_loadAsyncOp.progress + 0.2f) * 100f;
			loadPercent = Mathf.Clamp(Mathf.CeilToInt(m_asyncLoadTime), 0, 100);
			m_progressText = "\n(" + loadPercent + " of " + Mathf.RoundToInt(m_totalLoadLength) + ")";
			yield return null;
		}
		// Once activation is allowed, Unity finishes switching to scene 1.
		m_loadAsyncOp.allowSceneActivation = true;
	}

	private void UpdatePageDelegate(PopupActionButton button)
	{
		Debug.Log("Exit to update page");
		Application.OpenURL(AppManager.instance.updateUrl);
		Application.Quit();
	}

	private void ContinueOfflineDelegate(PopupActionButton button)
	{
		Debug.Log("Continue offline");
		// The same menu load as the MATCH case, run through the shared tracker.
		CoroutineManager.instance.AddCoroutineCallback(m_routines, null, 0, new CoroutineManager.Iterator(LoadMainMenu));
	}

	private void QuitDelegate(PopupActionButton button)
	{
		Debug.Log("Quit application");
		Application.Quit();
	}
}
