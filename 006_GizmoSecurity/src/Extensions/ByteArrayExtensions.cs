namespace Jalbebex.Gizmo.Security.Extensions;

using System;

/// <summary>
/// Byte array extension methods.
/// </summary>
public static class ByteArrayExtensions
{
    /// <summary>
    /// Retrieves a sub array.
    /// </summary>
    /// <param name="self">
    /// Original data.
    /// </param>
    /// <param name="startIndex">
    /// Start index.
    /// </param>
    /// <param name="length">
    /// Length (total items) to copy.
    /// </param>
    /// <returns>
    /// A sub array.
    /// </returns>
    public static byte[] SubArray(this byte[] self, int startIndex, int length)
    {
        // There is no bounds check here; Array.Copy throws if startIndex plus length runs past the
        // end of self.
        var result = new byte[length];
        Array.Copy(self, startIndex, result, 0, length);
        return result;
    }

    /// <summary>
    /// Performs a "time-constant" comparison between two byte arrays.
    /// </summary>
    /// <param name="self">
    /// First value to compare.
    /// </param>
    /// <param name="other">
    /// Second value to compare.
    /// </param>
    /// <returns>
    /// <see langword="true"/> if both byte arrays contain the same bytes, otherwise <see langword="false"/>.
    /// </returns>
    public static bool ConsistentEquals(this byte[] self, byte[] other)
    {
        var len1 = self?.Length ?? 0;
        var len2 = other?.Length ?? 0;

        // Any length mismatch leaves bits set in difference, so arrays of different lengths never
        // compare equal. Null counts as length 0, so null equals an empty array.
        var difference = len1 ^ len2;

        for (var i = 0; i < len1 && i < len2; i++)
        {
            // Differences are ORed together instead of returning early, so the loop always runs to
            // the shorter length.
            difference |= self![i] ^ other![i];
        }

        return difference == 0;
    }
}
