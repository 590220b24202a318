/*
 * Wraps the file-system calls this code needs: creating, deleting and checking directories, and
 * reading or writing whole files as byte arrays.
 */
namespace Assets.SyleLin.Interfaces
{
    public interface IUMDClientIO
    {
        void CreateDirectory(string filePath);

        void DeleteDirectory(string filePath);

        bool DirectoryExists(string dirPath);

        bool FileExists(string filePath);

        void WriteAllBytes(string newFilePath, byte[] contents);

        byte[] ReadAllBytes(string filePath);
    }
}
