/*
 * Wraps a System.Text.Json JsonArray. The indexer wraps the element in a new JSONValue over the
 * same node, and Add appends a string.
 */
using System.Text.Json.Nodes;

namespace JSON
{
    public class JSONArray
    {
        internal readonly JsonArray Node;

        public JSONArray()
        {
            Node = new JsonArray();
        }

        internal JSONArray(JsonArray node)
        {
            Node = node;
        }

        public int Length
        {
            get { return Node.Count; }
        }

        public JSONValue this[int index]
        {
            // An index outside 0 to Length - 1 throws from the underlying JsonArray.
            get { return new JSONValue(Node[index]); }
        }

        public void Add(string value)
        {
            Node.Add(value);
        }
    }
}
