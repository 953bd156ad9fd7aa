// Stand-in for the MiniJSON reader and writer that Unity games carry; it hands on to
// System.Text.Json. Objects read back as Dictionary<string, object>, arrays as List<object>,
// whole numbers as long, other numbers as double.
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json)) return Read(document.RootElement);
        }

        public static string Serialize(object value) { return JsonSerializer.Serialize(value); }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
                case JsonValueKind.Array: return element.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long whole) ? whole : (object)element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
