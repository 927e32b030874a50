namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using Org.BouncyCastle.Crypto.Digests;

/// <summary>
/// SHA 256/512 hash.
/// </summary>
public static class Sha
{
    /// <summary>
    /// Generates the data's SHA 2-256 hash.
    /// </summary>
    /// <param name="data">
    /// Data to hash.
    /// </param>
    /// <returns>
    /// 256 bit SHA 256 hash.
    /// </returns>
    public static byte[] Generate256(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        // Empty input is rejected, the same as a null array.
        if (data.Length == 0)
        {
            throw new ArgumentException(nameof(data));
        }

        return Hash.Generate(data, new Sha256Digest());
    }

    /// <summary>
    /// Generates the data's SHA 2-512 hash.
    /// </summary>
    /// <param name="data">
    /// Data to hash.
    /// </param>
    /// <returns>
    /// 512 bit SHA 512 hash.
    /// </returns>
    public static byte[] Generate512(byte[] data)
    {
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        // Empty input is rejected, the same as a null array.
        if (data.Length == 0)
        {
            throw new ArgumentException(nameof(data));
        }

        // Returns 64 bytes.
        return Hash.Generate(data, new Sha512Digest());
    }
}
