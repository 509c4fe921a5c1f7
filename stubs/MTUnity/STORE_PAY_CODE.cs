// Working replacement of the company framework's STORE_PAY_CODE, written from its callers.
namespace MTUnity
{
    /// <summary>Store result codes; PurchaseResult.code is one of them.</summary>
    public static class STORE_PAY_CODE
    {
        public const int BC_SUCCESS = 0;
        public const int BC_FAILED = 1;
    }
}
