// Stands in for LitJson (JsonMapper, JsonWriter, ExporterFunc, ImporterFunc), handing the work to Newtonsoft.Json:
// public fields and properties are mapped as LitJson does; registered exporters and importers apply.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace LitJson
{
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    public class JsonWriter
    {
        readonly Newtonsoft.Json.JsonWriter m_Writer;

        /// <summary>
        /// The only constructor here is internal, so callers can't make a writer; LitJson's
        /// JsonWriter has public constructors.
        /// </summary>
        internal JsonWriter(Newtonsoft.Json.JsonWriter writer)
        {
            m_Writer = writer;
        }

        /// <summary>
        /// Only numbers can be written here; LitJson's writer writes every kind of JSON value, as
        /// well as objects and arrays.
        /// </summary>
        public void Write(double number)
        {
            m_Writer.WriteValue(number);
        }
    }

    public class JsonMapper
    {
        static readonly Dictionary<Type, MappedConverter> s_Converters = new Dictionary<Type, MappedConverter>();
        static JsonSerializerSettings s_Settings;

        public static void RegisterExporter<T>(ExporterFunc<T> exporter)
        {
            Converter(typeof(T)).Export = (value, writer) => exporter((T)value, writer);
        }

        public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
        {
            Converter(typeof(TValue)).Imports[typeof(TJson)] = input => importer((TJson)input);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings());
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings());
        }

        static MappedConverter Converter(Type type)
        {
            MappedConverter converter;
            if (!s_Converters.TryGetValue(type, out converter))
            {
                converter = new MappedConverter(type);
                s_Converters.Add(type, converter);
                s_Settings = null;
            }
            return converter;
        }

        static JsonSerializerSettings Settings()
        {
            if (s_Settings == null)
            {
                s_Settings = new JsonSerializerSettings
                {
                    ObjectCreationHandling = ObjectCreationHandling.Replace,
                    DateParseHandling = DateParseHandling.None,
                    Converters = new List<JsonConverter>(s_Converters.Values),
                };
            }
            return s_Settings;
        }

        // One type's registered exporter and importers. An importer is chosen by the kind LitJson reads a JSON
        // value as (int, long, double, string, bool); without one, the value is converted plainly.
        class MappedConverter : JsonConverter
        {
            readonly Type m_Type;
            public Action<object, JsonWriter> Export;
            public readonly Dictionary<Type, Func<object, object>> Imports = new Dictionary<Type, Func<object, object>>();

            public MappedConverter(Type type)
            {
                m_Type = type;
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType == m_Type;
            }

            public override bool CanRead
            {
                get { return Imports.Count > 0; }
            }

            public override bool CanWrite
            {
                get { return Export != null; }
            }

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
            {
                Export(value, new JsonWriter(writer));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                object value = reader.Value;
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                {
                    value = (int)(long)value;
                }
                Func<object, object> import;
                if (value != null && Imports.TryGetValue(value.GetType(), out import))
                {
                    return import(value);
                }
                if (reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.StartArray)
                {
                    throw new JsonSerializationException("LitJson: no importer from a JSON object/array to " + objectType);
                }
                if (value == null)
                {
                    return objectType.IsValueType ? Activator.CreateInstance(objectType) : null;
                }
                return Convert.ChangeType(value, objectType, CultureInfo.InvariantCulture);
            }
        }
    }
}
