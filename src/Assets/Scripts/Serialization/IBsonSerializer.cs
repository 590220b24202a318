namespace Assets.Scripts.Serialization
{
    /// <summary>
    /// BSON serializer: objects to binary BSON data and streams, and raw Newtonsoft.Json readers
    /// and writers over BSON.
    /// </summary>
    public interface IBsonSerializer : ISerializerSlim<byte[]>, IRawSerializationProvider
    {
    }
}
