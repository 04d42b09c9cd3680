/*
 * Full-screen black curtain that fades from transparent to opaque. Initialize finds and enlarges
 * the curtain texture, sets it transparent and reads the fade duration. Each Update then raises
 * the alpha in proportion to elapsed time, and once the duration has passed it raises FadeOutDone
 * a single time and drops its subscribers.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using UnityEngine;

namespace Pelsatia {
    public class FadePanelLogic : PanelLogicBase {

        #region Constants

        public const string PREFAB_PATH = "Common/FadePanel";
        public const UIAnchor.Side ANCHOR = UIAnchor.Side.Center;

        private const float FADE_START_APLHA = 0.0f;
        private const float FADE_END_APLHA = 1.0f;
        private const float FADE_TIME_DEFAULT = 1.0f;

        #endregion

        #region Variables

        private GameObject m_curtainObject = null;
        private UITexture m_curtainSprite = null;
        private float m_fadeTime;
        private float m_timer;

        #endregion

        #region Externally Settable
        #endregion

        #region Constructor

        public FadePanelLogic() { }

        #endregion

        #region Events
        public event EventHandler FadeOutDone;
        #endregion

        #region Methods

        public override void Initialize() {
            m_curtainObject = transform.Find("CurtainSprite").gameObject;
            if (m_curtainObject != null) {
                m_curtainSprite = m_curtainObject.GetComponentInChildren<UITexture>();

                if (m_curtainSprite == null) {
                    Debug.LogWarning("CurtainSprite GameObject is missing a UISprite Component!");
                }
                else {
                    // Queue 4001 is one below the 4002 that LoadingTextPanelLogic gives its label,
                    // so that label renders after, and over, the curtain.
                    m_curtainSprite.material.renderQueue = 4001;
                }
            }
            else {
                Debug.LogWarning("Unable to find the CurtainSprite GameObject!");
            }

            // A 4000 by 4000 local scale stretches the curtain far past the panel's own size.
            Vector3 scale = new Vector3(4000, 4000, 1);
            m_curtainObject.transform.localScale = scale;
            // FADE_START_APLHA (0) is passed as the tween duration, so the curtain is set straight
            // to transparent black.
            TweenColor.Begin(m_curtainObject, FADE_START_APLHA, new Color(0, 0, 0, 0));

            // The one-second default is kept unless a ConfigManager with a loaded gameConfig
            // supplies m_fadeTimer.
            m_fadeTime = FADE_TIME_DEFAULT;

            if (AppManagerBase<ConfigManager>.instance != null && AppManagerBase<ConfigManager>.instance.gameConfig != null) {
                m_fadeTime = AppManagerBase<ConfigManager>.instance.gameConfig.m_fadeTimer;
            }

            m_timer = 0f;
        }

		private void Update() {
            m_timer += Time.deltaTime;
            float completed = m_timer / m_fadeTime;
			
            // Mathf.Lerp clamps the fraction to 0..1. With a 2 s fade, 0.5 s in gives alpha 0.25,
            // and anything past 2 s stays at 1.
            float value = Mathf.Lerp(FADE_START_APLHA, FADE_END_APLHA, completed);

            if (m_curtainSprite != null) {
                m_curtainSprite.alpha = value;
            }
            else {
                Debug.LogWarning("There is an issue with the curtain sprite!");
            }

            if (m_timer >= m_fadeTime) {
                OnFadeOutDone();
            }
        }

        private void OnFadeOutDone() {
            // Because the event is cleared after it is raised, frames past the duration invoke
            // nothing, and a later fade needs fresh subscribers.
            if (FadeOutDone != null) {
                FadeOutDone(this, EventArgs.Empty);
                FadeOutDone = null;
            }
        }        

        #endregion
    }
}
