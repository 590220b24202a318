/*
 * Streamed writer with begin and end calls for arrays and objects, property names, and values
 * typed as object, nullable int, long or double, or string.
 */
namespace Assets.Scripts.Serialization
{
    public interface ISerializerWriter
    {
        void BeginArray();
        void BeginObject();
        void EndArray();
        void EndObject();
        void WritePropertyName(string propName);

        void WriteValue(object value);
        void WriteValue(int? value);
        void WriteValue(long? value);
        void WriteValue(double? value);
        void WriteValue(string value);
    }
}
