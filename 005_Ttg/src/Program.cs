namespace Jalbebex.Ttg
{
    public static partial class Program
    {
        /// <summary>
        /// Determines whether a number has no fractional part.
        /// </summary>
        public static bool IsInteger(decimal value)
        {
            return decimal.Truncate(value) == value;
        }
    }
}
