/*
 * Exercises the cryptography helpers against each other and against the framework. The tests cover
 * PBKDF2 key derivation and checking, elliptic-curve key agreement, AES with a fresh IV per call,
 * HMAC and hash digests against fixed vectors, and the SecureString and byte-array extensions.
 * Each test builds its own inputs, and the Password helper wraps each password in a new
 * SecureString.
 */
using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

using Jalbebex.Gizmo.Security.Crypto;
using Jalbebex.Gizmo.Security.Extensions;

using Xunit;

using Aes = Jalbebex.Gizmo.Security.Crypto.Aes;

namespace Jalbebex.Gizmo.Security.Tests
{
    public class CryptoTests
    {
        /// <summary>
        /// Each call returns a new instance; SetString leaves it read-only, as the SecureString
        /// test asserts.
        /// </summary>
        private static SecureString Password(string value)
        {
            var password = new SecureString();
            password.SetString(value);
            return password;
        }

        private static byte[] Hex(string hex) => Convert.FromHexString(hex);

        [Fact]
        public void DeriveKey_CanBeCheckedAndRederived()
        {
            // Without a salt, DeriveKey generates one and returns it together with the prf and the
            // iteration count, all of which are needed to check the password later.
            var (key, salt, prf, iterationCount) = Pbkdf2.DeriveKey(Password("Geheim!1"));

            Assert.Equal(64, key.Length);
            Assert.Equal(64, salt.Length);
            Assert.Equal(key, Pbkdf2.DeriveKey(Password("Geheim!1"), salt, prf, iterationCount));
            // IsValidKey takes the key before the iteration count and the prf after it, an order
            // unlike DeriveKey's.
            Assert.True(Pbkdf2.IsValidKey(Password("Geheim!1"), salt, key, iterationCount, prf));
            Assert.False(Pbkdf2.IsValidKey(Password("Geheim!2"), salt, key, iterationCount, prf));
        }

        [Fact]
        public void DeriveKey_IsPbkdf2WithSha512()
        {
            // Salt bytes 0 to 63, the same 64-byte length that DeriveKey produces itself.
            var salt = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray();
            // The password holds non-ASCII letters, so a match with the expected bytes shows that
            // it is encoded as UTF-8 before derivation.
            var key = Pbkdf2.DeriveKey(Password("Zeugnis äöü"), salt, "2.16.840.1.101.3.4.2.3", 1000);

            // With this prf value the key must equal the framework's PBKDF2 with SHA-512, 1000
            // iterations and 64 bytes of output.
            var expected = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("Zeugnis äöü"), salt, 1000, HashAlgorithmName.SHA512, 64);
            Assert.Equal(expected, key);
            // A 16-byte salt is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Pbkdf2.DeriveKey(Password("x"), new byte[16], "2.16.840.1.101.3.4.2.3", 1000));
        }

        [Fact]
        public void Ecc_BothSidesAgreeOnSharedKey()
        {
            var (publicA, privateA) = Ecc.GenerateKeyPair();
            var (publicB, privateB) = Ecc.GenerateKeyPair();
            var (publicC, _) = Ecc.GenerateKeyPair();

            var sharedA = Ecc.GetSharedKey(privateA, publicB);
            // The agreed secret is 32 bytes.
            Assert.Equal(32, sharedA.Length);
            // Each side computes the same secret from its own private key and the other side's
            // public key; a third key pair gives a different secret.
            Assert.Equal(sharedA, Ecc.GetSharedKey(privateB, publicA));
            Assert.NotEqual(sharedA, Ecc.GetSharedKey(privateA, publicC));
        }

        [Fact]
        public void Aes_RoundTripsAndUsesFreshIv()
        {
            // The key is 32 bytes; a 16-byte key is refused with ArgumentOutOfRangeException at
            // the end of the test.
            var key = Randomize.GenerateArray(32);
            var data = Encoding.UTF8.GetBytes("Zeugnisnoten der Klasse 4b");

            Aes.Encrypt(data, key, out var encrypted1, out var iv1);
            Aes.Encrypt(data, key, out var encrypted2, out var iv2);

            Assert.Equal(16, iv1.Length);
            // Each Encrypt draws a new 16-byte IV, so the same data and key give different
            // ciphertexts; Decrypt needs the IV from the matching Encrypt.
            Assert.NotEqual(iv1, iv2);
            Assert.NotEqual(encrypted1, encrypted2);
            Assert.Equal(data, Aes.Decrypt(encrypted1, key, iv1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Aes.Encrypt(data, new byte[16], out _, out _));
        }

        [Fact]
        public void HmacAndHashes_MatchKnownVectors()
        {
            // RFC 4231, test case 2
            var key = Encoding.ASCII.GetBytes("Jefe");
            var data = Encoding.ASCII.GetBytes("what do ya want for nothing?");
            // Sign256 and Sign512 take the data first and the key second.
            Assert.Equal(Hex("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843"), HmacSha.Sign256(data, key));
            Assert.Equal(Hex("164b7a7bfcf819e2e395fbe73b56e0a387bd64222e831fd610270cd7ea2505549758bf75c05a994a6d034f65f8f0e6fdcaeab1a34d4a6b4b636e070a38bce737"), HmacSha.Sign512(data, key));

            var abc = Encoding.ASCII.GetBytes("abc");
            // The digests of "abc" are compared with fixed expected values. An empty input to
            // Md5.Generate throws ArgumentException instead of returning a digest.
            Assert.Equal(Hex("900150983cd24fb0d6963f7d28e17f72"), Md5.Generate(abc));
            Assert.Equal(Hex("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad"), Sha.Generate256(abc));
            Assert.Equal(Hex("ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f"), Sha.Generate512(abc));
            Assert.Throws<ArgumentException>(() => Md5.Generate(new byte[0]));
        }

        [Fact]
        public void SecureString_GivesUtf8BytesAndIsReadOnly()
        {
            var password = Password("Grüße");

            // GetByteArray yields UTF-8, so "ü" and "ß" take two bytes each.
            Assert.Equal(Encoding.UTF8.GetBytes("Grüße"), password.GetByteArray());
            Assert.True(password.IsReadOnly());
            // Called as an extension method, GetByteArray accepts null and returns an empty array.
            Assert.Empty(((SecureString)null).GetByteArray());
        }

        [Fact]
        public void ConsistentEquals_ComparesContentAndLength()
        {
            var a = new byte[] { 1, 2, 3, 4 };

            Assert.True(a.ConsistentEquals(new byte[] { 1, 2, 3, 4 }));
            Assert.False(a.ConsistentEquals(new byte[] { 1, 2, 3, 5 }));
            // A shorter array is unequal even when it matches the first bytes of the longer one.
            Assert.False(a.ConsistentEquals(new byte[] { 1, 2, 3 }));
            Assert.False(a.ConsistentEquals(null));
            // SubArray takes a start index and a length: from index 1, a length of 2 gives {2, 3}.
            Assert.Equal(new byte[] { 2, 3 }, a.SubArray(1, 2));
        }
    }
}
