namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using Org.BouncyCastle.Crypto;

/// <summary>
/// Generic hash functions.
/// </summary>
public static class Hash
{
    /// <summary>
    /// Generates the given digest's fingerprint for the given data.
    /// </summary>
    /// <param name="data">
    /// The data to fingerprint.
    /// </param>
    /// <param name="digest">
    /// The digest to use.
    /// </param>
    /// <returns>
    /// The fingerprint.
    /// </returns>
    public static byte[] Generate(byte[] data, IDigest digest)
    {
        if (data == null)
        {
            throw new ArgumentNullException(nameof(data));
        }

        if (digest == null)
        {
            throw new ArgumentNullException(nameof(digest));
        }

        // The output is sized by the digest itself, so any IDigest works. Empty data is allowed.
        // DoFinal resets the digest, so it can be reused afterwards.
        var output = new byte[digest.GetDigestSize()];
        digest.BlockUpdate(data, 0, data.Length);
        digest.DoFinal(output, 0);

        return output;
    }
}
