/*
 * A minimal JSON object writer backed by a string-keyed map. Item and Member subclass it and fill
 * it through Put. ToJsonString writes int, float and double values as invariant-culture numbers.
 * Strings are written quoted and escaped, null as null, and nested IJsonSerializer values as their
 * own JSON inserted in place.
 */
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
            // Indexer assignment, so putting an existing key again overwrites its value instead of
            // throwing.
            this.keyValuePairs[key] = value;
        }

        public string ToJsonString()
        {
            // An empty map yields an empty string rather than "{}".
            if (this.keyValuePairs.Count == 0)
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();
            stringBuilder.Append("{");
            foreach (var keyValuePair in this.keyValuePairs)
            {
                stringBuilder.Append("\"" + Escape(keyValuePair.Key) + "\"");
                stringBuilder.Append( ": " );

                var value = keyValuePair.Value;
                if (IsNumericValue(value))
                {
                    // InvariantCulture keeps a decimal point regardless of device locale, so 1.5
                    // is written as 1.5 and not 1,5.
                    stringBuilder.Append(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (value is string)
                {
                    stringBuilder.Append("\"" + Escape((string) value) + "\"");
                }
                else if (value == null)
                {
                    stringBuilder.Append("null");
                }
                else if (value is IJsonSerializer)
                {
                    // The nested value's own JSON is inserted as-is, for example an array from
                    // JsonObjectArray.
                    stringBuilder.Append(((IJsonSerializer) value).ToJsonString());
                }

                stringBuilder.Append(",");
            }

            // The map is non-empty at this point, so there is always a trailing comma to drop.
            stringBuilder.Remove(stringBuilder.Length - 1, 1); // remove comma at the end
            stringBuilder.Append("}");

            return stringBuilder.ToString();
        }

        private static bool IsNumericValue(object value)
        {
            // Only these three types count as numbers; long, short and decimal do not.
            return value is int || value is float || value is double;
        }

        // JSON escapes for a quote, a backslash and control characters
        private static string Escape(string value)
        {
            var stringBuilder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': stringBuilder.Append("\\\""); break;
                    case '\\': stringBuilder.Append("\\\\"); break;
                    case '\n': stringBuilder.Append("\\n"); break;
                    case '\r': stringBuilder.Append("\\r"); break;
                    case '\t': stringBuilder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            stringBuilder.AppendFormat("\\u{0:x4}", (int) c);
                        }
                        else
                        {
                            stringBuilder.Append(c);
                        }
                        break;
                }
            }
            return stringBuilder.ToString();
        }
    }
}
