namespace CalveVel.FileUpdater
{
    /// <summary>
    /// A file to update: its key without version, the server version, and its path under the
    /// content folder.
    /// </summary>
    public struct FileUpdateRequestItem
    {
        /// <summary>
        /// File Name with extension w/o version stamp like "base.file"
        /// </summary>
        public readonly string FileVersionBaseKey;

        /// <summary>
        /// File Version, e.g. "base.file@v2.4.5"
        /// </summary>
        public readonly string FileVersion;

        public readonly string RelativePath;

        public FileUpdateRequestItem(string fileVersionBaseKey, string fileVersion, string relativePath)
        {
            FileVersionBaseKey = fileVersionBaseKey;
            FileVersion = fileVersion;
            RelativePath = relativePath;
        }
    }
}
