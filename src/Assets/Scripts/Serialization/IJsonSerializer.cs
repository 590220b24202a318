namespace Assets.Scripts.Serialization
{
    /// <summary>
    /// JSON serializer: objects to JSON text and streams, and raw Newtonsoft.Json readers and
    /// writers over JSON text.
    /// </summary>
    public interface IJsonSerializer : ISerializerSlim<string>, IRawSerializationProvider
    {
    }
}
