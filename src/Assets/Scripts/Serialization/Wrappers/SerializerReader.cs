/*
 * Exposes a Json.NET reader as a forward-only token enumerator. MoveNext advances one token and
 * returns false at the end. Current is the token's value, which is null for structural tokens. The
 * Is properties test the type of the current token.
 */
using Newtonsoft.Json;

namespace Assets.Scripts.Serialization.Wrappers
{
    class SerializerReader: ISerializerReader
    {
        public readonly JsonReader Reader;
        public SerializerReader(JsonReader reader) { Reader = reader; }

        public bool MoveNext()
        {
            return Reader.Read();
        }

        /// <summary>
        /// A forward-only reader can't rewind, so resetting is not supported.
        /// </summary>
        public void Reset()
        {
            throw new System.NotSupportedException();
        }

        public object Current
        {
            get { return Reader.Value; }
        }

        public bool IsStartObject
        {
            get { return Reader.TokenType == JsonToken.StartObject; }
        }

        public bool IsEndObject
        {
            get { return Reader.TokenType == JsonToken.EndObject; }
        }

        public bool IsPropertyName
        {
            get { return Reader.TokenType == JsonToken.PropertyName; }
        }

        public bool IsInteger
        {
            get { return Reader.TokenType == JsonToken.Integer; }
        }

        public bool IsFloat
        {
            get { return Reader.TokenType == JsonToken.Float; }
        }
    }
}
