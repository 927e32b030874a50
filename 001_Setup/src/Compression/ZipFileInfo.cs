using System.IO;
using System.IO.Compression;

namespace Jalbebex.Deployment.Installer.Compression
{
    /// <summary>
    ///   A file or folder entry of a <see cref="ZipArchive"/>. Its name is the path stored in the archive, folders end with "/".</summary>
    public sealed class ZipFileInfo
    {
        private readonly ZipArchiveEntry entry;

        internal ZipFileInfo(ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        public string Name
        {
            get { return entry.FullName; }
        }

        public Stream GetStream(FileMode mode, FileAccess access)
        {
            return entry.Open();
        }
    }
}
