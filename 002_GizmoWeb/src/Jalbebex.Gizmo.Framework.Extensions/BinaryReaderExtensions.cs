using System;
using System.IO;

namespace Jalbebex.Gizmo.Framework.Extensions
{
    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Reads all bytes from the current position to the end of the underlying stream.
        /// </summary>
        /// <param name="self">The reader to read from.</param>
        /// <returns>The bytes read.</returns>
        public static byte[] ReadAllBytes(this BinaryReader self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            // Copies from the base stream's current position onward, so bytes already consumed are
            // not included. A stream already at its end yields an empty array.
            using (var memoryStream = new MemoryStream())
            {
                self.BaseStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
