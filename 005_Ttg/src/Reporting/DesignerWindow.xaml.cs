using System.Windows;

namespace Jalbebex.Ttg.Reporting
{
    /// <summary>
    /// Interaction logic for DesignerWindow.xaml
    /// </summary>
    public partial class DesignerWindow : Window
    {
        /// <summary>
        /// Hosts the markup in DesignerWindow.xaml and adds no behaviour of its own.
        /// </summary>
        public DesignerWindow()
        {
            InitializeComponent();
        }
    }
}
