// Replacement for SimpleJSON (not served by any registry here): the members src/ calls, with the
// parsing handed to System.Text.Json. A missing key reads as an empty node (0, false).
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal JsonElement element;

        public JSONNode this[string key]
        {
            get
            {
                JsonElement value;
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? Wrap(value) : new JSONNode();
            }
        }

        public float AsFloat
        {
            get
            {
                float number;
                return element.ValueKind == JsonValueKind.Number ? element.GetSingle() : float.TryParse(Text, out number) ? number : 0;
            }
        }

        public int AsInt
        {
            get { return (int)AsFloat; }
        }

        public bool AsBool
        {
            get
            {
                bool value;
                return element.ValueKind == JsonValueKind.True || bool.TryParse(Text, out value) && value;
            }
        }

        string Text
        {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : ""; }
        }

        internal static JSONNode Wrap(JsonElement element)
        {
            // Arrays and every other non-object value come back as a plain JSONNode here, whereas
            // SimpleJSON itself gives a JSONArray for an array.
            JSONNode node = element.ValueKind == JsonValueKind.Object ? new JSONClass() : new JSONNode();
            node.element = element;
            return node;
        }
    }

    public class JSONClass : JSONNode
    {
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return JSONNode.Wrap(JsonDocument.Parse(text).RootElement);
        }
    }
}
