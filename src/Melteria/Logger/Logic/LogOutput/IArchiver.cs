/*
 * Creates an archive from a source directory and returns a string; it also exposes the archive
 * folder.
 */
namespace Melteria.Logger.Logic.LogOutput
{
    public interface IArchiver
    {
        string ArchiveFolder {get;}
        string CreateArchive(string sourceDir);
    }
}
