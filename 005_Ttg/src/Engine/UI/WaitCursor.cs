using System;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI
{
    /// <summary>
    /// Zeigt den Wartecursor an, solange das Objekt nicht freigegeben ist.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
