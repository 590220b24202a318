/*
 * Creates Json.NET readers and writers over the given input and output streams.
 */
using System.IO;
using Newtonsoft.Json;

namespace Assets.Scripts.Serialization
{
    public interface IRawSerializationProvider
    {
        JsonReader CreateReader(Stream input);
        JsonWriter CreateWriter(Stream output);
    }
}
