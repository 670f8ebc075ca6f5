namespace Zenvodor.Common.Services.Game
{
    /// <summary>
    /// The in-house cross-promotion ads: ids of the ads ("ads_img" + id) and the store app each
    /// opens. This edition promotes no other app.
    /// </summary>
    public static class ZenvodorHelper
    {
        public static int[] GetSupportedAds()
        {
            return new int[0];
        }

        public static string GetAppId(int adId)
        {
            return null;
        }
    }
}
