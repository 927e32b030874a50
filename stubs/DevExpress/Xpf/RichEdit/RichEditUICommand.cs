// Stand-in for DevExpress.Xpf.RichEdit.RichEditUICommand (DevExpress.Xpf.RichEdit.v18.2): the editor's commands for buttons; here only whether they apply.
using System;
using System.Windows.Input;

namespace DevExpress.Xpf.RichEdit
{
    public static class RichEditUICommand
    {
        public static readonly ICommand InsertFloatingPicture = new EditorCommand();

        private sealed class EditorCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return parameter is RichEditControl;
            }

            // The control shows no picture dialog; the callers insert pictures through the document.
            public void Execute(object parameter)
            {
            }
        }
    }
}
