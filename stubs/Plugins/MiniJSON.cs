// Stand-in for the MiniJSON plug-in: parsing is handed to System.Text.Json; objects come back as
// Dictionary<string, object>, arrays as List<object>, whole numbers as long, others as double.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            try
            {
                using (JsonDocument lDocument = JsonDocument.Parse(json))
                    return Convert(lDocument.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
            case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
            case JsonValueKind.Array: return element.EnumerateArray().Select(Convert).ToList();
            case JsonValueKind.String: return element.GetString();
            case JsonValueKind.Number: return element.TryGetInt64(out long l) ? (object)l : element.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
            }
        }
    }
}
