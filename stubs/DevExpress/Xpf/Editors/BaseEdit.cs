// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): an editor with an edit value that raises EditValueChanged when it changes.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        /// <summary>
        /// Plain event here; DevExpress raises EditValueChanged as a routed event.
        /// </summary>
        public event EditValueChangedEventHandler EditValueChanged;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        private static void OnEditValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var edit = (BaseEdit)sender;
            edit.EditValueChanged?.Invoke(edit, new EditValueChangedEventArgs(args.OldValue, args.NewValue));
        }
    }
}
