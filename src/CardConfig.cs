/*
 * Card animation values: slide angles, delays and times, the flip time, and how the points that
 * a won hand scores fly to the score (delays, the war interval, pitches and start offset).
 */
using Pelsatia;
using UnityEngine;

	public class CardConfig : MonoBehaviour
	{
		public float m_cardSlideStartAngle;
		public float m_cardSlideEndAngle;
		public float m_cardSlideInAnimationDelay;
		public float m_cardSlideInAnimationTime;
		public float m_cardSlideOutAnimationDelay;
		public float m_cardSlideOutAnimationTime;
		public float m_cardWarSlideOutAnimDelay;
		public float m_cardFlipAnimationTime;

		public float m_pointsHandAnimDelay;
		public float m_pointsWarEnableInterval;
		public float[] m_pointsPitchs;
		public float m_pointsPlayerInitialPosOffset;

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "CardConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
