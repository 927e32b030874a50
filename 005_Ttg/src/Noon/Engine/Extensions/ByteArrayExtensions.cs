/*
 * Wraps Windows DPAPI with current-user scope and no entropy, so bytes protected here can only be
 * unprotected by the same user.
 */
using System.Security.Cryptography;

namespace Jalbebex.Ttg.Noon.Engine.Extensions
{
	public static class ByteArrayExtensions
	{
		public static byte[] Protect(this byte[] self)
		{
			return ProtectedData.Protect(userData: self, optionalEntropy: null, scope: DataProtectionScope.CurrentUser);
		}

		public static byte[] Unprotect(this byte[] self)
		{
			// Throws CryptographicException for data protected by another user or with entropy,
			// which is how LoginViewModel's password is protected.
			return ProtectedData.Unprotect(encryptedData: self, optionalEntropy: null, scope: DataProtectionScope.CurrentUser);
		}
	}
}
