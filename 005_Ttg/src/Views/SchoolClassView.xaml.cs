/*
 * Code-behind for the school class view that, once the control has loaded, moves keyboard focus
 * into the class name text box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalbebex.Ttg.Views {
    /// <summary>
    /// Interaktionslogik für SchoolClassView.xaml
    /// </summary>
    public partial class SchoolClassView : UserControl {

        public SchoolClassView() {
            this.InitializeComponent();
            Loaded += (s, e) => {
                ClassNameTextBox.Focus();
            };
        }

    }

}
