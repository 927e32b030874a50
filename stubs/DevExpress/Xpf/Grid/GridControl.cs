// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): a grid keeps its columns, items source, view, summaries and filter, and saves its column layout as plain XML; it draws no rows.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Xpf.Core.Serialization;

namespace DevExpress.Xpf.Grid
{
    public class GridControl : Control
    {
        public const int InvalidRowHandle = int.MinValue;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(GridControl));

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(object), typeof(GridControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(GridControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private GridViewBase view;
        private int updateLevel;

        public GridControl()
        {
            Columns = new GridColumnCollection { Owner = this };
            TotalSummary = new ObservableCollection<GridSummaryItem>();
        }

        public event EventHandler<GridColumnDataEventArgs> CustomUnboundColumnData;

        public event EventHandler<CustomColumnSortEventArgs> CustomColumnSort;

        public event EventHandler<CustomSummaryEventArgs> CustomSummary;

        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public MultiSelectMode SelectionMode { get; set; }

        public GridColumnCollection Columns { get; }

        public ObservableCollection<GridSummaryItem> TotalSummary { get; }

        public string FilterString { get; set; } = string.Empty;

        public GridViewBase View
        {
            get { return view; }
            set
            {
                view = value;
                if (view != null)
                    view.Grid = this;
            }
        }

        public bool IsUpdateLocked
        {
            get { return updateLevel > 0; }
        }

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(GridControl), new PropertyMetadata(null));

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty) ?? (IList)(SelectedItems = new ArrayList()); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public void SelectAll()
        {
            SelectedItems.Clear();
            foreach (var item in Items)
                SelectedItems.Add(item);
        }

        public void ClearGrouping()
        {
            foreach (var column in Columns)
                column.GroupIndex = -1;
        }

        // Groups are not drawn here; all rows stay visible.
        public void ExpandAllGroups()
        {
        }

        public void ClearColumnFilter(GridColumn column)
        {
            // Clears the whole filter if it names the column, unlike DevExpress, which removes
            // only that column's condition: "[A] > 1 And [B] = 2" with column A leaves an empty
            // filter.
            if (column != null && FilterString.Contains("[" + column.FieldName + "]"))
                FilterString = string.Empty;
        }

        // Rows are not drawn here; changed rows show their new values when read again.
        public void RefreshData()
        {
        }

        // Rows are not drawn here; a changed row shows its new values when read again.
        public void RefreshRow(int rowHandle)
        {
        }

        /// <summary>
        /// Only counts nesting here; EndDataUpdate neither refreshes nor raises anything, unlike
        /// DevExpress, which reprocesses the data when the last lock ends.
        /// </summary>
        public void BeginDataUpdate()
        {
            updateLevel++;
        }

        public void EndDataUpdate()
        {
            if (updateLevel > 0)
                updateLevel--;
        }

        // Rows are neither sorted nor filtered here, so a row handle is the index in the items source.
        public int GetRowHandleByListIndex(int listIndex)
        {
            return listIndex >= 0 && listIndex < Items.Count ? listIndex : InvalidRowHandle;
        }

        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < Items.Count ? Items[rowHandle] : null;
        }

        internal IList Items
        {
            get
            {
                var source = ItemsSource as IEnumerable;
                return source == null ? new object[0] : source as IList ?? source.Cast<object>().ToList();
            }
        }

        internal object GetUnboundValue(GridColumn column, int listIndex)
        {
            var args = new GridColumnDataEventArgs(this, column, listIndex, true, null);
            CustomUnboundColumnData?.Invoke(this, args);
            return args.Value;
        }

        internal int CompareCustom(GridColumn column, int listIndex1, int listIndex2, object value1, object value2)
        {
            var args = new CustomColumnSortEventArgs(column, listIndex1, listIndex2, value1, value2);
            CustomColumnSort?.Invoke(this, args);
            return args.Result;
        }

        internal object CalculateCustomSummary(GridSummaryItem item)
        {
            var args = new CustomSummaryEventArgs(item, true);
            CustomSummary?.Invoke(this, args);
            return args.TotalValue;
        }

        /// <summary>
        /// Writes its own XML of seven column attributes and no Version attribute, not DevExpress's
        /// layout format.
        /// </summary>
        public void SaveLayoutToXml(string path)
        {
            var root = new XElement("GridLayout");
            foreach (var column in Columns)
            {
                root.Add(new XElement("Column",
                    new XAttribute("FieldName", column.FieldName ?? string.Empty),
                    new XAttribute("Name", column.Name ?? string.Empty),
                    new XAttribute("Width", column.Width.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Visible", column.Visible),
                    new XAttribute("VisibleIndex", column.VisibleIndex),
                    new XAttribute("SortOrder", column.SortOrder),
                    new XAttribute("Fixed", column.Fixed)));
            }
            root.Save(path);
        }

        /// <summary>
        /// Reads only the format SaveLayoutToXml writes, restoring no grouping or filter, unlike
        /// DevExpress; the version passed to LayoutUpgrade is null for such files, since none is
        /// written.
        /// </summary>
        public void RestoreLayoutFromXml(string path)
        {
            var root = XElement.Load(path);
            foreach (var element in root.Elements("Column"))
            {
                var column = Columns.FirstOrDefault(c => !string.IsNullOrEmpty(c.Name) && c.Name == (string)element.Attribute("Name"))
                    ?? Columns[(string)element.Attribute("FieldName")];
                if (column == null)
                    continue;
                column.Width = double.Parse((string)element.Attribute("Width"), CultureInfo.InvariantCulture);
                column.Visible = (bool)element.Attribute("Visible");
                column.VisibleIndex = (int)element.Attribute("VisibleIndex");
                column.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), (string)element.Attribute("SortOrder"));
                column.Fixed = (FixedStyle)Enum.Parse(typeof(FixedStyle), (string)element.Attribute("Fixed"));
            }
            RaiseEvent(new LayoutUpgradeEventArgs(DXSerializer.LayoutUpgradeEvent, (string)root.Attribute("Version")));
        }
    }

    public enum MultiSelectMode
    {
        None,
        Row,
        MultipleRow,
        Cell
    }
}
