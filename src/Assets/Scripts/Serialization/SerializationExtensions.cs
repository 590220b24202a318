/*
 * Extension helpers that move objects to and from byte arrays, streams and files through the
 * serializer interfaces, optionally passing the stream through GZip. File writers create missing
 * directories first. File readers return null or default when the path is empty or the file is
 * absent. The short helpers near the bottom use the shared Json and Bson serializers held by
 * Serialization. The wrappers call ReadToEnd after deserializing to count data left in a stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Assets.Scripts.Serialization
{
    public static class SerializationExtensions
    {
        /// <summary>
        /// The memory stream, and any GZip stream wrapped around it, lives only for this call, so
        /// the deserializer must finish reading before it returns.
        /// </summary>
        public static object DeSerialize(this IBsonSerializer serializer, byte[] data, Type targetType, bool decompress)
        {
            using(var inputStream = new MemoryStream(data))
            {
                return serializer.DeSerializeFromStream(decompress ? inputStream.Decompress() : inputStream, targetType);
            }
        }

        public static T DeSerialize<T>(this IJsonSerializer serializer, string json)
        {
            return (T)serializer.DeSerialize(json, typeof(T));
        }

        public static object DeSerializeFromStream(this ISerializerSlim serialier, Stream inputStream, Type type, bool decompress)
        {
            return serialier.DeSerializeFromStream(decompress ? inputStream.Decompress() : inputStream, type);
        }

        public static T DeSerializeFromStream<T>(this ISerializerSlim serialier, Stream inputStream, bool decompress = false)
        {
            return (T)DeSerializeFromStream(serialier, inputStream, typeof(T), decompress);
        }
        
        public static void SerializeToFile(this ISerializerSlim serializer, object data, string path, bool compress = false)
        {
            string dirPath = Path.GetDirectoryName(path);
            // Path.GetDirectoryName gives an empty string for a bare file name, which needs no
            // directory. CreateDirectory also builds every missing parent.
            if(!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // FileMode.Create truncates an existing file. The using block disposes only the file
            // stream; the GZip wrapper is handed to the serializer, which writes the compressed
            // data through it.
            using(var outputStream = File.Open(path, FileMode.Create, FileAccess.Write))
            {
                serializer.SerializeToStream(compress ? outputStream.Compress() : outputStream, data);
            }
        }

        public static T DeSerializeFromFile<T>(this ISerializerSlim serializer, string path, bool decompress = false)
        {
            // A missing file gives default(T), for example 0 when T is int, rather than an
            // exception. Checking here also keeps the non-generic overload's null from being cast
            // to a value type.
            if(string.IsNullOrEmpty(path) || !File.Exists(path))
                return default(T);
            return (T)DeSerializeFromFile(serializer, path, typeof(T), decompress);
        }

        public static object DeSerializeFromFile(this ISerializerSlim serializer, string path, Type type, bool decompress = false)
        {
            if(string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            using(var inputStream = File.OpenRead(path))
            {
                object ret = serializer.DeSerializeFromStream(decompress ? inputStream.Decompress() : inputStream, type);
                return ret;
            }
        }
        
        public static void ToJsonFile(this object data, string path, bool compress = false)
        {
            SerializeToFile(Serialization.Json, data, path, compress);
        }

        public static void ToBinaryFile(this object data, string path, bool compress = false)
        {
            SerializeToFile(Serialization.Bson, data, path, compress);
        }

        public static string ToJson(this object data)
        {
            return Serialization.Json.Serialize(data);
        }

        public static T FromJson<T>(this string json)
        {
            return (T)Serialization.Json.DeSerialize(json, typeof(T));
        }

        public static T FromJsonFile<T>(this string path, bool decompress = false)
        {
            return DeSerializeFromFile<T>(Serialization.Json, path, decompress);
        }
        
        public static Stream Compress(this Stream source) {
            return new GZipStream(source, CompressionMode.Compress);
        }
        
        public static Stream Decompress(this Stream source) {
            return new GZipStream(source, CompressionMode.Decompress);
        }

        /// <summary>
        /// Counts the characters decoded as UTF-8 from the current position to the end, returning 0
        /// for a null or unreadable stream. Disposing the StreamReader also closes the source
        /// stream.
        /// </summary>
        public static long ReadToEnd(this Stream source)
        {
            if((source == null) || !source.CanRead)
                return 0;
            const Int32 defaultBufferSize = 1;
            long size = 0;
            using(StreamReader sr = new StreamReader(source, Encoding.UTF8, true, defaultBufferSize))
            {
                while(!sr.EndOfStream && sr.Read() != -1)
                {
                    size++;
                }
            }
            return size;
        }
    }
}
