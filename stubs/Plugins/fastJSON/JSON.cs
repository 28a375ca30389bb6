// Stands in for fastJSON's JSON class (old singleton API, JSON.Instance.Parse), used by FNewsManager and
// FComboServer. Parse hands the text to System.Text.Json and returns plain objects: Dictionary<string, object> for
// objects, List<object> for arrays, string, long (integral numbers) or double, bool, or null. It does no object
// (de)serialisation and has none of fastJSON's other members; malformed text throws System.Text.Json's JsonException.
using System.Collections.Generic;
using System.Text.Json;

namespace fastJSON
{
    public class JSON
    {
        private static readonly JSON mInstance = new JSON();

        public static JSON Instance
        {
            get { return mInstance; }
        }

        public object Parse(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement);
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = ToObject(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long integral;
                    if (element.TryGetInt64(out integral))
                    {
                        return integral;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
