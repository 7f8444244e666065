/*
 * Wraps a mutable JsonObject tree. GetObject and GetArray wrap child nodes without copying, so
 * changes through them show in the parent. Add stores strings directly; other values are stored
 * through Detach, which clones a node that already has a parent. ToString writes compact JSON with
 * relaxed escaping.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace JSON
{
    /// <summary>
    /// A JSON object: parsed from text or built with Add, written back with ToString
    /// </summary>
    public class JSONObject : IDisposable
    {
        private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private JsonObject node;

        public JSONObject()
        {
            node = new JsonObject();
        }

        private JSONObject(JsonObject node)
        {
            this.node = node;
        }

        /// <summary>
        /// Returns null when the text is not a JSON object
        /// </summary>
        public static JSONObject Parse(string text)
        {
            try
            {
                JsonObject parsed = JsonNode.Parse(text) as JsonObject;
                // A valid array or scalar root parses but is not a JsonObject, so it also yields
                // null.
                return parsed == null ? null : new JSONObject(parsed);
            }
            catch (Exception)
            {
                // Null text or malformed JSON throws inside JsonNode.Parse and ends up here.
                return null;
            }
        }

        public JSONObject GetObject(string key)
        {
            JsonObject child = node[key] as JsonObject;
            return child == null ? null : new JSONObject(child);
        }

        public string GetString(string key)
        {
            // A missing key gives a null node, which JSONValue reports as Null, so the result is
            // null.
            return new JSONValue(node[key]).Str;
        }

        public JSONArray GetArray(string key)
        {
            JsonArray child = node[key] as JsonArray;
            return child == null ? null : new JSONArray(child);
        }

        public void Add(string key, string value)
        {
            node[key] = value;
        }

        public void Add(string key, JSONValue value)
        {
            node[key] = Detach(value.Node);
        }

        public void Add(string key, JSONArray value)
        {
            node[key] = Detach(value.Node);
        }

        public void Add(string key, JSONObject value)
        {
            node[key] = Detach(value.node);
        }

        public override string ToString()
        {
            return node.ToJsonString(writeOptions);
        }

        public void Dispose()
        {
            node = null;
        }

        // a node belongs to one parent only: a node taken from another tree is copied
        internal static JsonNode Detach(JsonNode value)
        {
            // Example: adding one JSONObject under two keys stores its own node the first time;
            // the second time that node has a parent, so a deep copy is stored.
            return value == null || value.Parent == null ? value : value.DeepClone();
        }
    }
}
