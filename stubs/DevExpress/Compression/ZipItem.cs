// Stand-in for DevExpress.Compression (DevExpress.Data.v18.2): one entry of a zip read through System.IO.Compression.
using System.IO;

namespace DevExpress.Compression
{
    public enum EncryptionType
    {
        None,
        PkZip
    }

    public class ZipItem
    {
        private readonly System.IO.Compression.ZipArchiveEntry entry;

        internal ZipItem(System.IO.Compression.ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        public string Name
        {
            get { return entry.FullName; }
        }

        public EncryptionType EncryptionType
        {
            get { return entry.IsEncrypted ? EncryptionType.PkZip : EncryptionType.None; }
        }

        /// <summary>
        /// Password is never read: Open throws for every encrypted entry, even with the right
        /// password, while DevExpress decrypts with it.
        /// </summary>
        public string Password { get; set; }

        public Stream Open()
        {
            if (entry.IsEncrypted)
            {
                // Encrypted entries cannot be read through System.IO.Compression.
                throw new WrongPasswordException();
            }
            return entry.Open();
        }

        public void Extract(Stream stream)
        {
            using (var input = Open())
            {
                input.CopyTo(stream);
            }
        }
    }
}
