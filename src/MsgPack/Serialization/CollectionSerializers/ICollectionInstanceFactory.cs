/*
 * Creates a collection, returned as object, with a given initial capacity.
 */
namespace MsgPack.Serialization.CollectionSerializers
{
    public interface ICollectionInstanceFactory
    {
        object CreateInstance(int initialCapacity);
    }
}
