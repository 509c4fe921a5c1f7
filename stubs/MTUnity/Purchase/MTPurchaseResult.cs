// Working replacement of the company framework's MTPurchaseResult, written from its callers.
namespace MTUnity.Purchase
{
    public enum MTPurchaseResult
    {
        Success,
        Failed,
        Cancel,
    }
}
