/*
 * Three parameterless callbacks for an interaction ad's click, show and dismiss.
 */
namespace ByteDance.Union
{
    public interface IInteractionAdInteractionListener
    {
        void OnAdClicked();
        void OnAdShow();
        void OnAdDismiss();
    }
}
