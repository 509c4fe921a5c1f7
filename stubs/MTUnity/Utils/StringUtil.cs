// Working replacement of the company framework's StringUtil, written from its callers.
namespace MTUnity.Utils
{
    public static class StringUtil
    {
        /// <summary>Parses JSON text; null for null, empty or invalid text.</summary>
        public static MTJSONObject DeserializeFromStringToMTJson(string text)
        {
            return MTJSON.Deserialize(text, false);
        }
    }
}
