/*
 * Maps content file names and location ids to content pack indices.
 */
using System.Linq;
using Assets.Scripts.CalveVel.Download;

namespace CalveVel.Download.ContentReceiver
{
    public sealed class ContentPackIdReceiver : IContentPackIdReceiver
    {
        // Fields
        private const int PACKS_COUNT = 17;

        // Methods
        public ContentPackIdReceiver()
        {
        }

        public int GetPackIdByFilename(string fileName)
        {
            // Checks only the first 17 entries of StartUploadFiles and returns the first pack
            // whose file list contains the exact name. It returns -1 when no pack contains it.
            for (int i = 0; i < PACKS_COUNT; i++)
            {
                var packFiles = ContentConsts.StartUploadFiles[i];
                if (packFiles.Contains(fileName))
                    return i;
            }

            return -1;
        }

        public int GetPackIdByLocationId(int locationId)
        {
            // Location ids are 1-based and pack ids are 0-based, so location 1 maps to pack 0.
            return locationId - 1;
        }
    }
}
