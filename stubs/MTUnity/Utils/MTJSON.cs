// Working replacement of the company framework's MTJSON, written from its callers.
using System.Text.Json;

namespace MTUnity.Utils
{
    public static class MTJSON
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>
        /// Parses JSON text. Returns null for null, empty or invalid text. The second argument is
        /// accepted and has no effect.
        /// </summary>
        public static MTJSONObject Deserialize(string text, bool flag)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            text = text.TrimStart('\uFEFF');
            if (text.Trim().Length == 0)
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text, Options))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static MTJSONObject Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    MTJSONObject dict = MTJSONObject.CreateDict();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict.Add(property.Name, Convert(property.Value));
                    }
                    return dict;
                case JsonValueKind.Array:
                    MTJSONObject list = MTJSONObject.CreateList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return MTJSONObject.CreateValue(element.GetString());
                case JsonValueKind.Number:
                    long l;
                    if (element.TryGetInt64(out l))
                    {
                        return MTJSONObject.CreateValue(l);
                    }
                    double d;
                    if (element.TryGetDouble(out d))
                    {
                        return MTJSONObject.CreateValue(d);
                    }
                    return MTJSONObject.CreateNull();
                case JsonValueKind.True:
                    return MTJSONObject.CreateValue(true);
                case JsonValueKind.False:
                    return MTJSONObject.CreateValue(false);
                default:
                    return MTJSONObject.CreateNull();
            }
        }
    }
}
