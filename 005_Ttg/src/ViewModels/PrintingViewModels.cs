/*
 * Event argument classes that carry a modified flag, RTF text, plain text or raw RTF file bytes.
 * Each constructor rejects a null payload through Release.Validate with ArgumentNullException. The
 * payload properties have private setters, so they stay fixed once the instance is built.
 * OnNewPage is passed alongside each insert payload as a plain flag.
 */
using System;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class ModifiedStateEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the payloads of the other classes here, this flag has no constructor and a public
        /// setter, so a handler can write it after the instance is created.
        /// </summary>
        public bool Modified
        {
            get;
            set;
        }
    }

    public sealed class SetRtfTextEventArgs : EventArgs
    {
        public SetRtfTextEventArgs(string rtfText)
        {
            // An empty string passes this check; only null is rejected.
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(rtfText != null);

            RtfText = rtfText;
        }

        public string RtfText
        {
            get;
            private set;
        }
    }

    public sealed class InsertTextEventArgs : EventArgs
    {
        public InsertTextEventArgs(string text, bool onNewPage)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(text != null);

            Text = text;
            OnNewPage = onNewPage;
        }

        public string Text
        {
            get;
            private set;
        }

        public bool OnNewPage
        {
            get;
            private set;
        }
    }

    public sealed class InsertRtfTextEventArgs : EventArgs
    {
        public InsertRtfTextEventArgs(string rtfText, bool onNewPage)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(rtfText != null);

            RtfText = rtfText;
            OnNewPage = onNewPage;
        }

        public string RtfText
        {
            get;
            private set;
        }

        public bool OnNewPage
        {
            get;
            private set;
        }
    }

    public sealed class InsertRtfFileEventArgs : EventArgs
    {
        /// <summary>
        /// Only the array reference is checked, so an empty array passes. The array is stored as
        /// given, so later changes the caller makes to it show through Content.
        /// </summary>
        public InsertRtfFileEventArgs(byte[] content, bool onNewPage)
        {
            Engine.Diagnostics.Release.Validate<ArgumentNullException>(content != null);

            Content = content;
            OnNewPage = onNewPage;
        }

        public byte[] Content
        {
            get;
            private set;
        }

        public bool OnNewPage
        {
            get;
            private set;
        }
    }
}
