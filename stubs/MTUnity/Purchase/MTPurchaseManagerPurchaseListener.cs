// Working replacement of the company framework's MTPurchaseManagerPurchaseListener, written from its callers.
namespace MTUnity.Purchase
{
    /// <summary>Hears one purchase started with MTPurchaseManager.PurchaseItem.</summary>
    public interface MTPurchaseManagerPurchaseListener
    {
        void OnPurchaseStarted(string iapId);
        void OnPurchaseFinished(string iapId, MTPurchaseResult result);
    }
}
