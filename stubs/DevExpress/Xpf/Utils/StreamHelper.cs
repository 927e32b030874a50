// Stand-in for DevExpress.Xpf.Utils (DevExpress.Xpf.Core.v18.2): stream helpers.
using System.IO;

namespace DevExpress.Xpf.Utils
{
    public static class StreamHelper
    {
        public static byte[] CopyAllBytes(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
