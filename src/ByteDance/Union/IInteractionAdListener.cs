/*
 * Interaction ad load result: an error code with message, or the InteractionAd.
 */
namespace ByteDance.Union
{
    public interface IInteractionAdListener
    {
        void OnError(int code, string message);

        void OnInteractionAdLoad(InteractionAd ad);
    }
}
