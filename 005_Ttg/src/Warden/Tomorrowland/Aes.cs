using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Linq;


namespace Jalbebex.Ttg.Warden.Tomorrowland
{

	/// <summary>
	/// AES-256 in CBC mode with PKCS7 padding. Keys must be exactly 32 bytes.
	/// </summary>
	public static class Aes
	{

		/// <summary>
		/// Symmetric encrypts the given data using AES/CBC/PKCS7Padding.
		/// </summary>
		/// <param name="originalData">Data that should be encrypted</param>
		/// <param name="key">Sharedkey that was created with the Ecc GetSharedKey function</param>
		/// <param name="encryptedData">Encrypted data</param>
		/// <param name="iv">The initialization vector is of length 16.</param>
		public static void Encrypt(byte[] originalData, byte[] key, out byte[] encryptedData, out byte[] iv)
		{
			if (originalData == null)
			{
				throw new ArgumentNullException(nameof(originalData));
			}
			// Empty input is rejected, although PKCS7 could pad it to one block.
			if (originalData.Length == 0)
			{
				throw new ArgumentException(nameof(originalData));
			}
			if (key == null)
			{
				throw new ArgumentNullException(nameof(key));
			}
			if (key.Length != 32)
			{
				throw new ArgumentOutOfRangeException(nameof(key));
			}

			// A fresh random 16-byte IV is made on each call. The caller must store it with the
			// ciphertext, because Decrypt needs the same one.
			iv = Randomize.GenerateArray(16);

			var aesEngine = new AesEngine();
			var cbcBlockCipher = new CbcBlockCipher(aesEngine); // CBC block cipher
			var paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher); // Default scheme is PKCS7
			var parameters = new ParametersWithIV(new KeyParameter(key), iv, 0, iv.Length);

			paddedBufferedBlockCipher.Init(true, parameters);

			// GetOutputSize may over-estimate, so the result is trimmed to the bytes written.
			// Padding always rounds up to the next multiple of 16, e.g. 20 bytes give 32 and 32
			// give 48.
			encryptedData = new byte[paddedBufferedBlockCipher.GetOutputSize(originalData.Length)];
			int length = paddedBufferedBlockCipher.ProcessBytes(originalData, encryptedData, 0);
			int count = paddedBufferedBlockCipher.DoFinal(encryptedData, length);
			encryptedData = encryptedData.Take(length + count).ToArray();
		}

		/// <summary>
		/// Symmetric decrypts the given data using AES/CBC/PKCS7Padding.
		/// </summary>
		/// <param name="encryptedData">Encrypted data</param>
		/// <param name="key">The key should be of length 32 for AES-256.</param>
		/// <param name="iv">The initialization vector is of length 16.</param>
		/// <returns>Decrypted data</returns>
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
			// The IV must be the 16 bytes returned by Encrypt.
			if (iv.Length != 16)
			{
				throw new ArgumentOutOfRangeException(nameof(iv));
			}

			var aesEngine = new AesEngine();
			var cbcBlockCipher2 = new CbcBlockCipher(aesEngine); // CBC block cipher
			var paddedBufferedBlockCipher = new PaddedBufferedBlockCipher(cbcBlockCipher2); // Default scheme is PKCS7
			var parameters = new ParametersWithIV(new KeyParameter(key), iv, 0, iv.Length);

			paddedBufferedBlockCipher.Init(false, parameters);

			// This size includes the padding bytes. Trimming to length + count drops them. DoFinal
			// throws on invalid padding, which a wrong key or IV usually produces.
			var decryptedData = new byte[paddedBufferedBlockCipher.GetOutputSize(encryptedData.Length)];
			int length = paddedBufferedBlockCipher.ProcessBytes(encryptedData, decryptedData, 0);
			int count = paddedBufferedBlockCipher.DoFinal(decryptedData, length);
			return decryptedData.Take(length + count).ToArray();
		}
	}
	
}
