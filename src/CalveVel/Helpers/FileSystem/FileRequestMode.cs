/*
 * Request modes for file fetches; Normal is zero and is also the default for GetFileAsString.
 */
namespace CalveVel.Helpers.FileSystem
{
    public enum FileRequestMode
    {
        Normal,
        Update,
        Remote,
    }
}
