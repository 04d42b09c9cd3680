/*
 * How the credits play: the swoosh lines (a top and a bottom line per credit), their speeds and
 * travel time, then the scrolling names' delay, time, speed, spacing and start position. The
 * scrolling names themselves come from the Credits object's text asset.
 */
using Pelsatia;
using UnityEngine;

	public class CreditConfig : MonoBehaviour
	{
		public SwooshCredit[] m_topLineOfCredit;
		public SwooshCredit[] m_bottomLineOfCredit;
		public float m_swooshCreditSwooshInSpeed;
		public float m_swooshCreditFadeOutSpeed;
		public float m_swooshCreditTravelTime;

		public float m_scrollCreditDisplayDelayTime;
		public float m_scrollCreditTime;
		public float m_scrollCreditSpeed;
		public float m_scrollCreditSpacing;
		public Vector2 m_scrollCreditPosition;

		public static AppAssetInfo AssetInfo()
		{
			return new AppAssetInfo("Config", "CreditConfig", AppManager.Format.PREFAB, AppManager.Variant.NONE);
		}
	}
