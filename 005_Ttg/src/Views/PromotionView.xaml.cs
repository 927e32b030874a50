/*
 * Only loads the XAML-defined component; there is no other code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;


namespace Jalbebex.Ttg.Views
{
	public partial class PromotionView
	{
        public PromotionView()
	    {
            InitializeComponent();
	    }
	}
}
