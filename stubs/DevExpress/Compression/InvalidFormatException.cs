// Stand-in for DevExpress.Compression (DevExpress.Data.v18.2): thrown when a stream is not a zip archive.
using System;

namespace DevExpress.Compression
{
    public class InvalidFormatException : Exception
    {
        public InvalidFormatException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
