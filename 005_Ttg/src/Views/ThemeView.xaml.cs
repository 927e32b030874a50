/*
 * Code-behind for the theme view; its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalbebex.Ttg.Views {
    /// <summary>
    /// Interaktionslogik für ThemeView.xaml
    /// </summary>
    public partial class ThemeView : UserControl {

        public ThemeView() {
            this.InitializeComponent();
        }

    }

}
