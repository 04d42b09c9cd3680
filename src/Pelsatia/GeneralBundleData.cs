namespace Pelsatia {
	public class GeneralBundleData : BundlableData {
		// Assumes all of these are in the Resources/Generic folder
		public UnityEngine.Texture2D[] m_artToInclude;
	}
}
