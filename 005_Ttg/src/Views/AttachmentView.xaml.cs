/*
 * Code-behind for the attachment view: once loaded, it chooses a starting school class for the
 * view model when none is selected yet.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Jalbebex.Ttg.Views
{
	public partial class AttachmentView : UserControl
	{

		public AttachmentView()
		{
			InitializeComponent();

			Loaded += OnLoaded;
		}

		void OnLoaded(object sender, RoutedEventArgs args)
		{
			var viewModel = DataContext as AttachmentViewModel;
			if (viewModel.CurrentSchoolClass == null)
			{
				// The active school class wins; without one the first listed class is used, or
				// null if there are none.
				viewModel.CurrentSchoolClass = Data.Active.SchoolClass ?? viewModel.SchoolClasses.FirstOrDefault();
			}
		}
	}

}
