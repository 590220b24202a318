/*
 * Gives the Inga analytics client file and directory access by passing each call straight to
 * System.IO, and makes sure the log folder exists as soon as it is constructed.
 */
using System.IO;
using Assets.SyleLin.Interfaces;

namespace CalveVel.Analitycs
{
    public class IngaClientIO : IUMDClientIO
    {
        public IngaClientIO(string ingaLogsPath)
        {
            // GetDirectoryName keeps a folder given with a trailing slash: ".../IngaLogs/" yields
            // ".../IngaLogs", so that folder is created; a bare file name yields an empty string
            // and nothing is created.
            var directory = Path.GetDirectoryName(ingaLogsPath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public void WriteAllBytes(string newFilePath, byte[] contents)
        {
            File.WriteAllBytes(newFilePath, contents);
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public bool DirectoryExists(string dirPath)
        {
            return Directory.Exists(dirPath);
        }

        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public void CreateDirectory(string filePath)
        {
            Directory.CreateDirectory(filePath);
        }

        public void DeleteDirectory(string filePath)
        {
            Directory.Delete(filePath, true);
        }
    }
}
