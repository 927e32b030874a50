namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Die Schaltfläche, mit der ein Dialog geschlossen wurde. Die positive Schaltfläche ist 0.
    /// </summary>
    public enum DialogResult
    {
        Positive = 0,
        Negative = 1,
        Neutral = 2,
    }

    public static class DialogResultExtensions
    {
        /// <summary>
        /// True only for Positive; Negative and Neutral both count as not positive.
        /// </summary>
        public static bool IsPositive(this DialogResult result)
        {
            return result == DialogResult.Positive;
        }
    }
}
