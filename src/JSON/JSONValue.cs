using System.Text.Json;
using System.Text.Json.Nodes;

namespace JSON
{
    /// <summary>
    /// One value of a JSON object or array
    /// </summary>
    public class JSONValue
    {
        internal readonly JsonNode Node;

        internal JSONValue(JsonNode node)
        {
            Node = node;
        }

        public JSONValueType Type
        {
            get
            {
                switch (Node == null ? JsonValueKind.Null : Node.GetValueKind())
                {
                    case JsonValueKind.String: return JSONValueType.String;
                    case JsonValueKind.Number: return JSONValueType.Number;
                    case JsonValueKind.Object: return JSONValueType.Object;
                    case JsonValueKind.Array: return JSONValueType.Array;
                    case JsonValueKind.True:
                    case JsonValueKind.False: return JSONValueType.Boolean;
                    default: return JSONValueType.Null;
                }
            }
        }

        /// <summary>
        /// The string, or null when the value is not a string
        /// </summary>
        public string Str
        {
            get { return Type == JSONValueType.String ? Node.GetValue<string>() : null; }
        }
    }
}
