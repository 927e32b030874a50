using System.IO;

using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;

namespace Jalbebex.Ttg.Engine.Help
{
    /// <summary>
    /// Keeps at most one help window. Showing a new topic closes the window already open.
    /// </summary>
    public static class Help
    {
        #region Private-Felder

        private static HelpWindowViewModel viewModel;
        private static HelpWindowView view;

        #endregion Private-Felder

        #region Öffentliche Eigenschaften

        public static bool IsVisible => view != null && view.IsVisible;

        #endregion Öffentliche Eigenschaften

        #region Öffentliche Methoden

        public static void Show(string helpId)
        {
            if (view != null)
            {
                // Closing runs that window's Closed handler, which saves its placement and edited
                // text.
                view.Close();
            }

            // The help file name is the help id followed by ".Help.txt".
            string helpFolder = JalbebexApplication.IsMark ? "S:\\Examplesoft\\Assets\\Help" : Path.Combine(Folder.Root, "Bin\\Help");
            string helpFileName = helpId + ".Help.txt";
            string helpFilePath = Path.Combine(helpFolder, helpFileName);

            if (JalbebexApplication.IsRoland && !File.Exists(helpFilePath))
            {
                // In this mode a missing help file is created empty so it can be edited and saved
                // on close.
                File.CreateText(helpFilePath).Close();
            }

            // Create a HelpWindowViewModel and assign it as the Window's DataContext.
            viewModel = new HelpWindowViewModel(helpFilePath);

            // Create a HelpWindowView.
            view = new HelpWindowView { DataContext = viewModel, Topmost = true };

            // Subscribe the window to the requests of its ViewModel
            viewModel.RequestClose += (s, a) => view.Close();

            // Load the window's position and size and maximized state
            AppConfig.LoadWindowState(view);

            // Start editing the File.
            viewModel.Load();

            // Show the HelpWindowView.
            view.Show();

            // Put the focus on the window
            view.Focus();

            // Execute the save procedure if the window is closed.
            view.Closed += (s, a) =>
                {
                    // The window state is stored first, then the help text is written back through
                    // the view model.
                    AppConfig.SaveWindowState(view);
                    // Save the Help Text
                    viewModel.Save();
                };
        }

        public static void Hide()
        {
            if (view != null)
            {
                view.Close();
            }
        }

        #endregion Öffentliche Methoden
    }
}
