using Org.BouncyCastle.Crypto.Digests;
using System;


namespace Jalbebex.Ttg.Warden.Tomorrowland
{

	/// <summary>
	/// Unlike Hash.Generate, both methods reject empty input. SHA-256 returns 32 bytes and SHA-512
	/// returns 64 bytes.
	/// </summary>
	public static class Sha
	{

		/// <summary>
		/// Generates the sha256 hash of the given data.
		/// </summary>
		/// <param name="data">Data that should be hashed</param>
		/// <returns>Hash</returns>
		public static byte[] Generate256(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			if (data.Length == 0)
			{
				throw new ArgumentException(nameof(data));
			}

			// A new digest per call, because BouncyCastle digests keep internal state.
			var sha256 = new Sha256Digest();

			return Hash.Generate(data, sha256);
		}


		/// <summary>
		/// Generates the sha512 hash of the given data.
		/// </summary>
		/// <param name="data">Data that should be hashed</param>
		/// <returns>Hash</returns>
		public static byte[] Generate512(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			if (data.Length == 0)
			{
				throw new ArgumentException(nameof(data));
			}
			var sha512 = new Sha512Digest();

			return Hash.Generate(data, sha512);
		}

	}

}
