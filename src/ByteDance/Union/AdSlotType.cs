namespace ByteDance.Union
{
    /// <summary>
    /// Implicit values start at 0 in order; inserting a member renumbers every later member.
    /// </summary>
    public enum AdSlotType
    {
        Banner,           //banner广告
        InteractionAd,    //插屏广告
        Splash,           //开屏广告-直接加载
        CachedSplash,     //开屏广告-缓存加载
        Feed,             //信息流广告
        RewardVideo,      //激励视频
        FullScreenVideo,   //全屏视频
        DrawFeed          // 沉浸式视频
    }
}
