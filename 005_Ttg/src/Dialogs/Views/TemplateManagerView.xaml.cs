/*
 * On a right-button release over the template list, opens a plain-text note stored beside the view
 * model's current template. The note's path is the template's path with a .txt extension. If the
 * note does not exist yet, an empty UTF-8 file is created first so the shell has something to
 * open. Creation and opening failures are shown as error dialogs.
 */
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.IO;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class TemplateManagerView : UserControl
    {
        public TemplateManagerView()
        {
            InitializeComponent();
        }

        private void ListBoxMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null)
            {
                dynamic d = DataContext;
                var template = (TemplateInfo)d.CurrentTemplate;
                if (template != null)
                {
                    // For example, a template at X\Report.xml gives the note X\Report.txt.
                    string path = Path.ChangeExtension(template.Path, ".txt");
                    if (!DiskProxy.FileExists(path))
                    {
                        try
                        {
                            using (var writer = new StreamWriter(path, false, Encoding.UTF8)) { }
                        }
                        catch (IOException exception)
                        {
                            Dialog.ShowError("Die Notiz konnte nicht erstellt werden", Text.Resources.Strings.ErrorRetry, exception);
                            // Stop here so no open is attempted on a note that could not be
                            // created.
                            return;
                        }
                    }

                    try { System.Diagnostics.Process.Start(path); }
                    catch (Win32Exception exception) { Dialog.ShowError("Die Notiz konnte nicht geöffnet werden", Text.Resources.Strings.ErrorRetry, exception); }
                }
            }
        }
    }
}
