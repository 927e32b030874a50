namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// HMAC SHA 256/512.
/// </summary>
public class HmacSha
{
    /// <summary>
    /// Signs the given data with the given key.
    /// </summary>
    /// <param name="data">
    /// Data to sign.
    /// </param>
    /// <param name="key">
    /// Key to use.
    /// </param>
    /// <returns>256 bit fingerprint.</returns>
    public static byte[] Sign256(byte[] data, byte[] key)
    {
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        // Empty data is rejected here even though HMAC itself would accept it.
        if (data.Length == 0)
        {
            throw new ArgumentException(nameof(data));
        }

        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (key.Length == 0)
        {
            throw new ArgumentException(nameof(key));
        }

        return Sign(data, key, new Sha256Digest());
    }

    /// <summary>
    /// Signs the given data with the given key.
    /// </summary>
    /// <param name="data">
    /// Data to sign.
    /// </param>
    /// <param name="key">
    /// Key to use.
    /// </param>
    /// <returns>512 bit fingerprint.</returns>
    public static byte[] Sign512(byte[] data, byte[] key)
    {
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        if (data.Length == 0)
        {
            throw new ArgumentException(nameof(data));
        }

        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (key.Length == 0)
        {
            throw new ArgumentException(nameof(key));
        }

        return Sign(data, key, new Sha512Digest());
    }

    /// <summary>
    /// A new HMac is created per call, so calls share no state. The key can be any non-empty
    /// length; HMAC hashes keys longer than the digest block size (64 bytes for SHA-256, 128 for
    /// SHA-512).
    /// </summary>
    private static byte[] Sign(byte[] data, byte[] key, IDigest digest)
    {
        var hmac = new HMac(digest);
        hmac.Init(new KeyParameter(key));
        // The output is the digest size: 32 bytes for Sign256 and 64 for Sign512.
        var output = new byte[hmac.GetMacSize()];

        hmac.BlockUpdate(data, 0, data.Length);
        hmac.DoFinal(output, 0);

        return output;
    }
}
