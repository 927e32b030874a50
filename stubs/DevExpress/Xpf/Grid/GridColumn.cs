// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): a grid column and its settings.
using System.Windows;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    public class GridColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridColumn));

        public string FieldName { get; set; }

        public DevExpress.Xpf.Editors.Settings.BaseEditSettings EditSettings { get; set; }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public BindingBase Binding { get; set; }

        public double Width { get; set; } = double.NaN;

        public double ActualWidth
        {
            // An unset width gives 0 here, unlike DevExpress, where ActualWidth is the drawn
            // width.
            get { return double.IsNaN(Width) ? 0 : Width; }
        }

        public bool Visible { get; set; } = true;

        public int VisibleIndex { get; set; } = -1;

        public int GroupIndex { get; set; } = -1;

        public DefaultBoolean AllowSorting { get; set; } = DefaultBoolean.Default;

        internal GridControl Owner { get; set; }

        public bool IsFiltered
        {
            // A text match on the filter string, unlike DevExpress: "[Price] > 5" marks the Price
            // column filtered.
            get { return Owner != null && Owner.FilterString.Contains("[" + FieldName + "]"); }
        }

        public DefaultBoolean AllowColumnFiltering { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowResizing { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowEditing { get; set; } = DefaultBoolean.Default;

        public bool ReadOnly { get; set; }

        public ColumnSortMode SortMode { get; set; }

        public ColumnSortOrder SortOrder { get; set; }

        public UnboundColumnType UnboundType { get; set; }

        public FixedStyle Fixed { get; set; }
    }
}
