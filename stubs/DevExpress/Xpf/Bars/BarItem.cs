// Stand-in for the DevExpress class DevExpress.Xpf.Bars.BarItem.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars {
	public abstract class BarItem : FrameworkContentElement, IBarManagerControllerAction {
		public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(BarItem), new PropertyMetadata(true));
		public static readonly DependencyProperty KeyGestureProperty = DependencyProperty.Register("KeyGesture", typeof(KeyGesture), typeof(BarItem), new PropertyMetadata(null));
		public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
		public KeyGesture KeyGesture { get { return (KeyGesture)GetValue(KeyGestureProperty); } set { SetValue(KeyGestureProperty, value); } }
		public ImageSource Glyph { get; set; }
		public DevExpress.Xpf.Ribbon.RibbonItemStyles RibbonStyle { get; set; }
		void IControllerAction.Execute(DependencyObject context) {
			PerformClick();
		}
		/// <summary>
		/// Content, Command and CommandParameter are plain properties here, not dependency
		/// properties as in DevExpress, so XAML bindings can't target them.
		/// </summary>
		public object Content { get; set; }
		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }
		public DevExpress.Xpf.Core.SuperTip SuperTip { get; set; }
		public new bool IsEnabled { get; set; } = true;
		public event ItemClickEventHandler ItemClick;
		public event ItemClickEventHandler BeforeCommandExecute;
		public void PerformClick() {
			var e = new ItemClickEventArgs(this);
			BeforeCommandExecute?.Invoke(this, e);
			ItemClick?.Invoke(this, e);
			if(!e.Handled && Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
		}
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : RoutedEventArgs {
		public ItemClickEventArgs(BarItem item) {
			Item = item;
		}
		public BarItem Item { get; private set; }
	}
}
