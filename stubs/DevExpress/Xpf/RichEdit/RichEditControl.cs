// Stand-in for DevExpress.Xpf.RichEdit (DevExpress.Xpf.RichEdit.v18.2): a rich text editor holding a plain-text document
// (see RichEditDocumentServer); it shows no document surface.
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Office;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.Xpf.RichEdit
{
    public class RichEditControl : Control
    {
        private readonly RichEditDocumentServer server = new RichEditDocumentServer();

        public event EventHandler<HeaderFooterEditingEventArgs> StartHeaderFooterEditing;

        public event EventHandler<HeaderFooterEditingEventArgs> FinishHeaderFooterEditing;

        public event EventHandler SelectionChanged;

        public event EventHandler DocumentLoaded;

        public Document Document
        {
            get { return server.Document; }
        }

        public string RtfText
        {
            get { return server.RtfText; }
            set
            {
                server.RtfText = value;
                Modified = false;
                DocumentLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public DocumentUnit Unit
        {
            get { return server.Unit; }
            set { server.Unit = value; }
        }

        public DocumentLayoutUnit LayoutUnit { get; set; }

        public bool Modified { get; set; }

        public DevExpress.Xpf.SpellChecker.SpellChecker SpellChecker { get; set; }

        public RichEditControlOptions Options { get; } = new RichEditControlOptions();

        public static readonly DependencyProperty BarManagerProperty =
            DependencyProperty.Register("BarManager", typeof(DevExpress.Xpf.Bars.BarManager), typeof(RichEditControl));

        public static readonly DependencyProperty RibbonProperty =
            DependencyProperty.Register("Ribbon", typeof(DevExpress.Xpf.Ribbon.RibbonControl), typeof(RichEditControl));

        public DevExpress.Xpf.Bars.BarManager BarManager
        {
            get { return (DevExpress.Xpf.Bars.BarManager)GetValue(BarManagerProperty); }
            set { SetValue(BarManagerProperty, value); }
        }

        public DevExpress.Xpf.Ribbon.RibbonControl Ribbon
        {
            get { return (DevExpress.Xpf.Ribbon.RibbonControl)GetValue(RibbonProperty); }
            set { SetValue(RibbonProperty, value); }
        }

        public bool IsFloatingObjectSelected
        {
            // Always false in this stub; DevExpress reports whether a floating object, such as a
            // picture, is selected.
            get { return false; }
        }

        public bool IsSelectionInTable()
        {
            // Always false here, whereas DevExpress checks whether the selection lies in a table.
            return false;
        }

        public void CreateNewDocument()
        {
            server.CreateNewDocument();
        }

        public void LoadDocument(string path, DocumentFormat format)
        {
            server.LoadDocument(path, format);
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
        }
    }
}
