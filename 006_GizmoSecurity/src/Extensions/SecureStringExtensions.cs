namespace Jalbebex.Gizmo.Security.Extensions;

using System;
using System.Runtime.InteropServices;
using System.Security;
using Org.BouncyCastle.Crypto;

/// <summary>
/// <see cref="SecureString"/> extension methods.
/// </summary>
public static class SecureStringExtensions
{
    /// <summary>
    /// Stores the given string content in the <see cref="SecureString"/> and makes it read-only.
    /// </summary>
    /// <param name="self">
    /// The instance that will hold the given value.
    /// </param>
    /// <param name="value">
    /// Value to store.
    /// </param>
    public static void SetString(this SecureString self, string value)
    {
        // A null target is silently ignored. A null value makes the foreach throw. Once read-only,
        // calling this again on the same instance throws.
        if (self == null)
        {
            return;
        }

        foreach (var ch in value)
        {
            self.AppendChar(ch);
        }

        self.MakeReadOnly();
    }

    /// <summary>
    /// Retrieves the given <see cref="SecureString"/> content as an array of bytes (cleartext password representation).
    /// </summary>
    /// <param name="self">
    /// The protected string.
    /// </param>
    /// <returns>
    /// An array of bytes.
    /// </returns>
    public static byte[] GetByteArray(this SecureString self)
    {
        if (self == null)
        {
            // Returns an empty array instead of throwing.
            return new byte[0];
        }

        var chars = new char[self.Length];

        try
        {
            // The content is copied out through a BSTR, which is zeroed and freed even if the copy
            // fails.
            var bstr = IntPtr.Zero;

            try
            {
                bstr = Marshal.SecureStringToBSTR(self);
                Marshal.Copy(bstr, chars, 0, chars.Length);
            }
            finally
            {
                if (bstr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr);
                }
            }

            // Encoded as UTF-8, so a non-ASCII character such as é takes two bytes and the result
            // can be longer than Length.
            return PbeParametersGenerator.Pkcs5PasswordToUtf8Bytes(chars);
        }
        finally
        {
            // Only the char buffer is cleared here. The returned bytes belong to the caller, who
            // has to clear them, as Pbkdf2 does.
            Array.Clear(chars, 0, chars.Length);
        }
    }
}
