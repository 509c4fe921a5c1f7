// Working replacement of the company framework's MTDebug, written from its callers.
using UnityEngine;

namespace MTUnity
{
    public static class MTDebug
    {
        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
