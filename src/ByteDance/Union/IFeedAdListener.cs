/*
 * Feed ad load result: an error code with message, or a list of FeedAd.
 */
using System.Collections.Generic;

namespace ByteDance.Union
{
    public interface IFeedAdListener
    {
        void OnError(int code, string message);

        void OnFeedAdLoad(IList<FeedAd> ads);
    }
}
