/*
 * Two Checked handlers write OrganizationMode.Move or OrganizationMode.Copy into the Mode of the
 * view model held in DataContext; a DataContext of another type makes the cast throw, and a null
 * one throws a NullReferenceException.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for OrganizeTextModulesView.xaml
    /// </summary>
    public partial class OrganizeTextModulesView : UserControl
    {
        public OrganizeTextModulesView()
        {
            InitializeComponent();
        }

        private void MoveChecked(object sender, RoutedEventArgs e)
        {
            ((OrganizeTextModulesViewModel)DataContext).Mode = OrganizationMode.Move;
        }

        private void CopyChecked(object sender, RoutedEventArgs e)
        {
            ((OrganizeTextModulesViewModel)DataContext).Mode = OrganizationMode.Copy;
        }
    }
}
