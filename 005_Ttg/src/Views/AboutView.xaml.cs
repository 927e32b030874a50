/*
 * Code-behind for the About window, which only loads its XAML.
 */
using System.Windows;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    public partial class AboutView
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
