/*
 * Code-behind for a panel of text module buttons. A left click asks the panel view model to insert
 * the clicked module, and a right click edits the module in a modal ChildWindow. Dragging a button
 * starts a Copy drag carrying both the panel view model and the module view model. The flag and
 * star elements change a module's flag or favourite state and save it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
	public partial class TextModulePanelView : UserControl
	{
		/// <summary>
		/// Mouse position at the last left press on a module button. It is cleared on mouse leave,
		/// so a drag starts only after a press on the button being dragged.
		/// </summary>
		private Point? startPoint;

		public TextModulePanelView()
		{
			InitializeComponent();
		}

		private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (sender is FrameworkElement == false)
			{
				return;
			}

			var viewModel = ((FrameworkElement)sender).DataContext as TextModuleViewModel;

			if (viewModel == null)
			{
				return;
			}

			if (viewModel.TextModule.Flag == TextModuleFlag.None)
			{
				viewModel.Flag = TextModuleFlag.Yellow;
			}
			
			if (viewModel.TextModule.IsYellow)
			{
				viewModel.Flag = TextModuleFlag.Green;
			}
			 
			if (viewModel.TextModule.IsGreen)
			{
				viewModel.Flag = TextModuleFlag.Blue;
			}
			
			if (viewModel.TextModule.IsBlue)
			{
				viewModel.Flag = TextModuleFlag.Violet;
			}
			
			if (viewModel.TextModule.IsViolet)
			{
				viewModel.Flag = TextModuleFlag.Red;
			}
			
			if (viewModel.TextModule.IsRed)
			{
				viewModel.Flag = TextModuleFlag.None;
			}

			// The flag is saved at once, and the click is marked handled so it does not bubble
			// further.
			viewModel.Save();
			e.Handled = true;
		}

		private void TextModuleButtonClick(object sender, RoutedEventArgs args)
		{
			var viewModel = DataContext as TextModulePanelViewModel;

			if (viewModel == null)
			{
				return;
			}

			var dataContext = ((FrameworkElement)sender).GetValue(DataContextProperty);
			viewModel.RaiseRequestInsertTextModule(dataContext as TextModuleViewModel);
		}

		private void TextModuleButtonMouseRightButtonUp(object sender, MouseButtonEventArgs args)
		{
			if (sender is FrameworkElement == false)
			{
				return;
			}

			var viewModel = ((FrameworkElement)sender).DataContext as TextModuleViewModel;

			if (viewModel == null)
			{
				return;
			}

			var view = new TextModuleView();
			var windowTitle = Strings.Close;
			Action<bool?> action = result =>
			{
				// Update runs only when the dialog returns true.
				if (result == true)
				{
					viewModel.Update();
				}
			};

			new ChildWindow(viewModel, view, windowTitle, null, action).ShowModal();
		}

		private void TextModuleButtonPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
		{
			startPoint = args.GetPosition(null);
		}

		private void TextModuleButtonPreviewMouseMove(object sender, MouseEventArgs args)
		{
			// A drag needs the left button held down and a recorded press position.
			if (args.LeftButton != MouseButtonState.Pressed || !startPoint.HasValue)
			{
				return;
			}

			if (!HasMouseMovedFarEnough(args))
			{
				return;
			}

			var button = (FrameworkElement)sender;
			var viewModel = button.GetValue(DataContextProperty) as TextModuleViewModel;

			if (viewModel == null)
			{
				return;
			}

			var textModulePanelViewModel = DataContext as TextModulePanelViewModel;

			if (textModulePanelViewModel == null)
			{
				return;
			}

			// The drag source always offers Copy and passes the tuple through unchanged as the
			// drag data.
			IDragSource dragSource = new DragSource<Tuple<TextModulePanelViewModel, TextModuleViewModel>>(
				t => DragDropEffects.Copy,
				t => t);
			var dragData = new Tuple<TextModulePanelViewModel, TextModuleViewModel>(textModulePanelViewModel, viewModel);
			var effects = dragSource.GetDragEffects(dragData);

			if (effects == DragDropEffects.None)
			{
				return;
			}

			DragDrop.DoDragDrop(button, dragSource.GetData(dragData), effects);
			args.Handled = true;
		}

		private void TextModuleButtonMouseLeave(object sender, MouseEventArgs args)
		{
			startPoint = null;
		}

		/// <summary>
		/// Compares the distance moved since the press with the system drag thresholds, one axis at
		/// a time. If the horizontal threshold is 4, a move of 5 pixels to the left is enough even
		/// with no vertical movement.
		/// </summary>
		private bool HasMouseMovedFarEnough(MouseEventArgs args)
		{
			var diff = startPoint.Value - args.GetPosition(null);

			return Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
			       Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance;
		}

		private void StarMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (sender is FrameworkElement == false)
			{
				return;
			}

			var viewModel = ((FrameworkElement)sender).DataContext as TextModuleViewModel;

			if (viewModel == null)
			{
				return;
			}

			// True and false swap, and a null favourite state stays null.
			viewModel.IsFavorite = viewModel.IsFavorite.HasValue ? !viewModel.IsFavorite.Value : (bool?)null;
			viewModel.Save();
			// After saving, a parent data context that implements IPersistent reloads, so the
			// panel reflects the new favourite state.
			var parentView = this.DataContext as IPersistent;

			if (parentView != null)
			{
				parentView.Load();
			}

			e.Handled = true;
		}
	}
}
