using System;

namespace Jalbebex.Ttg.Engine.Core
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Prüft, ob alle Bits von <paramref name="flag"/> gesetzt sind.
        /// </summary>
        public static bool IsFlagSet<T>(this T value, T flag)
            where T : struct, Enum
        {
            return value.HasFlag(flag);
        }
    }
}
