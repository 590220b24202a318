/*
 * Implements the cross-promo IO interface with direct System.IO calls on the given paths, adding
 * no checks of its own.
 */
using System.IO;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

/// <summary>
/// The cross-promo cache on the device's file system.
/// </summary>
public class UCPClientIO : UCP_IClientIO
{
    public void CreateDirectory(string dirPath)
    {
        // Directory.CreateDirectory also creates missing parent folders and does nothing if the
        // folder exists.
        Directory.CreateDirectory(dirPath);
    }

    public void DeleteDirectory(string dirPath)
    {
        // The delete is recursive, so it removes all files and subfolders, and Directory.Delete
        // throws if the folder is missing.
        Directory.Delete(dirPath, true);
    }

    public bool DirectoryExists(string dirPath)
    {
        return Directory.Exists(dirPath);
    }

    public bool FileExists(string filePath)
    {
        return File.Exists(filePath);
    }

    public void WriteAllBytes(string filePath, byte[] contents)
    {
        File.WriteAllBytes(filePath, contents);
    }

    public byte[] ReadAllBytes(string filePath)
    {
        return File.ReadAllBytes(filePath);
    }
}
