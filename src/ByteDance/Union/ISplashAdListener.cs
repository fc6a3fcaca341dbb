/*
 * Splash ad load result: an error code with message, or the BUSplashAd.
 */
namespace ByteDance.Union
{
    public interface ISplashAdListener
    {
        void OnError(int code, string message);

        void OnSplashAdLoad(BUSplashAd ad);
    }
}
