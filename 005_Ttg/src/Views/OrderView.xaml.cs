/*
 * Code-behind whose constructor only loads the view's XAML-defined content.
 */
namespace Jalbebex.Ttg.Views
{
    public partial class OrderView
    {
        public OrderView()
        {
            InitializeComponent();
        }
    }
}
