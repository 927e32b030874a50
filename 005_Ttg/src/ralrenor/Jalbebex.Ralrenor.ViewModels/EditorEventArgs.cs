using System;
using DevExpress.Xpf.RichEdit;

namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// Die Ansicht reicht dem Editor ihr Steuerelement, damit er den Text lesen kann.
    /// </summary>
    public sealed class GetRtfTextEventArgs : EventArgs
    {
        public RichEditControl RichEditControl { get; set; }
    }

    /// <summary>
    /// Der Editor ersetzt den ganzen Text; ein leerer Text legt ein neues Dokument an.
    /// </summary>
    public sealed class SetRtfTextEventArgs : EventArgs
    {
        public SetRtfTextEventArgs(string rtfText)
        {
            RtfText = rtfText;
        }

        public string RtfText { get; private set; }
    }

    /// <summary>
    /// Der Editor fügt Text an der Schreibmarke oder auf einer neuen Seite ein.
    /// </summary>
    public sealed class InsertTextEventArgs : EventArgs
    {
        public InsertTextEventArgs(string text, bool onNewPage)
        {
            Text = text;
            OnNewPage = onNewPage;
        }

        public string Text { get; private set; }

        public bool OnNewPage { get; private set; }
    }

    /// <summary>
    /// Der Editor fügt formatierten Text an der Schreibmarke oder auf einer neuen Seite ein.
    /// </summary>
    public sealed class InsertRtfTextEventArgs : EventArgs
    {
        public InsertRtfTextEventArgs(string rtfText, bool onNewPage)
        {
            RtfText = rtfText;
            OnNewPage = onNewPage;
        }

        public string RtfText { get; private set; }

        public bool OnNewPage { get; private set; }
    }

    /// <summary>
    /// Der Editor fügt eine Vorlagendatei an der Schreibmarke oder auf einer neuen Seite ein.
    /// </summary>
    public sealed class InsertRtfFileEventArgs : EventArgs
    {
        public InsertRtfFileEventArgs(byte[] content, bool onNewPage)
        {
            Content = content;
            OnNewPage = onNewPage;
        }

        public byte[] Content { get; private set; }

        public bool OnNewPage { get; private set; }
    }

    /// <summary>
    /// Fragt oder setzt, ob der Text der Ansicht ungespeicherte Änderungen hat.
    /// </summary>
    public sealed class ModifiedStateEventArgs : EventArgs
    {
        public bool Modified { get; set; }
    }
}
