/*
 * Provides the symmetric primitives: a position-dependent XOR mask used for the on-disk key file,
 * and AES-256-CBC with a combined session key. GenerateSessionKey packs key and IV into one
 * 48-byte array. AesEncrypt and AesDecrypt split a session key at the same boundary and reject any
 * other length.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Jalbebex.Ttg.Noon.Engine.Encryption
{
	public static class Cipher
	{
		private const int AesKeySize = 256;

		public static byte[] Xor(byte[] data)
		{
			// Works on a copy, so the input stays unchanged; applying Xor twice returns the
			// original bytes.
			byte[] encrypted = (byte[])data.Clone();

			for (int i = 0; i < encrypted.Length; i++)
			{
				// XOR
				encrypted[i] = (byte)(encrypted[i] ^ (82 + i));
			}

			return encrypted;
		}

		public static byte[] GenerateSessionKey()
		{
			using (var aes = new AesManaged())
			{
				aes.Mode = CipherMode.CBC;
				// Set before GenerateKey, because changing KeySize discards any key already
				// generated.
				aes.KeySize = AesKeySize;
				aes.GenerateKey();
				aes.GenerateIV();

				// (256 + 128) / 8 = 48 bytes, with the key in bytes 0 to 31 and the IV in bytes 32
				// to 47.
				var sessionKey = new byte[(aes.KeySize + aes.BlockSize) / 8];

				Array.Copy(aes.Key, sessionKey, aes.Key.Length);
				Array.Copy(aes.IV, 0, sessionKey, aes.KeySize / 8, aes.IV.Length);

				return sessionKey;
			}
		}

		public static byte[] AesEncrypt(byte[] data, byte[] sessionKey)
		{
			using (var aes = new AesManaged())
			{
				aes.Mode = CipherMode.CBC;
				aes.KeySize = AesKeySize;

				byte[] key = new byte[aes.KeySize / 8];
				byte[] iv = new byte[aes.BlockSize / 8];

				// Only the 48-byte layout from GenerateSessionKey is accepted.
				if (sessionKey.Length != key.Length + iv.Length)
				{
					throw new InvalidOperationException("The size of the session key is invalid.");
				}

				Array.Copy(sessionKey, key, key.Length);
				Array.Copy(sessionKey, key.Length, iv, 0, iv.Length);

				aes.Key = key;
				aes.IV = iv;

				using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
				using (var ms = new MemoryStream())
				using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
				{
					cryptoStream.Write(data, 0, data.Length);
					// Writes the final block with PKCS7 padding, the AesManaged default, so output
					// rounds up to the next 16 bytes: 10 input bytes give 16 and 16 give 32.
					cryptoStream.FlushFinalBlock();
					return ms.ToArray();
				}
			}
		}

		public static byte[] AesDecrypt(byte[] encryptedData, byte[] sessionKey)
		{
			using (var aes = new AesManaged())
			{
				aes.Mode = CipherMode.CBC;
				aes.KeySize = AesKeySize;

				byte[] key = new byte[aes.KeySize / 8];
				byte[] iv = new byte[aes.BlockSize / 8];

				if (sessionKey.Length != key.Length + iv.Length)
				{
					throw new InvalidOperationException("The size of the session key is invalid.");
				}

				Array.Copy(sessionKey, key, key.Length);
				Array.Copy(sessionKey, key.Length, iv, 0, iv.Length);

				aes.Key = key;
				aes.IV = iv;

				using (var ms = new MemoryStream())
				using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
				using (var ms2 = new MemoryStream(encryptedData))
				using (var cryptoStream = new CryptoStream(ms2, decryptor, CryptoStreamMode.Read))
				{
					// Reading to the end strips the padding; a wrong key or corrupted data usually
					// throws a CryptographicException here.
					cryptoStream.CopyTo(ms);
					return ms.ToArray();
				}
			}
		}
	}
}
