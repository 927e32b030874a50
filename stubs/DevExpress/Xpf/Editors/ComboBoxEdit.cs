// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): a combo box editor that keeps its items.
using System.Collections;
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public class ComboBoxEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ComboBoxEdit));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// A plain property here, not a bindable dependency property as in DevExpress.
        /// </summary>
        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }
    }
}
