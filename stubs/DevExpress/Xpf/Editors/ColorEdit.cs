// Stand-in for the DevExpress class DevExpress.Xpf.Editors.ColorEdit.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Editors {
	/// <summary>
	/// This stub derives from Control rather than from BaseEdit as the DevExpress ColorEdit does,
	/// so it raises no EditValueChanged event.
	/// </summary>
	public class ColorEdit : Control {
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(ColorEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }
		public Color Color { get { return EditValue is Color ? (Color)EditValue : Colors.Transparent; } set { EditValue = value; } }
		public Gallery Gallery { get; set; }
		public object Palettes { get; set; }
		public ICommand Command { get; set; }
		public override void OnApplyTemplate() {
			UnsubscribeElementsEvents();
			base.OnApplyTemplate();
			SubscribeElementsEvents();
		}
		protected virtual void SubscribeElementsEvents() {
		}
		protected virtual void UnsubscribeElementsEvents() {
		}
		protected virtual void ApplyCustomColor(Color color) {
			EditValue = color;
		}
	}

	public class ColorGalleryItem : GalleryItem {
		public Color Color { get; set; }
	}
}
