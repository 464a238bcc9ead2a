using System.Text;
using System.Collections.Generic;

namespace Nex8Tracking.Internal.Serialize
{
    public class JsonObject : IJsonSerializer
    {
        private Dictionary<string, object> keyValuePairs;

        public JsonObject()
        {
            this.keyValuePairs = new Dictionary<string, object>();
        }

        internal void Put(string key, object value)
        {
            this.keyValuePairs[key] = value;
        }

        public string ToJsonString()
        {
            if (this.keyValuePairs.Count == 0)
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();
            stringBuilder.Append("{");
            foreach (var keyValuePair in this.keyValuePairs)
            {
                stringBuilder.Append("\"" + keyValuePair.Key + "\"");
                stringBuilder.Append( ": " );

                var value = keyValuePair.Value;
                if (IsNumericValue(value))
                {
                    stringBuilder.Append(value);
                }
                else if (value is string)
                {
                    stringBuilder.Append("\"" + value + "\"");
                }
                else if (value is IJsonSerializer)
                {
                    stringBuilder.Append(((IJsonSerializer) value).ToJsonString());
                }

                stringBuilder.Append(",");
            }

            stringBuilder.Remove(stringBuilder.Length - 1, 1); // remove comma at the end
            stringBuilder.Append("}");

            return stringBuilder.ToString();
        }

        private static bool IsNumericValue(object value)
        {
            return value is int || value is float || value is double;
        }
    }
}
