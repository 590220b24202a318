/*
 * Offers the same six file-system operations as IUMDClientIO under a separate interface, so one
 * class can implement both, with the same parameter meanings.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IClientIO
    {
        void CreateDirectory(string dirPath);
      
        void DeleteDirectory(string dirPath);

        bool DirectoryExists(string dirPath);

        bool FileExists(string filePath);

        void WriteAllBytes(string filePath, byte[] contents);
        
        byte[] ReadAllBytes(string filePath);
    }
}
