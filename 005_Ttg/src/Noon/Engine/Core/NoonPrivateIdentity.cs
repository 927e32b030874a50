/*
 * Holds an RSA key pair whose private half is kept in memory only as DPAPI-protected bytes and is
 * unprotected for each Decrypt call. CreateNewAsync generates a 4096-bit pair on a pool thread and
 * writes the private blob to disk after passing it through Cipher.Xor. LoadFromFile reads such a
 * file, applies Xor again to restore the blob, and derives the public blob from it.
 */
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Jalbebex.Ttg.Noon.Engine.Extensions;

namespace Jalbebex.Ttg.Noon.Engine.Core
{
	public sealed class NoonPrivateIdentity : NoonPublicIdentity
	{
		private readonly byte[] protectedPrivateBlob;

		private NoonPrivateIdentity(byte[] privateBlob, byte[] publicBlob) : base(publicBlob)
		{
			// Protected in the current user's DPAPI scope, so only the same Windows user can
			// unprotect it.
			protectedPrivateBlob = privateBlob.Protect();
		}

		public static Task<NoonPrivateIdentity> CreateNewAsync(string path)
		{
			return Task.Run(() =>
			{
				byte[] privateBlob, publicBlob;

				using (var rsa = new RSACryptoServiceProvider(RsaKeySize))
				{
					privateBlob = rsa.ExportCspBlob(true);
					publicBlob = rsa.ExportCspBlob(false);
				}

				var identity = new NoonPrivateIdentity(privateBlob, publicBlob);

				// Xor is its own inverse, and LoadFromFile relies on that to restore the blob.
				byte[] encrypted = Encryption.Cipher.Xor(privateBlob);
				File.WriteAllBytes(path, encrypted);

				// Only identities from CreateNewAsync are marked new.
				identity.IsNew = true;

				return identity;
			});
		}

		public static NoonPrivateIdentity LoadFromFile(string path)
		{
			var encryptedPrivateBlob = File.ReadAllBytes(path);

			byte[] privateBlob = Encryption.Cipher.Xor(encryptedPrivateBlob);
			byte[] publicBlob;

			using (var rsa = new RSACryptoServiceProvider(RsaKeySize))
			{
				rsa.ImportCspBlob(privateBlob);
				publicBlob = rsa.ExportCspBlob(false);
			}

			return new NoonPrivateIdentity(privateBlob, publicBlob);
		}

		public byte[] Decrypt(byte[] encryptedData)
		{
			using (var rsa = new RSACryptoServiceProvider(RsaKeySize))
			{
				byte[] privateBlob = protectedPrivateBlob.Unprotect();
				rsa.ImportCspBlob(privateBlob);

				return rsa.Decrypt(encryptedData, fOAEP: true);
			}
		}

		public bool IsNew { get; private set; }
	}
}
