/*
 * Handles drag-and-drop between a list of available templates and a list of composed templates. A
 * drag from the available list offers Copy, and a drag from the composed list offers Move.
 * dragSource remembers which list a drag started from, so the drop handlers can remove the item
 * from that list. A drop on the composed list inserts before the item under the cursor, or appends
 * when no item is there.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Dialogs.ViewModels;

namespace Jalbebex.Ttg.Views
{
	public partial class TemplateSelectionView : UserControl
	{
		private ListBox dragSource;

		public TemplateSelectionView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Walks up the visual tree from the element under the point until the list box recognises
		/// an element as an item container, then returns that item. Returns null when the walk
		/// reaches the list box itself, as it does for a press on empty space.
		/// </summary>
		private static object GetDataFromListBox(ListBox source, System.Windows.Point point)
		{
			UIElement element = (UIElement)source.InputHitTest(point);

			if (element != null)
			{
				object data = System.Windows.DependencyProperty.UnsetValue;

				while (data == System.Windows.DependencyProperty.UnsetValue)
				{
					data = source.ItemContainerGenerator.ItemFromContainer(element);

					if (data == System.Windows.DependencyProperty.UnsetValue)
					{
						element = (UIElement)VisualTreeHelper.GetParent(element);
					}

					if (element == source)
					{
						return null;
					}
				}

				if (data != System.Windows.DependencyProperty.UnsetValue)
				{
					return data;
				}
			}

			return null;
		}

		private void AvailableTemplatesListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var listView = (ListBox)sender;
			dragSource = listView;
			var data = GetDataFromListBox(dragSource, e.GetPosition(listView));

			if (data != null)
			{
				listView.Focus();
				listView.SelectedItem = data;
				DragDrop.DoDragDrop(listView, data, DragDropEffects.Copy);
				e.Handled = true;
			}
			else
			{
				e.Handled = false;
			}
		}

		private void AvailableTemplatesListBoxDrop(object sender, System.Windows.DragEventArgs e)
		{
			var data = e.Data.GetData(typeof(TemplateInfo));

			// A composed template dragged back onto the available list is removed from the
			// composed list.
			if (data != null && e.AllowedEffects == DragDropEffects.Move)
			{
				((IList)dragSource.ItemsSource).Remove(data);
			}
		}

		private void ComposedTemplatesListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var listView = (ListBox)sender;
			dragSource = listView;
			var data = GetDataFromListBox(dragSource, e.GetPosition(listView));

			if (data != null)
			{
				listView.Focus();
				listView.SelectedItem = data;
				DragDrop.DoDragDrop(listView, data, DragDropEffects.Move);
				e.Handled = true;
			}
			else
			{
				e.Handled = false;
			}
		}

		private void ComposedTemplatesListBoxDrop(object sender, System.Windows.DragEventArgs e)
		{
			var targetListBox = (ListBox)sender;
			var data = e.Data.GetData(typeof(TemplateInfo));

			if (data != null)
			{
				var targetData = GetDataFromListBox(targetListBox, e.GetPosition(targetListBox));
				var ownIndex = ((IList)targetListBox.ItemsSource).IndexOf(data);

				if (e.AllowedEffects == DragDropEffects.Move)
				{
					((IList)dragSource.ItemsSource).Remove(data);
				}
				else
				{
					// A copy from the available list becomes a new TemplateInfo for the same path,
					// so the available list keeps its entry and one template can be added several
					// times.
					data = new TemplateInfo(((TemplateInfo)data).Path);
				}

				if (targetData != null)
				{
					// Dropping an item onto itself puts it back at the index it had before it was
					// removed.
					var targetIndex = targetData == data ? ownIndex : ((IList)targetListBox.ItemsSource).IndexOf(targetData);
					((IList)targetListBox.ItemsSource).Insert(targetIndex, data);
				}
				else
				{
					((IList)targetListBox.ItemsSource).Add(data);
				}

				targetListBox.Focus();
				targetListBox.SelectedItem = data;
			}
		}
	}
}
