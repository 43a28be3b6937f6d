/*
 * Contract for a purchase button that can refresh itself and switch its enabled state.
 */
namespace HyperCasual.Store.Purchase
{
    public interface IPurchaseButton
    {
        void UpdateButton();
        void EnableButton(bool enable);
    }
}
