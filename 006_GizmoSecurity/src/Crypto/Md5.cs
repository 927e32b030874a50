namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using Org.BouncyCastle.Crypto.Digests;

/// <summary>
/// MD5 hash helper.
/// </summary>
public static class Md5
{
    /// <summary>
    /// Generates the data's MD5 hash.
    /// </summary>
    /// <param name="data">
    /// Data to hash.
    /// </param>
    /// <returns>
    /// 128 bit MD5 hash.
    /// </returns>
    public static byte[] Generate(byte[] data)
    {
        // Null input is rejected.
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        // Empty input is rejected too, so the hash of an empty array cannot be obtained through
        // this helper.
        if (data.Length == 0)
        {
            throw new ArgumentException(nameof(data));
        }

        return Hash.Generate(data, new MD5Digest());
    }
}
