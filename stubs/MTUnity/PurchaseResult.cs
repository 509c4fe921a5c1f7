// Working replacement of the company framework's PurchaseResult, written from its callers.
namespace MTUnity
{
    /// <summary>Outcome of a store purchase: a result code and the bought item's id.</summary>
    public class PurchaseResult
    {
        public const int RESULT_CODE_SUCCESS = STORE_PAY_CODE.BC_SUCCESS;

        public int code { get; private set; }
        public string iapKey { get; private set; }

        public PurchaseResult(int code, string iapKey)
        {
            this.code = code;
            this.iapKey = iapKey;
        }
    }
}
