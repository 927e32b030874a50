using Jalbebex.Gizmo.Framework.Exceptions;
using System;

namespace Jalbebex.Gizmo.Web
{
    /// <summary>
    /// Provides string encoding/decoding methods that use URL safe Base64 encoding.
    /// </summary>
    public static class Base64
    {
        /// <summary>
        /// Encodes a byte array using URL safe Base64 encoding.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        /// <returns></returns>
        public static string UrlEncode(byte[] data)
        {
            // Padding is dropped, '+' becomes '-' and '/' becomes '_'. For example, byte 0xFB
            // gives "+w==", which becomes "-w".
            return Convert.ToBase64String(data).Split('=')[0].Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Decodes a URL safe Base64 string to a byte array.
        /// </summary>
        /// <param name="base64">The string to decode.</param>
        /// <returns></returns>
        public static byte[] UrlDecode(string base64)
        {
            base64 = base64.Replace('-', '+').Replace('_', '/');
            // Puts back the padding that UrlEncode dropped. A remainder of 1 cannot come from any
            // byte count, so it is rejected.
            switch (base64.Length % 4)
            {
                case 0:
                    break;
                case 2:
                    base64 += "==";
                    break;
                case 3:
                    base64 += "=";
                    break;
                default:
                    throw new InvalidStateException("Invalid Base64 string.");
            }

            return Convert.FromBase64String(base64);
        }
    }
}
