/*
 * Callbacks for a banner ad's clicks and impressions, each carrying an int type.
 */
namespace ByteDance.Union
{
    public interface IBannerAdInteractionListener
    {
        void OnAdClicked(int type);
        void OnAdShow(int type);
    }
}
