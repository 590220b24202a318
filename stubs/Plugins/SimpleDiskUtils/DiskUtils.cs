// Stand-in for the SimpleDiskUtils plug-in: free space, in MB, of the drive that holds a path (System.IO.DriveInfo).
using System.IO;

namespace SimpleDiskUtils
{
    public class DiskUtils
    {
        public static int CheckAvailableSpace(string path)
        {
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName;
                if (drive.IsReady && fullPath.StartsWith(root) && (best == null || root.Length > best.RootDirectory.FullName.Length))
                {
                    best = drive;
                }
            }
            return best == null ? 0 : (int)(best.AvailableFreeSpace / (1024 * 1024));
        }
    }
}
