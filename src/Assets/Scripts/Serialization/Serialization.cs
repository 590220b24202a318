/*
 * Static entry point that builds one SerializationWrapper and shares it between the JSON and BSON
 * serializer wrappers. Because the instance is shared, setting UseJsonFormatting changes the
 * formatting setting seen by both wrappers. The typed and raw properties return the same two
 * wrapper objects through different interfaces.
 */
using Assets.Scripts.Serialization.Wrappers;

namespace Assets.Scripts.Serialization
{
    public static class Serialization
    {
        #region Static Fields

        private const bool UseJsonFormattingByDefault = true;

        private static readonly SerializationWrapper  Wrapper     = new SerializationWrapper(UseJsonFormattingByDefault);
        private static readonly JsonSerializerWrapper JsonSerializer = new JsonSerializerWrapper(Wrapper);
        private static readonly BsonSerializerWrapper BsonSerializer = new BsonSerializerWrapper(Wrapper);

        #endregion

        #region Static Properties

        public static bool UseJsonFormatting
        {
            get => Wrapper.UseFormatting;
            set => Wrapper.UseFormatting = value;
        }

        public static IJsonSerializer Json    => JsonSerializer;
        public static IBsonSerializer   Bson    => BsonSerializer;
        public static IRawSerializationProvider RawJson => JsonSerializer;
        public static IRawSerializationProvider RawBson => BsonSerializer;

        #endregion

        #region Static Methods and Functions

        /// <summary>
        /// Converts a JSON file to BSON in two steps: it reads the whole source file, decompressing
        /// it when sourceCompressed is true, then writes the result to targetPath, compressing it
        /// when compress is true.
        /// </summary>
        public static void ConvertJsonToBinaryFile(string sourcePath, string targetPath, bool sourceCompressed = false, bool compress = false)
        {
            var data = Json.DeSerializeFromFile(sourcePath, null, sourceCompressed);
            Bson.SerializeToFile(data, targetPath, compress);
        }

        #endregion
    }
}
