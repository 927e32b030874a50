using System;
using Org.BouncyCastle.Crypto;


namespace Jalbebex.Ttg.Warden.Tomorrowland
{

	public static class Hash
	{

		/// <summary>
		/// Generates the hash of the given data.
		/// </summary>
		/// <param name="data">Data that should be hashed</param>
		/// <param name="digest">Preset hash algorithm</param>
		/// <returns>Hash</returns>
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

			// The output is sized from the digest, so any IDigest works. DoFinal resets the digest
			// afterwards. Empty data is accepted here.
			byte[] result = new byte[digest.GetDigestSize()];
			digest.BlockUpdate(data, 0, data.Length);
			digest.DoFinal(result, 0);
			return result;
		}

	}

}
