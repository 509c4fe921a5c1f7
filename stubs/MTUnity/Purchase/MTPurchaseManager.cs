// Working replacement of the company framework's MTPurchaseManager, written from its callers.
// Billing stand-in: there is no store here, so every purchase is answered unpaid (Failed); only a
// test's own call (AnswerPaidForTest = true) makes it answer paid. A store gives the local price of
// each product the game registered: SetPriceOfItem is the stand-in member the game's start hands
// its configured prices to.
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
        private readonly Dictionary<string, string> _prices = new Dictionary<string, string>();

        static MTPurchaseManager()
        {
            EngineHost.Resetting += () => AnswerPaidForTest = false;
        }

        /// <summary>Stand-in member: the local price the store gives for a registered product.</summary>
        public void SetPriceOfItem(string iapId, string price)
        {
            _prices[iapId] = price;
        }

        /// <summary>The registered product's price; "-" for a product the store does not know.</summary>
        public string PriceStringOfItem(string iapId)
        {
            string price;
            return iapId != null && _prices.TryGetValue(iapId, out price) && !string.IsNullOrEmpty(price) ? price : NoPriceText;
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
