/*
 * Connects the search view to its SearchViewModel: when the view model reports a selection change,
 * the selection is copied onto CurrentTextTextBox2, and help hyperlinks pass the string in their
 * Tag to Help.Show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Jalbebex.Ttg.Engine.Help;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Views
{
	public partial class SearchView : UserControl
	{
		public SearchView()
		{
			InitializeComponent();

			DataContextChanged += (sender, args) =>
			{
				if (args.NewValue == null)
				{
					return;
				}

				var viewModel = (SearchViewModel)args.NewValue;

				viewModel.PropertyChanged += (s, a) =>
				{
					if (a.PropertyName == "SelectionStart" || a.PropertyName == "SelectionLength")
					{
						// A negative value leaves the text box's current start or length
						// unchanged, so either value can be applied on its own.
						if (viewModel.SelectionStart >= 0)
						{
							CurrentTextTextBox2.SelectionStart = viewModel.SelectionStart; 
						}

						if (viewModel.SelectionLength >= 0)
						{
							CurrentTextTextBox2.SelectionLength = viewModel.SelectionLength; 
						}
					}
				};
			};
		}

		private void HyperlinkClick(object sender, RoutedEventArgs e)
		{
			if (sender is Hyperlink && ((Hyperlink)sender).Tag is string)
			{
				Help.Show((string)((Hyperlink)sender).Tag);
			}
		}
	}
}
