/*
 * Base for wizard pages: each page knows its neighbours through PreviousPage and NextPage, and its
 * commands move the wizard by assigning one of them to MainWindowViewModel.CurrentPage. Commands
 * are built on first read and cached, and their enabled state comes from the Can* predicates,
 * which RelayCommand re-queries through WPF's CommandManager. Close requests go to the main view
 * model, whose CanClose decides whether closing is allowed now.
 */
using System.Windows.Input;
using Jalbebex.Deployment.Installer.ViewModels;

namespace Jalbebex.Deployment.Installer.Framework
{
    public abstract class PageViewModel : ViewModel
    {
        private PageViewModel previousPage;
        private PageViewModel nextPage;
        private ICommand gotoPreviousPageCommand;
        private ICommand gotoNextPageCommand;
        private ICommand closeApplicationCommand;

        /// <summary>
        /// Every command and ApplicationTitle dereference this, so a null here fails on first use.
        /// </summary>
        protected PageViewModel(MainWindowViewModel mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel;
        }

        public PageViewModel PreviousPage
        {
            get { return previousPage; }
            set
            {
                if (previousPage != value)
                {
                    previousPage = value;
                    RaisePropertyChanged("PreviousPage");
                }
            }
        }

        public PageViewModel NextPage
        {
            get { return nextPage; }
            set
            {
                if (nextPage != value)
                {
                    nextPage = value;
                    RaisePropertyChanged("NextPage");
                }
            }
        }

        public ICommand GotoPreviousPageCommand
        {
            // Built once per page and reused, so every binding gets the same command instance.
            get { return gotoPreviousPageCommand ?? (gotoPreviousPageCommand = new RelayCommand(GotoPreviousPage, CanGotoPreviousPage)); }
        }

        public ICommand GotoNextPageCommand
        {
            get { return gotoNextPageCommand ?? (gotoNextPageCommand = new RelayCommand(GotoNextPage, CanGotoNextPage)); }
        }

        public ICommand CloseApplicationCommand
        {
            get { return closeApplicationCommand ?? (closeApplicationCommand = new RelayCommand(CloseApplication, CanCloseApplication)); }
        }

        public string ApplicationTitle
        {
            get { return MainWindowViewModel.ApplicationTitle; }
        }

        protected MainWindowViewModel MainWindowViewModel { get; private set; }

        /// <summary>
        /// Overridable so a page can add conditions; the target-folder page also requires a valid
        /// path.
        /// </summary>
        protected virtual bool CanGotoNextPage(object parameter)
        {
            return NextPage != null;
        }

        /// <summary>
        /// Overridable; by default it shows the linked previous page.
        /// </summary>
        protected virtual void GotoPreviousPage(object parameter)
        {
            MainWindowViewModel.CurrentPage = PreviousPage;
        }

        private bool CanGotoPreviousPage(object parameter)
        {
            return PreviousPage != null;
        }

        private void GotoNextPage(object parameter)
        {
            MainWindowViewModel.CurrentPage = NextPage;
        }

        private void CloseApplication(object parameter)
        {
            // Only raises RequestClose on the main view model; the command is disabled while
            // CanClose is false.
            MainWindowViewModel.RaiseRequestClose();
        }

        private bool CanCloseApplication(object parameter)
        {
            return MainWindowViewModel.CanClose;
        }
    }
}
