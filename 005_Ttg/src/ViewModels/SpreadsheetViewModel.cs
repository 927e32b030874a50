/*
 * Holds a spreadsheet document as raw bytes and exchanges it with a view purely through events.
 * Loading stores a copy and raises RequestLoadDocument with it; saving hands a memory stream to
 * RequestSaveDocument handlers to write into. The last loaded bytes serve twice: a handler that
 * subscribes later is fed them at once, and a save that produces no bytes falls back to them.
 * Preview and page-setup requests are forwarded as plain events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DevExpress.Office;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class SpreadsheetViewModel : ViewModelBase
    {
        public event GenericEventHandler<Stream> RequestSaveDocument;

        public event EventHandler RequestShowPreview;

        public event EventHandler RequestShowPageSetup;

        public event EventHandler DocumentLoaded;

        private bool isToolbarVisible = false;
        public bool IsToolbarVisible
        {
            get { return isToolbarVisible; }
            set 
            { 
                if (isToolbarVisible != value)
                {
                    isToolbarVisible = value;
                    RaisePropertyChanged("IsToolbarVisible");
                }
            }
        }

        private GenericEventHandler<byte[]> requestLoadDocument;
        /// <summary>
        /// A late subscriber immediately receives the last loaded document, and only that
        /// subscriber, followed by DocumentLoaded; this is the only place DocumentLoaded is raised,
        /// and nothing is replayed before a first load.
        /// </summary>
        public event GenericEventHandler<byte[]> RequestLoadDocument
        {
            add
            {
                requestLoadDocument += value;
                if (lastLoadedDocument != null && value != null)
                {
                    GenericEventArgs<byte[]> args = new GenericEventArgs<byte[]>(lastLoadedDocument);
                    value(this, args);
                    RaiseDocumentLoaded();
                }
            }
            remove
            {
                requestLoadDocument -= value;
            }
        }

        public void LoadFromStream(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The source is rewound before copying, so it must be seekable, and a stream
                // already read to its end is still copied in full.
                stream.Position = 0;
                stream.CopyTo(ms);
                ms.Flush();
                lastLoadedDocument = ms.ToArray();
            }

            RaiseRequestLoadDocument(lastLoadedDocument);
        }

        public void LoadFromByteArray(byte[] data)
        {
            // ToArray stores a copy, so later changes to the caller's array do not alter the kept
            // document.
            lastLoadedDocument = data.ToArray();
            RaiseRequestLoadDocument(lastLoadedDocument);
        }


        public Stream SaveToStream()
        {
            MemoryStream ms = new MemoryStream();
            RaiseRequestSaveDocument(ms);
            ms.Flush();

            // If no handler wrote anything, the last loaded document is returned instead, so
            // saving without an attached view still yields the loaded content; the stream stays
            // empty only when nothing was loaded or the loaded document was empty.
            if (ms.Length == 0 && lastLoadedDocument != null && lastLoadedDocument.Length != 0)
            {
                ms.Write(lastLoadedDocument, 0, lastLoadedDocument.Length);
                ms.Flush();
            }
            // Rewound so the caller reads from the start; the returned stream is the caller's to
            // dispose.
            ms.Position = 0;

            return ms;
        }

        public byte[] SaveToByteArray()
        {
            MemoryStream ms = new MemoryStream();
            RaiseRequestSaveDocument(ms);
            ms.Flush();

            if (ms.Length == 0 && lastLoadedDocument != null && lastLoadedDocument.Length != 0)
            {
                ms.Write(lastLoadedDocument, 0, lastLoadedDocument.Length);
                ms.Flush();
            }

            // ToArray copies the whole buffer regardless of position, so no rewind is needed here.
            return ms.ToArray();
        }

        public void ShowPreview()
        {
            RaiseRequestShowPreview();
        }

        public void ShowPageSetup()
        {
            RaiseRequestShowPageSetup();
        }

        private void RaiseRequestLoadDocument(byte[] document)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // check and call cannot lead to invoking null.
            GenericEventHandler<byte[]> handler = requestLoadDocument;
            if (handler != null)
            {
                GenericEventArgs<byte[]> e = new GenericEventArgs<byte[]>(document);
                handler(this, e);
            }
        }

        private void RaiseRequestSaveDocument(MemoryStream stream)
        {
            GenericEventHandler<Stream> handler = RequestSaveDocument;
            if (handler != null)
            {
                GenericEventArgs<Stream> e = new GenericEventArgs<Stream>(stream);
                handler(this, e);
            }
        }

        /// <summary>
        /// Null until the first load; read by the subscription replay and the save fallbacks.
        /// </summary>
        private byte[] lastLoadedDocument = null;

        private void RaiseDocumentLoaded()
        {
            EventHandler handler = DocumentLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseRequestShowPreview()
        {
            EventHandler handler = RequestShowPreview;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseRequestShowPageSetup()
        {
            EventHandler handler = RequestShowPageSetup;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
