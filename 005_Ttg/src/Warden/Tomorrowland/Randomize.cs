using System;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Security;


namespace Jalbebex.Ttg.Warden.Tomorrowland
{

	public static class Randomize
	{

		/// <summary>
		/// Generates an array with randomized values.
		/// </summary>
		/// <param name="length">Length</param>
		/// <returns>Array with randomized values with preset length</returns>
		public static byte[] GenerateArray(int length)
		{
			// Lengths below 1 are rejected. Each call seeds a new SecureRandom from
			// CryptoApiRandomGenerator.
			if (length < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(length));
			}

			var secureRandom = new SecureRandom(new CryptoApiRandomGenerator());
			byte[] array = new byte[length];
			secureRandom.NextBytes(array);

			return array;
		}

	}

}
