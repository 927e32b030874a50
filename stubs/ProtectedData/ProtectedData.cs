// Stands in for Windows DPAPI (System.Security.Cryptography.ProtectedData), which only runs on Windows.
// Referenced by the test projects (or a program on Linux) in place of the package's runtime asset: the data is sealed
// with AES-GCM under a key that lives as long as the process, the optional entropy is bound in as associated data.
namespace System.Security.Cryptography
{
    public enum DataProtectionScope
    {
        CurrentUser = 0,
        LocalMachine = 1
    }

    public static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        private static readonly byte[] CurrentUserKey = RandomNumberGenerator.GetBytes(32);
        private static readonly byte[] LocalMachineKey = RandomNumberGenerator.GetBytes(32);

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            ArgumentNullException.ThrowIfNull(userData);

            var result = new byte[NonceSize + TagSize + userData.Length];
            var nonce = new Span<byte>(result, 0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (var aes = new AesGcm(KeyOf(scope), TagSize))
                aes.Encrypt(nonce, userData, new Span<byte>(result, NonceSize + TagSize, userData.Length), new Span<byte>(result, NonceSize, TagSize), optionalEntropy);
            return result;
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            ArgumentNullException.ThrowIfNull(encryptedData);
            if (encryptedData.Length < NonceSize + TagSize)
                throw new CryptographicException("The data is invalid.");

            var result = new byte[encryptedData.Length - NonceSize - TagSize];
            using (var aes = new AesGcm(KeyOf(scope), TagSize))
                aes.Decrypt(new ReadOnlySpan<byte>(encryptedData, 0, NonceSize), new ReadOnlySpan<byte>(encryptedData, NonceSize + TagSize, result.Length), new ReadOnlySpan<byte>(encryptedData, NonceSize, TagSize), result, optionalEntropy);
            return result;
        }

        private static byte[] KeyOf(DataProtectionScope scope)
        {
            return scope == DataProtectionScope.LocalMachine ? LocalMachineKey : CurrentUserKey;
        }
    }
}
