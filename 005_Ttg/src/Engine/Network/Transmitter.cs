/*
 * Compresses byte arrays into the GZip format and restores them, using memory streams only;
 * DecompressByteArray reverses CompressByteArray.
 */
using System;
using System.IO;
using System.IO.Compression;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Network
{
    /// <summary>
    /// Packt Daten vor dem Speichern oder Übertragen (GZip) und entpackt sie wieder.
    /// </summary>
    public static class Transmitter
    {
        public static byte[] CompressByteArray(byte[] data)
        {
            Release.Validate<ArgumentNullException>(data != null);

            using (var output = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray, because disposing writes the
                // last compressed block and the GZip trailer; reading the output earlier would
                // give truncated data.
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                {
                    gzip.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        /// <exception cref="InvalidDataException">Die Daten sind nicht gepackt.</exception>
        public static byte[] DecompressByteArray(byte[] data)
        {
            Release.Validate<ArgumentNullException>(data != null);

            using (var input = new MemoryStream(data))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                // Reads to the end of the compressed stream; input that is not GZip data raises
                // InvalidDataException.
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
