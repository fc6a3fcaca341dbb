// Stand-in for the ad SDK's types that its listener interfaces name; nothing here calls them and
// no ad network is reachable.
namespace ByteDance.Union
{
    public class BannerAd { }
    public class DrawFeedAd { }
    public class ExpressAd { }
    public class FeedAd { }
    public class InteractionAd { }
    public class NativeAd { }
    public class BUSplashAd { }
}

namespace UnityEngine
{
    public class AndroidJavaObject { }
}
