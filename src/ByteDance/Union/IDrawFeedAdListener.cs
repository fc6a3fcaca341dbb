/*
 * Draw feed load result: an error code with message, or a list of DrawFeedAd.
 */
using System.Collections.Generic;

namespace ByteDance.Union
{
    public interface IDrawFeedAdListener
    {
        void OnError(int code, string message);

        void OnDrawFeedAdLoad(IList<DrawFeedAd> ads);
    }
}
