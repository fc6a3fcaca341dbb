/*
 * Dislike outcome callbacks: a chosen position with its value, a cancel, or a refusal.
 */
namespace ByteDance.Union
{
    public interface IDislikeInteractionListener
    {
        void OnSelected(int position, string value);

        void OnCancel();

        void OnRefuse();
    }
}
