namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using System.Linq;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Advanced Encryption Standard helpers.
/// </summary>
public static class Aes
{
    /// <summary>
    /// Encrypts the given data using AES 256 bit.
    /// </summary>
    /// <param name="originalData">
    /// Original data.
    /// </param>
    /// <param name="key">
    /// The key.
    /// </param>
    /// <param name="encryptedData">
    /// Encrypted data.
    /// </param>
    /// <param name="iv">
    /// Random initialization vector.
    /// </param>
    public static void Encrypt(byte[] originalData, byte[] key, out byte[] encryptedData, out byte[] iv)
    {
        if (originalData == null)
        {
            throw new ArgumentNullException(nameof(originalData));
        }

        if (originalData.Length == 0)
        {
            throw new ArgumentException(nameof(originalData));
        }

        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        // Only 32-byte keys get past this check, which makes this AES-256.
        if (key.Length != 32)
        {
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        // A new random 16-byte IV is made on every call and handed back. Decrypt needs this same
        // IV, so it has to be kept with the ciphertext.
        iv = Randomize.GenerateArray(16);

        // CBC with the library's default PKCS7 padding, so the output is always a whole number of
        // 16-byte blocks. For example, 20 bytes of input becomes 32, and 32 bytes becomes 48
        // because a full padding block is added.
        var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()));
        var par = new ParametersWithIV(new KeyParameter(key), iv, 0, iv.Length);
        cipher.Init(true, par);

        // GetOutputSize is an upper bound. The real length is what ProcessBytes and DoFinal report
        // together, so the buffer is trimmed to that.
        encryptedData = new byte[cipher.GetOutputSize(originalData.Length)];
        var method1Length = cipher.ProcessBytes(originalData, encryptedData, 0);
        var method2Length = cipher.DoFinal(encryptedData, method1Length);

        encryptedData = encryptedData.Take(method1Length + method2Length).ToArray();
    }

    /// <summary>
    /// Decrypts the given data using AES 256 bit.
    /// </summary>
    /// <param name="encryptedData">
    /// Encrypted data.
    /// </param>
    /// <param name="key">
    /// The key.
    /// </param>
    /// <param name="iv">
    /// Initialization vector.
    /// </param>
    /// <returns>
    /// Plain data.
    /// </returns>
    public static byte[] Decrypt(byte[] encryptedData, byte[] key, byte[] iv)
    {
        if (encryptedData == null)
        {
            throw new ArgumentNullException(nameof(encryptedData));
        }

        if (encryptedData.Length == 0)
        {
            throw new ArgumentException(nameof(encryptedData));
        }

        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (key.Length != 32)
        {
            throw new ArgumentOutOfRangeException(nameof(key));
        }

        if (iv.Length != 16)
        {
            throw new ArgumentOutOfRangeException(nameof(iv));
        }

        var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new AesEngine()));
        var par = new ParametersWithIV(new KeyParameter(key), iv, 0, iv.Length);
        cipher.Init(false, par);

        // This estimate includes padding that DoFinal strips off. DoFinal throws when the padding
        // does not check out, for example with a wrong key or IV.
        var plainData = new byte[cipher.GetOutputSize(encryptedData.Length)];
        var method1Length = cipher.ProcessBytes(encryptedData, plainData, 0);
        var method2Length = cipher.DoFinal(plainData, method1Length);

        return plainData.Take(method1Length + method2Length).ToArray();
    }
}
