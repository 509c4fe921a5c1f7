// Working replacement of the company framework's MTPurchaseBillingHelper, written from its callers.
namespace MTUnity
{
    public static class MTPurchaseBillingHelper
    {
        /// <summary>Event raised with a PurchaseResult when a purchase ends (see MTPurchaseManager).</summary>
        public const string PurchaseResultEvent = "MTPurchaseBillingHelper.PurchaseResultEvent";
    }
}
