/*
 * Lets a type read and write itself through the serializer reader and writer.
 */
namespace Assets.Scripts.Serialization
{
    public interface ISerializationCustomConverter
    {
        void DeserializeSelf(ISerializerReader reader);
        void SerializeSelf(ISerializerWriter writer);
    }
}
