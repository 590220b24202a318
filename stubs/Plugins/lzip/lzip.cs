// Stand-in for the lzip native zip plug-in: compressDir zips a folder with System.IO.Compression.
using System.IO;
using System.IO.Compression;

public class lzip
{
    /// <summary>
    /// Zips every file under sourceDir into zipArchive (replaced if present); levels of 6 and
    /// above use the smallest size. Returns 1 on success, 0 if the folder is missing.
    /// </summary>
    public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive, bool includeRoot)
    {
        if (!Directory.Exists(sourceDir))
        {
            return 0;
        }

        if (File.Exists(zipArchive))
        {
            File.Delete(zipArchive);
        }

        CompressionLevel level = levelOfCompression >= 6 ? CompressionLevel.SmallestSize : CompressionLevel.Fastest;
        ZipFile.CreateFromDirectory(sourceDir, zipArchive, level, includeRoot);
        return 1;
    }
}
