/*
 * Maps a file name or a location id to an integer pack id.
 */
namespace CalveVel.Download.ContentReceiver
{
    public interface IContentPackIdReceiver
    {
        int GetPackIdByFilename(string fileName);
        int GetPackIdByLocationId(int locationId);
    }
}
