/*
 * Single Init method taking the IFileVersionManager to work with.
 */
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.FileUpdater
{
    public interface IFileUpdateController
    {
        void Init(IFileVersionManager versionManager);
    }
}
