/*
 * Constants for the version base file name and for the remote URL folder that PathConverter
 * strips.
 */
namespace CalveVel.Helpers.FileSystem
{
    public class FileSystemConsts
    {
        public const string FileVersionBasePath = "FileVersionBase.json";
        public const string XsfUrlRootFolder = "content.example/uploads/bbirdsv/";
    }
}
