namespace Jalbebex.Ttg.Engine.Framework
{
    /// <summary>
    /// This type has no state or members besides an empty constructor.
    /// </summary>
    public sealed class WindowsAutoCorrect
    {
        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="WindowsAutoCorrect"/> Klasse.
        /// </summary>
        public WindowsAutoCorrect()
        { }

        #endregion
    }
}
