// Stand-in for DevExpress.Compression (DevExpress.Data.v18.2): reads a real zip through System.IO.Compression.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.Compression
{
    /// <summary>
    /// This stub only reads archives; the DevExpress ZipArchive can also add items and save.
    /// </summary>
    public class ZipArchive : IDisposable, IEnumerable<ZipItem>
    {
        private readonly System.IO.Compression.ZipArchive archive;
        private readonly List<ZipItem> items;

        private ZipArchive(Stream stream, Encoding encoding)
        {
            try
            {
                archive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Read, true, encoding);
            }
            catch (InvalidDataException ex)
            {
                throw new InvalidFormatException(ex.Message, ex);
            }
            items = archive.Entries.Select(entry => new ZipItem(entry)).ToList();
        }

        public static ZipArchive Read(Stream stream)
        {
            return new ZipArchive(stream, null);
        }

        public static ZipArchive Read(Stream stream, Encoding encoding)
        {
            return new ZipArchive(stream, encoding);
        }

        public ZipItem this[string name]
        {
            get
            {
                var wanted = name.Replace('\\', '/');
                return items.FirstOrDefault(item => item.Name == name || item.Name.Replace('\\', '/') == wanted);
            }
        }

        public IEnumerator<ZipItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
