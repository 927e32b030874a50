namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using System.Security;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Jalbebex.Gizmo.Security.Extensions;

/// <summary>
/// Password-Based Key Derivation Function.
/// </summary>
public static class Pbkdf2
{
    /// <summary>
    /// These sizes are in bits and are divided by 8 wherever bytes are needed: 512 bits is a
    /// 64-byte salt and a 64-byte key.
    /// </summary>
    private const int SaltSize = 512; // In bits
    private const int KeySize = 512; // In bits
    /// <summary>
    /// This is returned along with the key so it can be stored. IsValidKey takes the iteration
    /// count from its caller, not from this constant, so previously stored keys still verify if it
    /// changes.
    /// </summary>
    private const int IterationCount = 211_182;
    /// <summary>
    /// A digest identifier string that DigestUtilities resolves, so the returned value can be
    /// passed back unchanged.
    /// </summary>
    private static readonly string Prf = CmsSignedGenerator.DigestSha512;

    /// <summary>
    /// Derives a key from the given password.
    /// </summary>
    /// <param name="password">
    /// Password to derive key from.
    /// </param>
    /// <returns>PBKDF2 derived key, the salt, PRF and iteration count.</returns>
    public static (byte[] key, byte[] salt, string prf, int iterationCount) DeriveKey(SecureString password)
    {
        if (password == null)
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (password.Length == 0)
        {
            throw new ArgumentException(nameof(password));
        }

        var salt = Randomize.GenerateArray(SaltSize / 8);
        var key = DeriveKey(password, salt, KeySize, Prf, IterationCount);

        return (key, salt, Prf, IterationCount);
    }

    /// <summary>
    /// Derives a key from the given password.
    /// </summary>
    /// <param name="password">
    /// Password to derive key from.
    /// </param>
    /// <param name="salt">
    /// Random salt.
    /// </param>
    /// <param name="prf">
    /// The PRF method to use.
    /// </param>
    /// <param name="iterationCount">
    /// Number of iterations.
    /// </param>
    /// <returns>PBKDF2 derived key.</returns>
    public static byte[] DeriveKey(SecureString password, byte[] salt, string prf, int iterationCount)
    {
        if (password == null)
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (password.Length == 0)
        {
            throw new ArgumentException(nameof(password));
        }

        if (salt == null)
        {
            throw new ArgumentNullException(nameof(salt));
        }

        // Only the 64-byte salt produced by DeriveKey is accepted here, while IsValidKey accepts
        // any non-empty salt.
        if (salt.Length != SaltSize / 8)
        {
            throw new ArgumentException(nameof(salt));
        }

        if (prf == null)
        {
            throw new ArgumentNullException(nameof(prf));
        }

        if (prf.Length == 0)
        {
            throw new ArgumentException(nameof(prf));
        }

        return DeriveKey(password, salt, KeySize, prf, iterationCount);
    }

    /// <summary>
    /// Verifies if the given key was derived using the given password, salt and iteration count.
    /// </summary>
    /// <param name="password">
    /// The password to use.
    /// </param>
    /// <param name="salt">
    /// The salt to use.
    /// </param>
    /// <param name="key">
    /// The derived key to use.
    /// </param>
    /// <param name="iterationCount">
    /// Number of iterations.
    /// </param>
    /// <param name="prf">
    /// The PRF.
    /// </param>
    /// <returns>
    /// <see langword="true"/> if the key was derived using the gien password, salt and iteration count,
    /// otherwise <see langword="false"/>.
    /// </returns>
    public static bool IsValidKey(SecureString password, byte[] salt, byte[] key, int iterationCount, string prf)
    {
        if (password == null)
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (password.Length == 0)
        {
            throw new ArgumentException(nameof(password));
        }

        if (salt == null)
        {
            throw new ArgumentNullException(nameof(salt));
        }

        if (salt.Length == 0)
        {
            throw new ArgumentException(nameof(salt));
        }

        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (key.Length == 0)
        {
            throw new ArgumentException(nameof(key));
        }

        if (iterationCount <= 0)
        {
            throw new ArgumentException(nameof(iterationCount));
        }

        if (prf == null)
        {
            throw new ArgumentNullException(nameof(prf));
        }

        if (prf.Length == 0)
        {
            throw new ArgumentException(nameof(prf));
        }

        // The size to derive comes from the stored key, so keys of other lengths still verify. For
        // example, a 64-byte key derives 512 bits.
        var generatedKey = DeriveKey(password, salt, key.Length * 8, prf, iterationCount);
        // Compares every byte instead of stopping at the first mismatch.
        return key.ConsistentEquals(generatedKey);
    }

    private static byte[] DeriveKey(SecureString password, byte[] salt, int keySize, string prf, int iterationCount)
    {
        // GetDigest throws for a PRF name it does not recognise.
        var derivator = new Pkcs5S2ParametersGenerator(DigestUtilities.GetDigest(prf));

        // The password becomes UTF-8 bytes. The finally block zeroes this copy even if derivation
        // throws.
        var pbpwd = password.GetByteArray();

        try
        {
            derivator.Init(pbpwd, salt, iterationCount);

            // The size is given in bits, not bytes.
            return ((KeyParameter)derivator.GenerateDerivedMacParameters(keySize)).GetKey();
        }
        finally
        {
            Array.Clear(pbpwd, 0, pbpwd.Length);
        }
    }
}
