/*
 * Animates the loading-screen background while a scene loads. Awake caches the logo and label
 * widgets, hides them, applies the layout for the current aspect ratio and slides the two logos in
 * from off-screen. Every frame, Update fades the logos in, pulses the loading label and mirrors
 * the controller's loading text and slow-connection flag. Once the controller exposes its load
 * operation, Update starts a coroutine that fades the widgets out until the load completes.
 */
using UnityEngine;
using System.Collections;
using Pelsatia;
using Holoville.HOTween;

namespace BellesWar
{
	public class LoadingSceneBGPanelLogic : PanelLogicBase 
	{
		[SerializeField]
		GameObject m_belleLogoContainer;
		[SerializeField]
		GameObject m_belleLogoFull;
		[SerializeField]
		GameObject m_unityLogo;
		[SerializeField]
		GameObject m_loadingText;
        [SerializeField]
        GameObject m_slowConnectionText;
		
		private const float ANIMATION_TIME = 1.0f;

		UITexture m_logoSprite;
		UITexture m_unitySprite;
		UILabel m_loadingLabel;
        
		LoadingSceneController m_sceneController;
		bool m_loadLevelCoroutineStarted;

		void Awake()
		{
			m_logoSprite = m_belleLogoFull.GetComponent<UITexture>();
			m_unitySprite = m_unityLogo.GetComponent<UITexture>();
			m_loadingLabel = m_loadingText.GetComponent<UILabel>();
			
			m_sceneController = GameObject.Find("SceneController").GetComponent<LoadingSceneController>();
			
			
			m_logoSprite.alpha = 0f;
			m_unitySprite.alpha = 0f;
			m_loadingLabel.alpha = 0f;

            m_loadingLabel.text = m_sceneController.loadingText;
            m_slowConnectionText.SetActive(m_sceneController.isSlowConnectionTextShown);

            SetLayout(PanelManager.GetAspectRatio());
            // Registered so SetLayout reruns whenever the aspect ratio changes; OnDestroy removes
            // the registration.
            AppMonoManagerBase<PanelManager>.instance.AddAspectRatioChangeMethod(SetLayout);
			
			// HOTween.From animates from the given position to the one SetLayout just set, so the
			// logo drops from y 1100 and the Unity logo rises from y -1024 over ANIMATION_TIME.
			TweenParms tween = new TweenParms();
			tween.NewProp("localPosition", new Vector3(0, 1100, m_belleLogoContainer.transform.localPosition.z));
			HOTween.From(m_belleLogoContainer.transform, ANIMATION_TIME, tween);
			
			TweenParms unityLogoTween = new TweenParms();
			unityLogoTween.NewProp("localPosition", new Vector3(0, -1024, m_unityLogo.transform.localPosition.z));
			HOTween.From(m_unityLogo.transform, ANIMATION_TIME, unityLogoTween);

		}

        void Update()
        {
            // Adding deltaTime each frame fades both logos from 0 to 1 in about one second,
            // matching ANIMATION_TIME.
            if (!m_loadLevelCoroutineStarted && m_logoSprite.alpha < 1f)
            {
                m_logoSprite.alpha = Mathf.Min(m_logoSprite.alpha + Time.deltaTime, 1f);
                m_unitySprite.alpha = Mathf.Min(m_unitySprite.alpha + Time.deltaTime, 1f);
            }

            // PingPong over 0.5 keeps t within 0 to 0.5, so the label only travels halfway: at t
            // 0.5 its alpha is the midpoint between 1 and BUTTON_ANCHOR_X_LEFT_LANDSCAPE.
            var t = Mathf.PingPong(Time.time, 0.5f);

            var alphaLoading = Mathf.Lerp(1.0f, BUTTON_ANCHOR_X_LEFT_LANDSCAPE, t);
            if (!m_loadLevelCoroutineStarted) m_loadingLabel.alpha = alphaLoading;

            m_loadingLabel.text = m_sceneController.loadingText;
            m_slowConnectionText.SetActive(m_sceneController.isSlowConnectionTextShown);
            
            // The flag makes the fade-out coroutine start only once, on the first frame the
            // controller's loadAsyncOp is non-null.
            if (!m_loadLevelCoroutineStarted && m_sceneController.loadAsyncOp != null)
            {
                m_loadLevelCoroutineStarted = true;
                StartCoroutine(LoadLevelCoroutine(m_sceneController.loadAsyncOp));
            }

        }
		
		/// <summary>
		/// Fixed positions and sizes per orientation; any orientation other than portrait takes the
		/// landscape values.
		/// </summary>
		public override void SetLayout(AspectRatio aspect)
		{
			AspectRatio orientation = aspect.GetOrientation();
			if (orientation == AspectRatio.PORTRAIT) // portrait
			{				
				m_belleLogoContainer.Position(0, 200);
				m_belleLogoContainer.Scale(520f, 408f);

				m_unityLogo.Position(0, -125);
				m_unityLogo.Scale(256, 256f);

				m_loadingText.Position(0, -275);
				m_loadingText.Scale(36f, 36f);

                m_slowConnectionText.Position(0, -390);
                m_slowConnectionText.Scale(36f, 36f);
				
			}
			else // landscape
			{
				m_belleLogoContainer.Position(0, 195);
				m_belleLogoContainer.Scale(764.706f, 600f);

				m_unityLogo.Position(0, -199);
				m_unityLogo.Scale(360, 360f);
				
				m_loadingText.Position(0, -340);
				m_loadingText.Scale(44f, 44f);

                m_slowConnectionText.Position(0, -430);
                m_slowConnectionText.Scale(36f, 36f);
			}
		}

        void OnDestroy()
        {
            AppMonoManagerBase<PanelManager>.instance.RemoveAspectRatioChangeMethod(SetLayout);
        }

        /// <summary>
        /// Each frame until the load finishes, lowers the alpha of the logo, the Unity logo and the
        /// label by deltaTime, clamped at 0.
        /// </summary>
        IEnumerator LoadLevelCoroutine(AsyncOperation async)
        {
            while (!async.isDone)
            {
                if (m_logoSprite.alpha > 0f)
                {
                    m_logoSprite.alpha = Mathf.Max(m_logoSprite.alpha - Time.deltaTime, 0f);
                    m_unitySprite.alpha = Mathf.Max(m_unitySprite.alpha - Time.deltaTime, 0f);
                    m_loadingLabel.alpha = Mathf.Max(m_loadingLabel.alpha - Time.deltaTime, 0f);
                }

                yield return null;
            }
        }
	}
}
