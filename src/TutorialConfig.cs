/*
 * Describes tutorial content as prefab data. Each TutorialPanel pairs an image, text, voice clip,
 * pitch and arrow with a hand number. TutorialConfig groups two panel sets with the win, lose and
 * default media.
 */
using Pelsatia;
using UnityEngine;
using System;

	[Serializable]
	public class TutorialPanel
	{
		public int 							  m_handNumber;
		public Texture2D       m_image;
		public string		     m_description = string.Empty;
		public AudioClip       m_VO;
		/// <summary>
		/// Defaults to 1, which is normal playback pitch, unless changed in the inspector.
		/// </summary>
		public float 			     m_pitch 		 = 1f;
		public TutorialDisplayPanel.Arrows m_arrowIndex = TutorialDisplayPanel.Arrows.None;
	}

	public class TutorialConfig : MonoBehaviour
	{
		public TutorialPanel[] m_handPanels;
		public TutorialPanel[] m_amazonFirePanels;
		public Texture2D m_imageWin30;
		public string m_descriptionWin30 = string.Empty;
		public AudioClip m_winVO;
		public float m_winVOPitch = 1f;
		public Texture2D m_imageLose30;
		public string m_descriptionLose30 = string.Empty;
		public AudioClip m_loseVO;
		public float m_loseVOPitch = 1f;
		public Texture2D m_defaultImage;
		public Texture2D m_defaultBackground;

        public static AppAssetInfo AssetInfo() {
            return new AppAssetInfo("Config", "TutorialConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }

        /// <summary>
        /// Builds the asset name by joining feature, variant and TutorialConfig with no separator;
        /// feature Beach and variant Night, for example, give BeachNightTutorialConfig under the
        /// Beach feature, while the Variant passed on stays NONE.
        /// </summary>
        public static AppAssetInfo AssetInfo(string feature, string variant) {
            return new AppAssetInfo(feature, feature + variant + "TutorialConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
        }
	}
