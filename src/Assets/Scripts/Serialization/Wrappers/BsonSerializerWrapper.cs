/*
 * Writes and reads objects as BSON by driving the shared Json.NET serializer of a
 * SerializationWrapper through BsonWriter and BsonReader. Json serialization errors are rethrown
 * as SerializationException. After a read, any data left in the stream is counted and logged as a
 * warning. The byte-array methods wrap the stream methods in a memory stream.
 */
using System;
using System.IO;
using Newtonsoft.Json.Bson;
using UnityEngine;

namespace Assets.Scripts.Serialization.Wrappers
{
    class BsonSerializerWrapper : IBsonSerializer
    {
        private readonly SerializationWrapper _wrapper;

        public BsonSerializerWrapper(SerializationWrapper wrapper) { _wrapper = wrapper; }

        public void SerializeToStream(Stream outputStream, object data)
        {
            using(var jsonWriter = new BsonWriter(outputStream))
            {
                var serializer = _wrapper.Serializer;
                try
                {
                    serializer.Serialize(jsonWriter, data);
                }
                catch(Newtonsoft.Json.JsonSerializationException e)
                {
                    throw new SerializationException(e);
                }
            }
        }

        public object DeSerializeFromStream(Stream inputStream, Type type)
        {
            using(var jsonReader = new BsonReader(inputStream))
            {
                // BSON does not record whether the root is an array, so the reader is told to
                // expect one for enumerable types. List<int> gives true, while
                // Dictionary<string,int>, string and a null type give false.
                jsonReader.ReadRootValueAsArray = type != null && typeof(System.Collections.IEnumerable).IsAssignableFrom(type)
                    && !typeof(System.Collections.IDictionary).IsAssignableFrom(type) && type != typeof(string);
                object ret;
                var serializer = _wrapper.Serializer;
                try
                {
                    ret = serializer.Deserialize(jsonReader, type);
                }
                catch(Newtonsoft.Json.JsonSerializationException e)
                {
                    throw new SerializationException(e);
                }
                // ReadToEnd consumes and closes the input stream. A nonzero count only logs a
                // warning, and the object is still returned.
                long end = inputStream.ReadToEnd();
                if(end > 0)
                    Debug.LogWarningFormat("Additional binary data found in BSON after finishing deserializing object. Extra bytes = " + end);
                return ret;
            }
        }

        public byte[] Serialize(object target)
        {
            using(MemoryStream stream = new MemoryStream())
            {
                SerializeToStream(stream, target);
                // MemoryStream.ToArray still works after the writer's disposal has closed the
                // stream.
                return stream.ToArray();
            }
        }

        public object DeSerialize(byte[] data, Type targetType)
        {
            using(MemoryStream stream = new MemoryStream(data))
            {
                return DeSerializeFromStream(stream, targetType);
            }
        }
        
        /// <summary>
        /// The caller owns the returned reader or writer and must dispose it.
        /// </summary>
        public Newtonsoft.Json.JsonReader CreateReader(Stream input)
        {
            return new BsonReader(input);
        }
        
        public Newtonsoft.Json.JsonWriter CreateWriter(Stream output)
        {
            return new BsonWriter(output);
        }
    }
}
