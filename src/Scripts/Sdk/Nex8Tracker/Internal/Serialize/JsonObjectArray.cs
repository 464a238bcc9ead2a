/*
 * A read-only list of JsonObject values serialized as a JSON array. Each element's own JSON is
 * joined with commas inside brackets, and an empty list yields "[]". Tracker builds these for item
 * and parameter lists.
 */
using System.Text;
using System.Collections.Generic;

namespace Nex8Tracking.Internal.Serialize
{
    internal class JsonObjectArray : System.Collections.ObjectModel.ReadOnlyCollection<JsonObject>, IJsonSerializer
    {
        /// <summary>
        /// ReadOnlyCollection wraps the given list rather than copying it, so the caller's list is
        /// what gets serialized.
        /// </summary>
        internal JsonObjectArray(List<JsonObject> list) : base(list)
        {
        }

        public string ToJsonString()
        {
            if (this.Count == 0)
            {
                return "[]";
            }

            var stringBuilder = new StringBuilder();
            stringBuilder.Append("[");
            foreach (JsonObject jsonObject in this)
            {
                stringBuilder.Append(jsonObject.ToJsonString());
                stringBuilder.Append(",");
            }

            // Count is non-zero here, so at least one comma was appended.
            stringBuilder.Remove(stringBuilder.Length - 1, 1); // remove comma at the end
            stringBuilder.Append("]");

            return stringBuilder.ToString();
        }
    }
}
