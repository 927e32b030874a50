/*
 * Encrypts and decrypts byte arrays with any SymmetricAlgorithm type that has a parameterless
 * constructor, in CBC mode with PKCS7 padding. Each EncryptData call draws a fresh salt and a
 * random IV. CreateAlgorithm derives the key from the password and salt with PBKDF2-SHA256 at the
 * largest key size the algorithm allows. DecryptData reads the salt and IV back from the front of
 * the data, so both sides must use the same type T and password.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Security
{
    /// <summary>
    /// Verschlüsselt Daten mit einem Kennwort: der Schlüssel wird mit PBKDF2 aus dem Kennwort und einem zufälligen Salt gebildet.
    /// Aufbau der verschlüsselten Daten: Salt (16 Bytes), IV (Blockgröße), verschlüsselte Daten.
    /// </summary>
    public static class Cipher
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public static byte[] EncryptData<T>(byte[] data, SecureString password) where T : SymmetricAlgorithm, new()
        {
            Release.Validate<ArgumentNullException>(data != null);
            Release.Validate<ArgumentNullException>(password != null);

            // A new salt per call gives a new key even for the same password, so equal inputs
            // encrypt differently.
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (T algorithm = CreateAlgorithm<T>(password, salt))
            {
                algorithm.GenerateIV();
                using (var output = new MemoryStream())
                {
                    // Salt and IV are written unencrypted ahead of the ciphertext; DecryptData
                    // expects exactly this order.
                    output.Write(salt, 0, salt.Length);
                    output.Write(algorithm.IV, 0, algorithm.IV.Length);
                    using (var cryptoStream = new CryptoStream(output, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Disposing the CryptoStream flushes the final padded block before
                        // ToArray; with Aes, 20 bytes of data become 32 bytes of ciphertext, so
                        // the output is 16 + 16 + 32 = 64 bytes.
                        cryptoStream.Write(data, 0, data.Length);
                    }

                    return output.ToArray();
                }
            }
        }

        /// <exception cref="CryptographicException">Das Kennwort ist falsch oder die Daten sind beschädigt.</exception>
        public static byte[] DecryptData<T>(byte[] data, SecureString password) where T : SymmetricAlgorithm, new()
        {
            Release.Validate<ArgumentNullException>(data != null);
            Release.Validate<ArgumentNullException>(password != null);

            byte[] salt = new byte[SaltSize];
            // The salt is checked first, because the IV length is known only after the algorithm
            // is created.
            if (data.Length < SaltSize)
            {
                throw new CryptographicException("Die Daten sind zu kurz.");
            }

            Array.Copy(data, salt, SaltSize);
            using (T algorithm = CreateAlgorithm<T>(password, salt))
            {
                // BlockSize is in bits; with Aes it is 128, giving a 16-byte IV and a ciphertext
                // that starts at offset 32.
                int ivSize = algorithm.BlockSize / 8;
                if (data.Length < SaltSize + ivSize)
                {
                    throw new CryptographicException("Die Daten sind zu kurz.");
                }

                byte[] iv = new byte[ivSize];
                Array.Copy(data, SaltSize, iv, 0, ivSize);
                algorithm.IV = iv;
                using (ICryptoTransform decryptor = algorithm.CreateDecryptor())
                {
                    // A wrong password produces a different key, which usually fails the padding
                    // check here and throws CryptographicException.
                    return decryptor.TransformFinalBlock(data, SaltSize + ivSize, data.Length - SaltSize - ivSize);
                }
            }
        }

        private static T CreateAlgorithm<T>(SecureString password, byte[] salt) where T : SymmetricAlgorithm, new()
        {
            var algorithm = new T();
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.PKCS7;
            // The first legal range's maximum is used; for Aes that is 256 bits, so PBKDF2 derives
            // 32 bytes.
            int keySize = algorithm.LegalKeySizes[0].MaxSize;
            algorithm.KeySize = keySize;

            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(password);
            try
            {
                string text = Marshal.PtrToStringUni(pointer, password.Length);
                algorithm.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(text), salt, Iterations, HashAlgorithmName.SHA256, keySize / 8);
            }
            finally
            {
                // The unmanaged copy of the password is zeroed and freed even when key derivation
                // throws.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }

            return algorithm;
        }
    }
}
