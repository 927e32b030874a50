/*
 * Code-behind that only loads the XAML layout of the MessageView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class MessageView : UserControl
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
