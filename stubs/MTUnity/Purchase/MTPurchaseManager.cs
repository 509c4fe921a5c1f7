// Working replacement of the company framework's MTPurchaseManager, written from its callers.
// Billing stand-in: there is no store here, so every purchase is answered unpaid (Failed); only a
// test's own call (AnswerPaidForTest = true) makes it answer paid.
using System.Collections.Generic;
using UnityEngine;

namespace MTUnity.Purchase
{
    public class MTPurchaseManager : Singleton<MTPurchaseManager>
    {
        /// <summary>
        /// Event raised when a purchase ends, with (iapId, result, message).
        /// </summary>
        public const string PurchaseFinished = "MTPurchaseManager.PurchaseFinished";

        /// <summary>
        /// Test hook: when true, purchases are answered paid (Success). Default false; cleared
        /// when the engine resets.
        /// </summary>
        public static bool AnswerPaidForTest;

        private const string NoPriceText = "-";

        private class Pending
        {
            public string iapId;
            public MTPurchaseManagerPurchaseListener listener;
        }

        private readonly List<Pending> _pending = new List<Pending>();

        static MTPurchaseManager()
        {
            EngineHost.Resetting += () => AnswerPaidForTest = false;
        }

        /// <summary>The store has no prices here, so every item reads "-".</summary>
        public string PriceStringOfItem(string iapId)
        {
            return NoPriceText;
        }

        /// <summary>
        /// Starts a purchase: the listener hears OnPurchaseStarted at once, and the answer comes on
        /// the next frame (listener.OnPurchaseFinished, then the PurchaseFinished and
        /// MTPurchaseBillingHelper.PurchaseResultEvent events). payVia names where the purchase
        /// was started from.
        /// </summary>
        public void PurchaseItem(string iapId, string payVia, MTPurchaseManagerPurchaseListener listener)
        {
            Debug.Log("MTPurchaseManager: purchase of " + iapId + " started (via " + payVia + ")");
            if (listener != null)
            {
                listener.OnPurchaseStarted(iapId);
            }
            _pending.Add(new Pending { iapId = iapId, listener = listener });
        }

        private void Update()
        {
            if (_pending.Count == 0)
            {
                return;
            }
            Pending[] answers = _pending.ToArray();
            _pending.Clear();
            foreach (Pending pending in answers)
            {
                Answer(pending);
            }
        }

        private void Answer(Pending pending)
        {
            bool paid = AnswerPaidForTest;
            MTPurchaseResult result = paid ? MTPurchaseResult.Success : MTPurchaseResult.Failed;
            string message = paid ? "paid" : "not paid: no store in this build";
            Debug.Log("MTPurchaseManager: purchase of " + pending.iapId + " finished: " + result);

            // A listener that is a destroyed engine object (a closed panel) is not called.
            Object listenerObject = pending.listener as Object;
            bool listenerGone = pending.listener == null || (listenerObject is object && listenerObject == null);
            if (!listenerGone)
            {
                pending.listener.OnPurchaseFinished(pending.iapId, result);
            }
            EventManager.ExecuteEvent<string, MTPurchaseResult, string>(PurchaseFinished, pending.iapId, result, message);
            int code = paid ? STORE_PAY_CODE.BC_SUCCESS : STORE_PAY_CODE.BC_FAILED;
            EventManager.ExecuteEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, new PurchaseResult(code, pending.iapId));
        }
    }
}
