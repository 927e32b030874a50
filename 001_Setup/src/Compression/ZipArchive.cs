/*
 * Wraps a System.IO.Compression zip archive that is opened on a file. OpenOnFile opens the file
 * stream, picks a read or update mode from the requested access, and hands the stream to the
 * archive. Files exposes each entry as a ZipFileInfo, and Dispose closes the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Jalbebex.Deployment.Installer.Compression
{
    /// <summary>
    ///   A zip archive on a file. Entry names that are not marked as UTF-8 are read in code page 858.</summary>
    public sealed class ZipArchive : IDisposable
    {
        private readonly System.IO.Compression.ZipArchive archive;

        private ZipArchive(System.IO.Compression.ZipArchive archive)
        {
            this.archive = archive;
        }

        public IEnumerable<ZipFileInfo> Files
        {
            // The wrappers are built anew on each enumeration, so two passes give distinct
            // ZipFileInfo objects over the same entries.
            get { return archive.Entries.Select(e => new ZipFileInfo(e)); }
        }

        public static ZipArchive OpenOnFile(string path, FileMode mode, FileAccess access, FileShare share, bool streaming)
        {
            var stream = new FileStream(path, mode, access, share);
            // Any access other than Read, Write included, selects Update mode, which needs a
            // stream that can be read, written and seeked.
            var archiveMode = access == FileAccess.Read ? System.IO.Compression.ZipArchiveMode.Read : System.IO.Compression.ZipArchiveMode.Update;
            // leaveOpen is false, so disposing the archive also disposes the file stream.
            return new ZipArchive(new System.IO.Compression.ZipArchive(stream, archiveMode, false, new FakeAsciiEncoding()));
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
