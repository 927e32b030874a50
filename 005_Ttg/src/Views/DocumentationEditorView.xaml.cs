/*
 * Code-behind for the documentation editor window. Once the native window exists, it adds a
 * dialog-style frame; when the window closes, it offers to save an edited template and then
 * detaches its own handlers. The view model comes from DataContext and supplies both the text
 * editor and the template path it saves to.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    public partial class DocumentationEditorView
    {
        #region Attributes

        private const int GwlExstyle = -20;
        private const int WsExDlgmodalframe = 0x0001;
        private const int SwpNosize = 0x0001;
        private const int SwpNomove = 0x0002;
        private const int SwpNozorder = 0x0004;
        private const int SwpFramechanged = 0x0020;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index,
            int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter,
            int x, int y, int width, int height, uint flags);

        #endregion

        #region Constructors

        public DocumentationEditorView()
        {
            InitializeComponent();
            SourceInitialized += OnInitialized;
            Closing += DocumentationEditorViewClosing;
        }

        #endregion

        #region Methods

        private void OnInitialized(object sender, EventArgs args)
        {
            var helper = new WindowInteropHelper(this).Handle;
            // Reads the current extended style and ORs in WS_EX_DLGMODALFRAME, keeping every other
            // bit; this needs the window handle, which exists only from SourceInitialized onward.
            SetWindowLong(helper, GwlExstyle, GetWindowLong(helper, GwlExstyle) | WsExDlgmodalframe);
            // SWP_FRAMECHANGED makes Windows apply the new frame style, while the other flags keep
            // position, size and Z order, so the zero coordinates and sizes are ignored.
            SetWindowPos(helper, IntPtr.Zero, 0, 0, 0, 0, SwpNomove | SwpNosize | SwpNozorder | SwpFramechanged);
        }

        private void DocumentationEditorViewClosing(object sender, CancelEventArgs e)
        {
            var viewModel = (DocumentationEditorViewModel) DataContext;

            if (viewModel != null)
            {
                // The question is asked only when the editor reports changes, the file is saved
                // only when it returns true, and closing is not cancelled either way.
                if (viewModel.TextEditor.HasChanged &&
                    Dialog.ShowQuestion("Die Vorlage wurde verändert. Möchten Sie die Änderungen speichern?", null, "Speichern", "Nicht speichern", false))
                {
                    viewModel.TextEditor.SaveToFile(viewModel.TemplatePath);
                }
            }

            SourceInitialized -= OnInitialized;
            Closing -= DocumentationEditorViewClosing;
        }

        #endregion
    }
}
