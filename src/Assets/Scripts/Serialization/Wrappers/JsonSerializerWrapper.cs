/*
 * Writes and reads objects as JSON text with the serializer and formatting held by a
 * SerializationWrapper. The stream methods layer a StreamWriter or StreamReader and a
 * JsonTextWriter or JsonTextReader over the stream and dispose them, which also closes the given
 * stream. Only JsonSerializationException is wrapped in SerializationException; other exceptions,
 * such as reader errors on malformed text, pass through unchanged. The string methods work on
 * StringWriter and StringReader instead.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Serialization.Wrappers
{
    class JsonSerializerWrapper : IJsonSerializer
    {
        private readonly SerializationWrapper _wrapper;

        public JsonSerializerWrapper(SerializationWrapper wrapper) { _wrapper = wrapper; }

        public void SerializeToStream(Stream outputStream, object data)
        {
            // StreamWriter writes UTF-8 by default. Disposing it closes the output stream.
            using(var streamWriter = new StreamWriter(outputStream))
            {
                using(var jsonWriter = new Newtonsoft.Json.JsonTextWriter(streamWriter))
                {
                    // Indented when the wrapper's UseFormatting is true, otherwise a single line.
                    jsonWriter.Formatting = _wrapper.Formatting;
                    try
                    {
                        _wrapper.Serializer.Serialize(jsonWriter, data);
                    }
                    catch(Newtonsoft.Json.JsonSerializationException e)
                    {
                        throw new SerializationException(e);
                    }
                }
            }
        }

        public object DeSerializeFromStream(Stream inputStream, Type type)
        {
            using(var streamReader = new StreamReader(inputStream))
            {
                using(var jsonReader = new Newtonsoft.Json.JsonTextReader(streamReader))
                {
                    object ret;
                    try
                    {
                        ret = _wrapper.Serializer.Deserialize(jsonReader, type);
                    }
                    catch(Newtonsoft.Json.JsonSerializationException e)
                    {
                        throw new SerializationException(e);
                    }
                    // Counts what is left of the underlying stream after the reader stopped, and
                    // closes it. A nonzero count only logs a warning.
                    long end = inputStream.ReadToEnd();
                    if(end > 0)
                        Debug.LogWarningFormat("Additional text found in JSON string after finishing deserializing object. Extra bytes = " + end);
                    return ret;
                }
            }
        }

        public string Serialize(object target)
        {
            // The StringWriter gets the invariant culture as its format provider. 256 is only the
            // starting capacity of its builder.
            StringWriter sw = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture);
            using(var jsonWriter = new Newtonsoft.Json.JsonTextWriter(sw))
            {
                jsonWriter.Formatting = _wrapper.Formatting;
                try
                {
                    _wrapper.Serializer.Serialize(jsonWriter, target);
                }
                catch(Newtonsoft.Json.JsonSerializationException e)
                {
                    throw new SerializationException(e);
                }
            }
            // Read after the JSON writer is disposed, so all buffered output has reached the
            // builder.
            return sw.ToString();
        }

        /// <summary>
        /// Unlike DeSerializeFromStream, this does not check for text after the first value.
        /// </summary>
        public object DeSerialize(string data, Type targetType)
        {
            using(var jsonReader = new Newtonsoft.Json.JsonTextReader(new StringReader(data)))
            {
                object instance;
                try
                {
                    instance = _wrapper.Serializer.Deserialize(jsonReader, targetType);
                }
                catch(Newtonsoft.Json.JsonSerializationException e)
                {
                    throw new SerializationException(e);
                }
                return instance;
            }      
        }
    

        /// <summary>
        /// The returned reader and writer own their StreamReader and StreamWriter. The caller must
        /// dispose them to flush output and close the stream.
        /// </summary>
        public Newtonsoft.Json.JsonReader CreateReader(Stream input)
        {
            var streamReader = new StreamReader(input);
            return new Newtonsoft.Json.JsonTextReader(streamReader);
        }
        
        public Newtonsoft.Json.JsonWriter CreateWriter(Stream output)
        {
            var streamWriter = new StreamWriter(output);
            return new Newtonsoft.Json.JsonTextWriter(streamWriter);
        }
    }
}
