// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.PageControlItem.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.DocumentViewer {
	public class PageControlItem : ContentControl {
		bool isCoverPage;
		PageControlItemPosition position;
		public PageControlItem() {
			DataContextChanged += OnDataContextChanged;
		}
		public bool IsCoverPage {
			get { return isCoverPage; }
			set {
				isCoverPage = value;
				OnIsCoverPageChanged(value);
			}
		}
		public PageControlItemPosition Position {
			get { return position; }
			set {
				position = value;
				OnPositionChanged(value);
			}
		}
		protected virtual void OnIsCoverPageChanged(bool newValue) {
		}
		protected virtual void OnPositionChanged(PageControlItemPosition newValue) {
		}
		protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
		}
	}
}
