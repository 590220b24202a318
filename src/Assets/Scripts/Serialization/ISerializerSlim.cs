/*
 * Serializes objects to and from streams. The generic form adds direct conversion between an
 * object and a TData value, deserializing to a given target type.
 */
namespace Assets.Scripts.Serialization
{
    public interface ISerializerSlim
    {
        object DeSerializeFromStream(System.IO.Stream inputStream, System.Type type);
        void SerializeToStream(System.IO.Stream outputStream, object data);
    }

    public interface ISerializerSlim<TData>: ISerializerSlim
    {
        object DeSerialize(TData data, System.Type targetType);
        TData Serialize(object target);
    }
}
