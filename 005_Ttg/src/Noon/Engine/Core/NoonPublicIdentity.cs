/*
 * Wraps an RSA public key blob for OAEP encryption, importing it into a fresh 4096-bit provider on
 * every call.
 */
using System.Security.Cryptography;

namespace Jalbebex.Ttg.Noon.Engine.Core
{
	public class NoonPublicIdentity
	{
		protected const int RsaKeySize = 4096;
		private readonly byte[] publicBlob;

		public NoonPublicIdentity(byte[] publicBlob)
		{
			this.publicBlob = publicBlob;
		}

		/// <summary>
		/// OAEP here uses SHA-1, so a single call accepts at most 512 - 42 = 470 bytes, enough for
		/// a 48-byte session key.
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			using (var rsa = new RSACryptoServiceProvider(RsaKeySize))
			{
				rsa.ImportCspBlob(publicBlob);
				return rsa.Encrypt(data, fOAEP: true);
			}
		}

		public byte[] GetPublicBlob()
		{
			// Returns the stored array itself, not a copy.
			return publicBlob;
		}
	}
}
