/*
 * Forwards each call to a Json.NET writer, which tracks nesting and throws if calls come out of
 * order. Examples are a value inside an object with no property name before it, or an EndArray
 * that closes an object.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Serialization.Wrappers
{
    class SerializerWriter : ISerializerWriter
    {
        public readonly JsonWriter Writer;
        public SerializerWriter(JsonWriter writer) { Writer = writer; }

        public void BeginObject()
        {
            Writer.WriteStartObject();
        }

        public void EndObject()
        {
            Writer.WriteEndObject();
        }

        public void BeginArray()
        {
            Writer.WriteStartArray();
        }

        public void EndArray()
        {
            Writer.WriteEndArray();
        }

        public void WritePropertyName(string propName)
        {
            Writer.WritePropertyName(propName);
        }

        public void WriteValue(object value)
        {
            Writer.WriteValue(value);
        }

        /// <summary>
        /// The nullable overloads write a JSON null when no value is present.
        /// </summary>
        public void WriteValue(int? value)
        {
            Writer.WriteValue(value);
        }

        public void WriteValue(long? value)
        {
            Writer.WriteValue(value);
        }

        public void WriteValue(double? value)
        {
            Writer.WriteValue(value);
        }

        public void WriteValue(string value)
        {
            Writer.WriteValue(value);
        }
    }
}
