namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Ein View-Model, das den Abbruch seines Fensters prüft und ausführt.
    /// </summary>
    public interface IAbortControl
    {
        bool CanAbort { get; }

        bool Abort();
    }

    /// <summary>
    /// Ein View-Model, das Bestätigung und Abbruch seines Fensters prüft und ausführt.
    /// </summary>
    public interface IDialogControl : IProceedControl, IAbortControl
    {
    }
}
