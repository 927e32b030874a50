namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Security;

/// <summary>
/// Randomization helpers.
/// </summary>
public static class Randomize
{
    /// <summary>
    /// Generates a random array of bytes.
    /// </summary>
    /// <param name="length">
    /// Length.
    /// </param>
    /// <returns>
    /// Random bytes.
    /// </returns>
    public static byte[] GenerateArray(int length)
    {
        if (length <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(length));
        }

        // A new generator is created per call, backed by the platform's cryptographic random
        // source. Zero or negative lengths were already rejected above.
        var rnd = new SecureRandom(new CryptoApiRandomGenerator());
        var array = new byte[length];
        rnd.NextBytes(array);

        return array;
    }
}
