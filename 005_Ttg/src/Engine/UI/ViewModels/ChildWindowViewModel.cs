/*
 * Frames a content view model as a child window. The view is bound to the content, the content's
 * title is mirrored, and its close requests are passed on. Proceeding is delegated to the content
 * when it implements IProceedControl.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    /// <summary>
    /// Der Rahmen eines Kindfensters im Hauptfenster: Inhalt, Bestätigen und Abbrechen.
    /// </summary>
    public sealed class ChildWindowViewModel : ViewModelBase
    {
        private ICommand proceedCommand;
        private ICommand abortCommand;

        public ChildWindowViewModel(ViewModelBase contentViewModel, UserControl view, string proceedButtonText, string abortButtonText)
        {
            ContentViewModel = contentViewModel;
            View = view;
            // The view binds to the content view model, not to this frame.
            View.DataContext = contentViewModel;
            ProceedButtonText = proceedButtonText;
            AbortButtonText = abortButtonText;
            Title = contentViewModel.Title;
            // Only Title changes are copied over; other property changes of the content are not
            // forwarded.
            contentViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Title") Title = contentViewModel.Title;
            };
            // The content's close result is passed on unchanged.
            contentViewModel.RequestClose += (s, e) => RaiseRequestClose(e.Result);
        }

        public ViewModelBase ContentViewModel { get; private set; }

        public UserControl View { get; private set; }

        public string ProceedButtonText { get; private set; }

        public string AbortButtonText { get; private set; }

        public ICommand ProceedCommand
        {
            // Created once on first access; RelayCommand asks CanProceed each time it evaluates
            // the command.
            get { return proceedCommand ?? (proceedCommand = new RelayCommand(p => Proceed(), p => CanProceed())); }
        }

        /// <summary>
        /// <b>null</b>, wenn das Fenster keine Schaltfläche zum Abbrechen hat.
        /// </summary>
        public ICommand AbortCommand
        {
            get
            {
                // A null abort text means there is no abort button. Aborting closes with false
                // without asking the content.
                if (AbortButtonText == null) return null;
                return abortCommand ?? (abortCommand = new RelayCommand(p => RaiseRequestClose(false)));
            }
        }

        private bool CanProceed()
        {
            var proceedControl = ContentViewModel as IProceedControl;
            // Content that does not implement IProceedControl may proceed only while its Error
            // text is null or empty.
            return proceedControl != null ? proceedControl.CanProceed : string.IsNullOrEmpty(ContentViewModel.Error);
        }

        private void Proceed()
        {
            var proceedControl = ContentViewModel as IProceedControl;
            // If the content's Proceed returns false, the window stays open.
            if (proceedControl != null && !proceedControl.Proceed()) return;
            RaiseRequestClose(true);
        }
    }
}
