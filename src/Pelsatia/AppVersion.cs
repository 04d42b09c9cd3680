/*
 * The version text file on the CDN ("major.minor"); an app older than it must update.
 */
namespace Pelsatia
{
    public static class AppVersion
    {
        public static AppAssetInfo AssetInfo()
        {
            return new AppAssetInfo(AppManager.FEATURE, "AppVersion", AppManager.Format.TEXT, AppManager.Variant.NONE);
        }
    }
}
